// One test per menu-side job (launch, panels, settings, account, customizing, lifetime statistics,
// leaderboards, sign-in, announcements, tips, roster rules, settings and maths, helpers), driven
// through the example's commands.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// First launch: the screen, the window index, the arrow position and the default account are
    /// checked, along with the five save files written at once. Then a changed roster name and a
    /// step count are set, only the account is saved, and the game is relaunched.
    /// </summary>
    [Fact]
    public void Launch_FirstLaunchSavesDefaultsLaterLaunchLoadsThem()
    {
        string screen = Run("wait 1", "screen");
        Assert.Contains("version: v1.1.2", screen);
        Assert.Contains("10 STEPS NEEDED FOR NEXT STAT POINT", screen);
        Assert.Equal(0, Menu.ui.currentWindowIndex);
        Assert.True(Menu.ui.windows[0].main.activeSelf);
        Assert.Equal(50, Menu.ui.rightArrow.anchoredPosition.x); // arrows stay out until the tutorial is watched
        Assert.Equal("Default", AccountManager_2m.instance.UserID);
        Assert.Equal("Player", Info.Name);
        foreach (string file in new[] { "UserID", "Accounts.es", "AchievementsDefault.es", "PlayersOffense.es", "PlayersDefense.es" })
            Assert.True(File.Exists(Path.Combine(folder, file)), file);
        Assert.Equal(13, Menu.team.colorGrid.boxes.Count);
        Assert.Equal("Home", Menu.team.name.text);
        Assert.Same(Get<UniformManager_2m>().materialInstances.Single(), TeamConfig_2m.instance.previewPlayer.skinMesh.material);
        Assert.True(Advertisement.Banner.isShowing);

        // Watching the tutorial is saved here, so the next launch opens on window 1 with the arrow
        // moved in to -40 instead of 50.
        Run("press MainMenu_2m.WatchedTutorial");
        Team.oPlayer[0].Name = "Changed"; // in memory only: the later launch loads the saved roster
        // With 10 steps needed per stat point, 4 saved steps show "6 STEPS NEEDED" after the
        // relaunch (10 - 4).
        Info.Steps = 4;
        AccountManager_2m.instance.SaveAccountInfo();
        Build();
        Run("wait 1");
        Assert.Equal(1, Menu.ui.currentWindowIndex);
        Assert.True(Menu.ui.windows[1].main.activeSelf);
        Assert.Equal(-40, Menu.ui.rightArrow.anchoredPosition.x);
        Assert.Equal("Mason", Team.oPlayer[0].Name);
        Assert.Equal("6 STEPS NEEDED FOR NEXT STAT POINT", Menu.ui.stepProgress.text);
    }

    /// <summary>
    /// Menu panels wrap around, window opens stack up, and sub-windows slide off to either side.
    /// Each turn takes about 0.6 s and each window fade about 0.3 s, so the waits below let the
    /// movement finish before the asserts.
    /// </summary>
    [Fact]
    public void PanelsAndWindows_WrapStackAndSlide()
    {
        MainMenu_2m m = Menu;
        // MoveBackward from panel 0 wraps to the last panel, 6, so there are seven panels; the
        // index changes at once, while the panel swap shows only after the wait.
        Run("wait 1", "press MainMenu_2m.MoveBackward", "press MainMenu_2m.MoveBackward"); // the second comes mid-turn: ignored
        Assert.Equal(6, m.ui.currentWindowIndex);
        Run("wait 0.6");
        Assert.True(m.ui.windows[6].main.activeSelf);
        Assert.False(m.ui.windows[0].main.activeSelf);
        Run("press MainMenu_2m.MoveForward", "wait 0.6");
        Assert.Equal(0, m.ui.currentWindowIndex);

        // OpenWindow and ShowNotification push onto openWindow in order. The notification's extra
        // arguments make it a waiting one, which CloseWindow refuses until isWaiting is cleared.
        Run("press MainMenu_2m.OpenWindow @PlayerWindow", "wait 0.3", "press MainMenu_2m.ShowNotification \"Saved!\" true false", "wait 0.3");
        Assert.Equal(new[] { "PlayerWindow", "NotificationWindow" }, m.ui.openWindow.Select(w => w.name));
        Assert.True(m.ui.backPanel.activeSelf);
        Assert.Equal(50, m.ui.rightArrow.anchoredPosition.x);
        Assert.Contains("Notification: Saved!", Run("screen"));
        Run("press MainMenu_2m.CloseWindow", "wait 0.3");
        Assert.Equal(2, m.ui.openWindow.Count); // a waiting notification cannot be closed
        m.isWaiting = false; // what the caller does when its wait is over
        Run("press MainMenu_2m.CloseWindow", "wait 0.3");
        Assert.Equal("PlayerWindow", m.ui.openWindow.Single().name);
        Assert.False(Scene.Named["NotificationWindow"].activeSelf);
        Run("press MainMenu_2m.CloseWindow", "wait 0.3");
        Assert.Empty(m.ui.openWindow);
        Assert.False(m.ui.backPanel.activeSelf);

        // The team sub-window starts slid fully to the left (offsetMin.x -510) and scaled to 0.3,
        // which is its closed pose.
        RectTransform teamWindow = (RectTransform)Scene.Named["TeamWindow"].transform;
        Assert.Equal(new[] { -510f, 0.3f }, new[] { teamWindow.offsetMin.x, teamWindow.localScale.x }); // built closed: openSubWindows is 0
        Run("press MainMenu_2m.OpenSubWindow @TeamWindow", "wait 0.3");
        Assert.Equal(1, m.ui.openSubWindows);
        // Opening one sub-window and closing it before the next keeps the counter at 0 or 1. The
        // team window leaves to the left and the defense window to the right, both at the same 510
        // width and the 0.3 scale.
        Run("press MainMenu_2m.CloseSubWindow @TeamWindow", "wait 0.3", "press MainMenu_2m.OpenSubWindow @DefenseWindow", "wait 0.3",
            "press MainMenu_2m.CloseSubWindow @DefenseWindow", "wait 0.3");
        Assert.Equal(0, m.ui.openSubWindows);
        Assert.Equal(-510, teamWindow.offsetMin.x, 3);
        Assert.Equal(-510, teamWindow.offsetMax.x, 3); // slid off at its own width
        Assert.Equal(510, ((RectTransform)Scene.Named["DefenseWindow"].transform).offsetMin.x, 3);
        Assert.Equal(0.3f, Scene.Named["DefenseWindow"].transform.localScale.x, 3);
    }

    /// <summary>
    /// Three settings are toggled on, checked after a relaunch, toggled off and checked again. Then
    /// ExitGame is checked in a child process.
    /// </summary>
    [Fact]
    public void Settings_FlipSaveAndRestore()
    {
        // Each toggle is saved as soon as it is pressed, since no save call comes before Build.
        Run("wait 1", "press MainMenu_2m.ToggleAutoSignIn", "press MainMenu_2m.ToggleVolumeGrass", "press MainMenu_2m.TogglePlayerIcons");
        Build();
        Run("wait 1");
        MainMenu_2m m = Menu;
        Assert.True(m.ui.autoSignIn.fillCenter);
        // Volume grass and normal grass are exclusive, and the field quality box follows the
        // volume grass setting.
        Assert.True(m.volumeGrass.activeSelf);
        Assert.False(m.normalGrass.activeSelf);
        Assert.True(m.ui.fieldQuality.fillCenter);
        Assert.True(Get<GameManager_2m>().hidePlayerIcons);
        Assert.True(m.ui.playerIcons.fillCenter);
        Run("press MainMenu_2m.ToggleAutoSignIn", "press MainMenu_2m.ToggleVolumeGrass", "press MainMenu_2m.TogglePlayerIcons");
        Build();
        Run("wait 1");
        Assert.False(Menu.ui.autoSignIn.fillCenter);
        Assert.False(Menu.volumeGrass.activeSelf);
        Assert.True(Menu.normalGrass.activeSelf);
        Assert.False(Get<GameManager_2m>().hidePlayerIcons);

        // ExitGame ends the whole process, so it runs in the example program of its own.
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Example.dll") + "\"")
        { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
        // The child uses the test's save folder, so it starts from the settings just saved.
        start.Environment["GAME_SAVE_DIR"] = folder;
        using (Process p = Process.Start(start))
        {
            // Both commands are written before stdin is closed. If ExitGame did not end the
            // process, the child would go on to run "screen" and echo it.
            p.StandardInput.WriteLine("press MainMenu_2m.ExitGame");
            p.StandardInput.WriteLine("screen");
            p.StandardInput.Close();
            string output = p.StandardOutput.ReadToEnd();
            // The 60 s bound keeps a child that never exits from hanging the test.
            Assert.True(p.WaitForExit(60000));
            Assert.Contains("> press MainMenu_2m.ExitGame", output);
            Assert.DoesNotContain("> screen", output);
            Assert.NotEqual(0, p.ExitCode);
        }
    }

    /// <summary>
    /// Step and stat progress, achievements and lifetime stats survive a relaunch, and at sign-in
    /// they are reconciled with the server account.
    /// </summary>
    [Fact]
    public void AccountAndProgress_SavedRestoredAndReconciled()
    {
        // 13 steps give one stat point (10 steps each) and leave 3 steps. Spending the point on
        // Speed raises player 0 from 55 to 56, so the totals are 13 steps, 1 point earned and 1
        // spent.
        Run("wait 1", "press UtilityManager_2m.AddSteps 13", "press MainMenu_2m.EditPlayerOffense 0", "press MainMenu_2m.AddStatToPlayer Speed");
        Assert.Equal(new[] { 3, 0, 13, 1, 1 }, new[] { Info.Steps, Info.StatPoints, Info.TotalSteps, Info.TotalStatPoints, Info.TotalSpent });
        Assert.Equal(56, Team.oPlayer[0].Speed);
        AccountManager_2m.instance.easyA.Epic = 1;
        AccountManager_2m.instance.SaveAchievements("easy");
        StatsLifetime_2m.instance.teamStats.WinsEasy = 2;
        StatsLifetime_2m.instance.Save();

        Build();
        // 3 steps left of 10 shows as "7 STEPS NEEDED".
        Assert.Contains("7 STEPS NEEDED FOR NEXT STAT POINT", Run("wait 1", "screen"));
        Assert.Equal(new[] { 3, 0, 13, 1, 1 }, new[] { Info.Steps, Info.StatPoints, Info.TotalSteps, Info.TotalStatPoints, Info.TotalSpent });
        Assert.Equal(56, Team.oPlayer[0].Speed);
        Assert.Equal(1, AccountManager_2m.instance.easyA.Epic);
        // An earned Epic achievement tints its icon with this green; the color is read back after
        // the relaunch.
        Assert.Equal(new Color(0x32 / 255f, 0xCD / 255f, 0x32 / 255f, 1), Menu.achievements.Epic[0].color);
        Assert.Equal(2, StatsLifetime_2m.instance.teamStats.WinsEasy);

        // The server's account has more steps: it replaces the local one at sign-in.
        GameServer.Save("ann-id", "Account", "{\"Name\":\"Ann\",\"Steps\":5,\"StatPoints\":4,\"TotalSteps\":45,\"TotalStatPoints\":5,\"TotalSpent\":1}");
        // After sign-in the server's 5 steps give "5 STEPS NEEDED" and its 4 stat points replace
        // the local 0.
        Assert.Contains("5 STEPS NEEDED FOR NEXT STAT POINT", Run("signin Ann", "press MainMenu_2m.SignIn", "wait 0.5", "screen"));
        Assert.Equal("ann-id", AccountManager_2m.instance.UserID);
        Assert.Equal(4, Info.StatPoints);
        Assert.NotNull(GameServer.Load("ann-id", "PlayersOffense")); // the server had no roster: the local one is pushed
        // Local achievements are pushed under a key of "Achievements" plus the difficulty name, so
        // the server copy holds the Epic value saved above.
        Assert.Equal(1, JsonConvert.DeserializeObject<AccountManager_2m.Achievements>(GameServer.Load("ann-id", "Achievementseasy")).Epic);
    }

    /// <summary>
    /// A player edit refuses short names and stats without points, saves the accepted changes, and
    /// the match player carries them after a relaunch.
    /// </summary>
    [Fact]
    public void CustomizePlayer_EditsSavedAndWornInMatch()
    {
        MainMenu_2m m = Menu;
        Run("wait 1", "press MainMenu_2m.EditPlayerOffense 1");
        Assert.Equal("Reyes", m.customize.name.text);
        Assert.Equal("11", m.customize.number.options[m.customize.number.value].text);
        Assert.False(m.customize.addSpeed.activeSelf); // no stat point yet
        Run("set @MainMenu_2m.customize.name B");
        Assert.Equal("Reyes", m.customize.name.text); // under 2 letters: refused
        Run("set @MainMenu_2m.customize.name Bo", "set @MainMenu_2m.customize.number 85", "set @MainMenu_2m.customize.skin White",
            "press MainMenu_2m.AddStatToPlayer Speed");
        Assert.Equal(75, Team.oPlayer[1].Speed); // a stat without points is not added
        // AddSteps 10 earns exactly one point. The editor is reopened so the add button reflects
        // it, and the button hides again once the point is spent.
        Run("press UtilityManager_2m.AddSteps 10", "press MainMenu_2m.EditPlayerOffense 1");
        Assert.True(m.customize.addSpeed.activeSelf);
        Run("press MainMenu_2m.AddStatToPlayer Speed");
        // Speed goes from 75 to 76.
        Assert.Contains("76", m.customize.speed.text);
        Assert.False(m.customize.addSpeed.activeSelf);

        Build();
        Run("wait 1", "press MainMenu_2m.StartGame 0", "wait 6");
        PlayerInfo_2m receiver = Get<GameManager_2m>().Offensive_Player[1].info;
        // In the match, the speed rating of 76 becomes 0.76 on PlayerInfo_2m, and the other edits
        // come across unchanged.
        Assert.Equal(new object[] { "Bo", 85, true, 0.76f }, new object[] { receiver.name, receiver.jerseyNumber, receiver.isWhite, receiver.speed });
    }

    /// <summary>
    /// Team colors, team name and a purchase that does not complete. MyTeam, the saved team,
    /// changes only for free colors, while PreviewTeam follows every pick.
    /// </summary>
    [Fact]
    public void CustomizeTeam_ColoursNameAndUnpaidPurchase()
    {
        MainMenu_2m m = Menu;
        TeamConfig_2m config = TeamConfig_2m.instance;
        // EditingItem 1 opens the jersey grid, whose current color 2 is marked selected; no buy
        // button is needed for it.
        Run("wait 1", "press MainMenu_2m.EditingItem 1");
        Assert.True(m.team.colorGrid.selected[2].activeSelf);
        Assert.False(m.team.purchaseBtn.activeSelf);
        Run("press MainMenu_2m.ChangeItemColor @MainMenu_2m.team.colorGrid.boxes.3");
        Assert.Equal(3, config.PreviewTeam.ColorJersey);
        Assert.Equal(2, config.MyTeam.ColorJersey); // orange is sold: the team keeps red until it is bought
        Assert.True(m.team.colorGrid.buy[3].activeSelf);
        Assert.Equal("Purchase Color 0.99", m.team.purchaseBtn.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
        // The purchase fails in this example, so a notification shows and color 3 stays unbought.
        // That notification is closed before the helmet is edited.
        Run("press MainMenu_2m.PurchaseColor", "wait 0.3");
        Assert.Equal("Purchase not completed.", m.notification.text);
        Assert.False(config.IsColorPurchased(3));
        // EditingItem 5 edits the helmet. Color box 7 has no price, so it is saved to MyTeam at
        // once.
        Run("press MainMenu_2m.CloseWindow", "wait 0.3", "press MainMenu_2m.EditingItem 5", "press MainMenu_2m.ChangeItemColor @MainMenu_2m.team.colorGrid.boxes.7");
        Assert.Equal(7, config.MyTeam.ColorHelmet);

        Run("set @MainMenu_2m.team.name Hawks");
        Assert.Equal("Hawks", config.PreviewTeam.Name);
        Assert.Equal("Hawks", config.MyTeam.Name); // kept, though the name is not shown
        Run("set @MainMenu_2m.team.name \"\"");
        Assert.Equal("Hawks", m.team.name.text); // an empty name is refused
        // Showing the name puts it on the uniform as white rich text.
        Run("set @MainMenu_2m.team.showName true", "wait 0.3");
        Assert.Equal("<color=#FFFFFF>Hawks</color>", Get<UniformManager_2m>().cosmetic.TeamName[0].text);

        Build();
        Run("wait 1", "press MainMenu_2m.StartGame 0", "wait 6");
        // After the relaunch and a match, the unpaid jersey is still red (2) and the helmet, name
        // and show flag are kept.
        Assert.Equal(new object[] { "Hawks", true, 2, 7 }, new object[] { config.MyTeam.Name, config.MyTeam.ShowName, config.MyTeam.ColorJersey, config.MyTeam.ColorHelmet });
        Assert.Equal(7, config.GetHelmetColor(true, false).ID);
    }

    /// <summary>
    /// Lifetime stats feed the team and per-player rows of the Statistics panel. Only players with
    /// attempts or catches get a row.
    /// </summary>
    [Fact]
    public void LifetimeStatistics_TeamAndPlayerRows()
    {
        StatsLifetime_2m s = StatsLifetime_2m.instance;
        s.teamStats.WinsEasy = 3;
        s.teamStats.WinsHead2Head = 3;
        s.teamStats.LossHead2Head = 1;
        s.playerStatsSingle[0].PassAttempts = 10;
        s.playerStatsSingle[0].PassYards = 120;
        s.playerStatsSingle[4].RushingAttempts = 10;
        s.playerStatsSingle[4].RushingYards = 45;
        s.playerStatsSingle[1].ReceivingCatches = 4;
        s.playerStatsSingle[1].ReceivingYards = 50;
        MainMenu_2m.Statistics st = Menu.statistics;
        // Three backward turns from panel 0 reach panel 4, the Statistics panel.
        Run("wait 1", "press MainMenu_2m.MoveBackward", "wait 0.6", "press MainMenu_2m.MoveBackward", "wait 0.6", "press MainMenu_2m.MoveBackward", "wait 0.6",
            "press MainMenu_2m.Stats_LoadTeam", "press MainMenu_2m.Stats_LoadSingle"); // on the Statistics panel
        Assert.Equal("Easy\n3", st.winEasy.text);
        // 3 wins and 1 loss head-to-head give 3 / 4 = 0.75.
        Assert.Equal("Win Percent\n0.75", st.h2hPercent.text);
        Assert.Equal(new[] { "Mason", "QB #12" }, st.passingSingle.Single().info.Take(2).Select(t => t.text));
        Assert.Equal("Yards\n120", st.passingSingle[0].stat[2].text);
        Assert.Equal("RB #28", st.rushingSingle.Single().info[1].text);
        // 45 rushing yards over 10 attempts give 4.5; below, 50 receiving yards over 4 catches
        // give 12.5.
        Assert.Equal("Average\n4.5", st.rushingSingle[0].stat[3].text);
        Assert.Equal("Average\n12.5", st.receivingSingle.Single().stat[3].text);
        GameObject row = st.passingSingle[0].infoRow;
        // Hiding destroys the row objects and clears the lists, so the saved row reference
        // compares equal to null under Unity's rules.
        Run("press MainMenu_2m.Stats_Hide");
        Assert.Empty(st.passingSingle);
        Assert.True(row == null);
        s.teamStats.WinsHead2Head = 0;
        s.teamStats.LossHead2Head = 0;
        Run("press MainMenu_2m.Stats_LoadTeam");
        Assert.Equal("Win Percent\n0", st.h2hPercent.text); // no head-to-head games: no division
    }

    /// <summary>
    /// Leaderboards fetch records for a board and rank them by the field chosen in the sort
    /// dropdown. Each row shows a rank, a username and, for player boards, the player's name and
    /// position.
    /// </summary>
    [Theory]
    [InlineData("Team", "TeamSort", "WinsEasy,WinsMedium,WinsHard,WinsExtreme")]
    [InlineData("Passing", "PassingSort", "PassCompletions,PassAttempts,PassYards,PassAverage,PassTouchdowns,PassInterceptions,PassLong")]
    [InlineData("Rushing", "RushingSort", "RushingAttempts,RushingYards,RushingAverage,RushingTouchdowns,RushingLong")]
    [InlineData("Receiving", "ReceivingSort", "ReceivingCatches,ReceivingYards,ReceivingAverage,ReceivingTouchdowns,ReceivingLong")]
    public void Leaderboards_RankedBySortedField(string board, string sort, string fields)
    {
        // Two backward turns from panel 0 reach panel 5. The Ann sign-in unlocks the boards.
        Run("wait 1", "signin Ann", "press MainMenu_2m.SignIn", "press MainMenu_2m.MoveBackward", "wait 0.6", "press MainMenu_2m.MoveBackward", "wait 0.6");
        MainMenu_2m.Leaderboards lb = Menu.leaderboards;
        Func<List<MainMenu_2m.Leaderboards.Players>> rows = () => board == "Team" ? lb.teamSingle : board == "Passing" ? lb.passingSingle : board == "Rushing" ? lb.rushingSingle : lb.receivingSingle;
        string[] f = fields.Split(',');
        // The sort starts on the last field. The first pass then sorts by field 1, so every pass
        // changes the value and triggers a reload.
        Run("set @" + sort + " " + (f.Length - 1));
        Assert.Empty(rows()); // nobody on the board yet
        // Each sort in turn: Bo beats Al on every field but the sorted one.
        for (int k = 1; k <= f.Length; k++)
        {
            // With 4 fields, sorted runs 1, 2, 3, 0, so every field is sorted once and the last
            // pass sorts by field 0.
            int sorted = k % f.Length;
            JObject al = new JObject { ["UserID"] = "al-id", ["Username"] = "Al", ["Name"] = "Mason", ["Number"] = "12", ["Offense"] = true, ["PosID"] = 0 };
            JObject bo = new JObject { ["UserID"] = "bo-id", ["Username"] = "Bo", ["Name"] = "Hayes", ["Number"] = "28", ["Offense"] = true, ["PosID"] = 4 };
            for (int i = 0; i < f.Length; i++)
            {
                al[f[i]] = 5;
                // Al has 5 everywhere. Bo has 1 on the sorted field and 9 elsewhere, so Al can
                // only come first if ranking uses the sorted field, in descending order.
                bo[f[i]] = i == sorted ? 1 : 9;
            }
            // The records are posted again on each pass under the same two UserIDs, yet exactly
            // two rows are expected.
            GameServer.PostRecord(board, al.ToString());
            GameServer.PostRecord(board, bo.ToString());
            List<MainMenu_2m.Leaderboards.Players> before = rows();
            Run("set @" + sort + " " + sorted);
            Assert.Equal(new[] { "1", "Al" }, rows()[0].info.Take(2).Select(t => t.text));
            Assert.Equal(new[] { "2", "Bo" }, rows()[1].info.Take(2).Select(t => t.text));
            Assert.Equal(2, rows().Count);
            Assert.All(before, r => Assert.True(r.infoRow == null)); // the earlier rows are gone
        }
        if (board != "Team")
            Assert.Equal("Mason - QB #12", rows()[0].info[2].text);
        // After the final pass, stat column 0 is the sorted field, and Al's value there is 5.
        Assert.EndsWith("\n5", rows()[0].stat[0].text);
    }

    /// <summary>
    /// Sign-in with services unavailable, with services but no signed-in player, with a player, and
    /// then automatically at launch.
    /// </summary>
    [Fact]
    public void SignIn_UnavailableFailingSucceedingAndAuto()
    {
        MainMenu_2m m = Menu;
        Run("wait 1", "press MainMenu_2m.SignIn", "wait 0.5", "press MainMenu_2m.SignIn"); // the second press comes while the error shows
        Assert.Contains("connect: Unable to connect to Game Services", Run("screen"));
        // The error text stays for a few seconds; after 3.6 s the button reads "Connect Account"
        // again.
        Run("wait 3.6");
        Assert.Equal("Connect Account", m.ui.connect.text);

        // "services" makes the services available but no player is signed in, so the button shows
        // a red failure and a notification explains why.
        Run("services", "press MainMenu_2m.SignIn", "wait 0.5");
        Assert.Equal("<color=red>Connection Failed</color>", m.ui.connect.text);
        Assert.Equal("No player is signed in on this device.", m.notification.text);
        Run("wait 4", "press MainMenu_2m.CloseWindow", "wait 0.3");
        Assert.Equal("Connect Account", m.ui.connect.text); // after 4 s, not 8
        Assert.False(m.leaderboards.Main.activeSelf);

        // On success the username and connected label replace the connect button, the leaderboards
        // panel opens, and the name is stored in GameSettings_2m.
        Run("signin Ann", "press MainMenu_2m.SignIn", "wait 0.5");
        Assert.Equal("Ann", m.ui.username.text);
        Assert.Equal("Connect Account", m.ui.connect.text); // hidden, and not marked failed
        Assert.True(m.ui.username.gameObject.activeSelf && m.ui.connected.gameObject.activeSelf && !m.ui.connect.gameObject.activeSelf);
        Assert.Equal("Ann", GameSettings_2m.GetUsername());
        Assert.True(m.leaderboards.Main.activeSelf);
        Assert.False(m.leaderboards.Connect.activeSelf);

        // With auto sign-in on and Bea signed in on the device, the next launch signs her in by
        // itself within 0.5 s and takes her server user id.
        Run("press MainMenu_2m.ToggleAutoSignIn", "signin Bea");
        Build();
        Run("wait 0.5");
        Assert.Equal("Bea", Menu.ui.username.text);
        Assert.Equal("bea-id", AccountManager_2m.instance.UserID);
    }

    /// <summary>
    /// Server announcements scroll one at a time from x 640 at 50 units a second; the queue repeats
    /// from the first message.
    /// </summary>
    [Fact]
    public void Announcements_ScrollInTurnAndRepeat()
    {
        Run("wait 1");
        Assert.Empty(Menu.announcementQueue); // no messages on the server: no ticker
        GameServer.AddAnnouncement("First news");
        GameServer.AddAnnouncement("Second news");
        Build();
        // Each message gets a trailing " •" as a separator.
        Assert.Contains("First news •", Run("wait 1", "screen"));
        List<TMPro.TextMeshProUGUI> queue = Menu.announcementQueue;
        Assert.Equal(2, queue.Count);
        Assert.False(queue[1].gameObject.activeSelf);
        float startedSecond = -1, restartedFirst = -1, last = queue[0].rectTransform.anchoredPosition3D.x;
        // The loop samples every 0.1 s for at most 20 s and stops once the first label jumps back
        // right, which marks its restart.
        for (int i = 0; i < 200 && restartedFirst < 0; i++)
        {
            Run("wait 0.1");
            float x = queue[0].rectTransform.anchoredPosition3D.x;
            if (startedSecond < 0 && queue[1].gameObject.activeSelf)
                startedSecond = Time.time;
            if (x > last)
                restartedFirst = Time.time;
            last = x;
        }
        // "First news •" is 12 characters of 18 units: its end passes x 0 after 216 / 50 s, then 0.25 s;
        // it starts again once its scroll is over, (640 + 216) / 50 s after it began.
        Assert.InRange(startedSecond, 4.4f, 5f);
        Assert.InRange(restartedFirst, 17.1f, 17.4f);
        Assert.Equal("Second news •", queue[1].text);

        // Back at the menu after a match: the server's current messages only, on new labels.
        TMPro.TextMeshProUGUI[] earlier = queue.ToArray();
        // Reset drops the earlier messages. Returning from a match rebuilds the queue from the
        // server, so only "Third news" remains and the old labels are destroyed.
        GameServer.Reset();
        GameServer.AddAnnouncement("Third news");
        Run("press MainMenu_2m.StartGame 0", "wait 5", "press StatsGame_2m.GoToMenu", "wait 1");
        Assert.Equal("Third news •", Assert.Single(Menu.announcementQueue).text);
        Assert.All(earlier, label => Assert.True(label == null));
        float at = Menu.announcementQueue[0].rectTransform.anchoredPosition3D.x;
        Run("wait 1");
        // One second later the new label has moved 50 units left, the scroll speed.
        Assert.Equal(at - 50, Menu.announcementQueue[0].rectTransform.anchoredPosition3D.x, 1);
    }

    /// <summary>
    /// GetGameTip(i) returns tip i of six. GetGameTip() returns the next tip in a cycle, and each
    /// match start uses one.
    /// </summary>
    [Fact]
    public void GameTips_CycleAndShowInMatch()
    {
        string[] tips = Enumerable.Range(0, 6).Select(GameTips_2m.GetGameTip).ToArray();
        // The argument-free call here advances the cycle, so the match shows the tip after it:
        // next = (index + 1) % 6.
        int next = (Array.IndexOf(tips, GameTips_2m.GetGameTip()) + 1) % 6;
        Run("wait 1", "press MainMenu_2m.StartGame 0", "wait 6");
        Assert.Equal(tips[next], Get<GameManager_2m>().ui.tipText.text);
        Assert.Contains("tipText: " + tips[next], Run("screen"));
        // Seven more calls wrap past the sixth tip back to the start.
        for (int i = 1; i <= 7; i++)
            Assert.Equal(tips[(next + i) % 6], GameTips_2m.GetGameTip());
        Assert.Equal(tips[0], GameTips_2m.GetGameTip(6)); // out of range: the first tip
    }

    /// <summary>
    /// TeamManager_2m change methods report success as a bool and edit only the in-memory roster.
    /// The save and load methods decide what a relaunch sees.
    /// </summary>
    [Fact]
    public void RosterRules_ValidateInMemorySaveAndLoad()
    {
        Assert.Equal("= True", Run("wait 1", "press TeamManager_2m.ChangeName true 2 Cole").Trim());
        // Slot 11 is out of range for the offense roster, so the change returns False.
        Assert.Equal("= False", Run("press TeamManager_2m.ChangeName true 11 Cole").Trim()); // no slot 11
        foreach (string change in new[] { "ChangeNumber false 4 55", "ChangeIsWhite false 4 true", "ChangeSpeed false 4 90", "ChangeAcceleration false 4 91",
            "ChangeStrength false 4 92", "ChangeCatching false 4 93", "ChangeThrowPower false 4 94" })
            Assert.Equal("= True", Run("press TeamManager_2m." + change).Trim());
        TeamManager_2m.PositionInfo lb = Team.dPlayer[4];
        Assert.Equal(new object[] { 55, true, 90, 91, 92, 93, 94 }, new object[] { lb.Number, lb.White, lb.Speed, lb.Acceleration, lb.Strength, lb.Catching, lb.ThrowPower });
        Build();
        Assert.Equal("Carter", Team.oPlayer[2].Name); // the changes were never saved

        // Only the offense roster is saved here; the Gray swap below goes through SavePlayer.
        Team.ChangeName(true, 2, "Cole");
        Team.SavePlayers(Team.oPlayer, true);
        TeamManager_2m.PositionInfo swap = new TeamManager_2m.PositionInfo { Name = "Gray", Number = 30, Offense = false, PosID = 9, Speed = 70 };
        // SavePlayer puts the given object into the slot named by Offense and PosID.
        Team.SavePlayer(swap);
        Assert.Same(swap, Team.dPlayer[9]);
        // SavePlayerUpdate copies name, number and skin into the existing slot object but keeps
        // its ratings, so Speed stays 70, not 1.
        Team.SavePlayerUpdate(new TeamManager_2m.PositionInfo { Name = "Grey", Number = 31, White = true, Offense = false, PosID = 9, Speed = 1 });
        Assert.Equal(new object[] { "Grey", 31, true, 70 }, new object[] { swap.Name, swap.Number, swap.White, swap.Speed }); // ratings kept
        TeamManager_2m.PositionInfo loaded = new TeamManager_2m.PositionInfo { Name = "Temp", Offense = true, PosID = 5 };
        // LoadPlayer fills the slot in memory only; after the relaunch slot 5 holds the saved
        // "Brandt" again.
        Team.LoadPlayer(loaded);
        Assert.Same(loaded, Team.oPlayer[5]);
        Build();
        Assert.Equal(new[] { "Cole", "Brandt", "Grey" }, new[] { Team.oPlayer[2].Name, Team.oPlayer[5].Name, Team.dPlayer[9].Name });
        TeamManager_2m.PositionInfo[] roster = Team.dPlayer.ToArray();
        Team.LoadPlayers(roster, false);
        // After LoadPlayers, changes on the roster write into the passed array's objects.
        Team.ChangeNumber(false, 0, 77);
        Assert.Equal(77, roster[0].Number); // the array is kept, not copied
    }

    /// <summary>
    /// Difficulty and username settings, interception maths, the multiplayer start state, the clock
    /// text and rushing stat rounding.
    /// </summary>
    [Fact]
    public void SettingsAndMaths()
    {
        GameSettings_2m.ChangeDifficulty(2);
        // Difficulty 4 is rejected, so 2 stays, with 120 s, 1 timeout and the asserted starting
        // yard.
        GameSettings_2m.ChangeDifficulty(4); // out of range: ignored
        Assert.Equal(new object[] { 2, 120, 1, -36.576f }, new object[] { GameSettings_2m.GetDifficulty(), GameSettings_2m.GetTime(), GameSettings_2m.GetTimeouts(), GameSettings_2m.GetStartingYard() });
        GameSettings_2m.ChangeUsername("Dee");
        // A blank username is rejected, so "Dee" is kept.
        GameSettings_2m.ChangeUsername("   ");
        Assert.Equal("Dee", GameSettings_2m.GetUsername());

        // The target moves from z 10 at -3 a second and the chaser runs at 1. They meet when 10 -
        // 3t = t, at t = 2.5, which is z 2.5. The target's height is dropped to 0 in the result.
        Vector3 meet = GameSettings_2m.CalculateInterceptionPoint(new Vector3(0, 1, 10), new Vector3(0, 0, -3), Vector3.zero, 1);
        Assert.Equal(new Vector3(0, 0, 2.5f), meet);

        GameManager_2m gm = Get<GameManager_2m>();
        Run("wait 1");
        // Multiplayer resets to no timeouts, a 0-0 score, down 1 and the asserted starting yard.
        gm.InitializeMultiplayer();
        Assert.True(gm.GetMultiplayer());
        Assert.Equal(new object[] { 120, 0, 0, 0, -27.432f, 1, "2:00" }, new object[] { gm.GetTime(), gm.GetTimeouts(), gm.GetHomeScore(), gm.GetAwayScore(), gm.GetYard(), gm.GetDown(), gm.ClockText() });
        Assert.Equal(-27.432f + 9.144f, gm.GetFirstDownYard());
        // time is private, so it is set by reflection; 69 s shows as "1:09", minutes and
        // zero-padded seconds.
        typeof(GameManager_2m).GetField("time", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(gm, 69);
        Assert.Equal("1:09", gm.ClockText());

        PlayerStatistics_2m stats = new PlayerStatistics_2m { rushingAttempts = 2, rushingYards = 9.144f };
        // The longer run, 6.4, is kept as the long and reads 7. 9.144 yards read as 10, and 10
        // over 2 attempts gives an average of 5.
        stats.UpdateRushingLong(6.4f);
        stats.UpdateRushingLong(2.7432f);
        Assert.Equal(new object[] { 10, 7, 5f }, new object[] { stats.GetRushingYards(), stats.rushingLong, stats.GetRushingAverage() });
    }

    /// <summary>
    /// GetHashCode returns a field that can change after the object is put in a set.
    /// </summary>
    class Shifting { public int hash; public override int GetHashCode() { return hash; } }

    [Fact]
    public void Helpers_ReferenceComparerAndArrayWalk()
    {
        // ReferenceEqualityComparer compares by identity. Two equal strings count separately,
        // while the repeated a is dropped, leaving 2.
        System.ReferenceEqualityComparer same = new System.ReferenceEqualityComparer();
        string a = new string('x', 3), b = new string('x', 3);
        Assert.False(same.Equals(a, b));
        Assert.True(same.Equals(a, a));
        Assert.Equal(2, new HashSet<object>(new object[] { a, b, a }, same).Count);
        Shifting shifting = new Shifting();
        HashSet<object> held = new HashSet<object>(same) { shifting };
        // A comparer that used the object's own hash would look in the wrong bucket after this
        // change.
        shifting.hash = 1; // its own hash changes; the same reference is still found
        Assert.Contains(shifting, held);

        List<string> visits = new List<string>();
        // ForEach on a [2, 3] array passes the index array of each element. The first dimension
        // changes fastest, giving 0,0 then 1,0.
        System.ArrayExtensions.ArrayExtensions.ForEach(new int[2, 3], (array, at) => visits.Add(string.Join(",", at)));
        Assert.Equal(new[] { "0,0", "1,0", "0,1", "1,1", "0,2", "1,2" }, visits);
    }
}
