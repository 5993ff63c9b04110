// The rules the menu-side jobs rest on: reconciling with the server, name and number checks, steps and
// stat points, roster validation, colours, and the game's maths and helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class RulesTests : GameTest
{
    /// <summary>
    /// The tints the achievement icons get: Green for an achievement held at that difficulty, Red
    /// for one not held.
    /// </summary>
    static readonly Color Green = new Color(0x32 / 255f, 0xCD / 255f, 0x32 / 255f, 1), Red = new Color(0xCD / 255f, 0x32 / 255f, 0x32 / 255f, 1);

    /// <summary>
    /// Reads one tag from a saved ES2 file as a JSON string and parses it.
    /// </summary>
    static T Saved<T>(string file, string tag)
    {
        return JsonConvert.DeserializeObject<T>(ES2.Load<string>(file + "?tag=" + tag));
    }

    [Theory]
    [InlineData(10, 5)] // more steps locally: the local account stays and is pushed
    [InlineData(20, 0)] // as many steps, more points spent locally: the same
    public void InitializeInfo_MoreStepsThenMoreSpentKeepsLocal(int serverSteps, int serverSpent)
    {
        Run("wait 1", "press UtilityManager_2m.AddSteps 20", "press MainMenu_2m.EditPlayerOffense 0", "press MainMenu_2m.AddStatToPlayer Speed");
        GameServer.Save("ann-id", "Account", JsonConvert.SerializeObject(new AccountManager_2m.Info { Name = "Ann", Steps = 3, StatPoints = 7, TotalSteps = serverSteps, TotalSpent = serverSpent }));
        Run("signin Ann", "press MainMenu_2m.SignIn");
        AccountManager_2m.Info server = JsonConvert.DeserializeObject<AccountManager_2m.Info>(GameServer.Load("ann-id", "Account"));
        AccountManager_2m.Info local = Saved<AccountManager_2m.Info>("Accounts.es", "ann-id");
        // The winning local account is kept, pushed to the server and saved under the account's id
        // tag, so all three show 1.
        Assert.Equal(new[] { 1, 1, 1 }, new[] { Info.StatPoints, server.StatPoints, local.StatPoints }); // not the server's 7
        Assert.Equal("1", Menu.ui.statPoints.text);
    }

    [Theory]
    [InlineData(true, 1, null, true)]     // the server's player is better: taken
    [InlineData(true, -1, null, false)]   // the local player is better: the local offence is pushed, defence left
    [InlineData(true, 0, "Zane", false)]  // equal ratings, another name: the local offence is pushed
    [InlineData(false, -1, null, false)]  // the local defender is better: the server's offence taken, the local defence pushed
    public void InitializePlayers_BetterOrDifferentLocalRosterWins(bool offense, int speedChange, string name, bool serverWins)
    {
        Run("wait 1");
        // Copies the current rosters and changes player 3 of one side, so the server copy differs
        // from the local one only there.
        TeamManager_2m.PositionInfo[] o = Clone(Team.oPlayer), d = Clone(Team.dPlayer);
        TeamManager_2m.PositionInfo changed = (offense ? o : d)[3];
        changed.Speed += speedChange;
        changed.Name = name ?? changed.Name;
        GameServer.Save("ann-id", "PlayersOffense", JsonConvert.SerializeObject(o));
        GameServer.Save("ann-id", "PlayersDefense", JsonConvert.SerializeObject(d));
        int localSpeed = (offense ? Team.oPlayer : Team.dPlayer)[3].Speed;
        Run("signin Ann", "press MainMenu_2m.SignIn");

        TeamManager_2m.PositionInfo[] now = offense ? Team.oPlayer : Team.dPlayer;
        TeamManager_2m.PositionInfo[] pushed = JsonConvert.DeserializeObject<TeamManager_2m.PositionInfo[]>(GameServer.Load("ann-id", offense ? "PlayersOffense" : "PlayersDefense"));
        TeamManager_2m.PositionInfo[] saved = Saved<TeamManager_2m.PositionInfo[]>(offense ? "PlayersOffense.es" : "PlayersDefense.es", "ann-id");
        int expected = serverWins ? changed.Speed : localSpeed;
        Assert.Equal(new[] { expected, expected, expected }, new[] { now[3].Speed, pushed[3].Speed, saved[3].Speed });
        // "Lowell" is the local offence's player 3; the offence is read from either side's row to
        // check that it survived.
        Assert.Equal(serverWins ? changed.Name : "Lowell", (offense ? now : Team.oPlayer)[3].Name);
        // When the local offence wins, the defence is not looked at: the server keeps its copy and
        // nothing is saved locally.
        if (!serverWins && offense) // the defence is not looked at: the server keeps its copy, nothing saved locally
            Assert.False(ES2.Exists("PlayersDefense.es?tag=ann-id"));
    }

    /// <summary>
    /// A JSON round trip gives a deep copy, so changing the copy leaves the live roster unchanged.
    /// </summary>
    static TeamManager_2m.PositionInfo[] Clone(TeamManager_2m.PositionInfo[] players)
    {
        return JsonConvert.DeserializeObject<TeamManager_2m.PositionInfo[]>(JsonConvert.SerializeObject(players));
    }

    [Fact]
    public void InitializeAchievements_HigherLocalSumKeptElseServerTaken()
    {
        AccountManager_2m account = AccountManager_2m.instance;
        Run("wait 1");
        // Local sums are easy 2 and hard 1; the other difficulties are 0.
        account.easyA.Epic = 2;
        account.hardA.Epic = 1;
        account.SaveAchievements();
        GameServer.Save("ann-id", "Achievementseasy", "{\"Epic\":1}");          // local 2 beats 1: kept and pushed
        GameServer.Save("ann-id", "Achievementsmedium", "{\"QuickStrike\":1}"); // 0 against 1: taken
        GameServer.Save("ann-id", "Achievementshard", "{\"NoRoads\":1}");       // a tie: the server's set is taken
        Run("signin Ann", "press MainMenu_2m.SignIn");
        Assert.Equal(2, JsonConvert.DeserializeObject<AccountManager_2m.Achievements>(GameServer.Load("ann-id", "Achievementseasy")).Epic);
        Assert.Equal(new[] { 2, 1, 0, 1 }, new[] { account.easyA.Epic, account.mediumA.QuickStrike, account.hardA.Epic, account.hardA.NoRoads });
        // The set taken from the server for Medium is also saved locally under its difficulty tag.
        Assert.Equal(1, Saved<AccountManager_2m.Achievements>("Achievementsann-id.es", "medium").QuickStrike);
        MainMenu_2m.Achievements a = Menu.achievements;
        // The second index is the difficulty from 0 to 3: Epic is held on Easy only, Quick Strike
        // on Medium, No Roads but not Epic on Hard.
        Assert.Equal(new[] { Green, Green, Red, Green, Red }, new[] { a.Epic[0], a.QuickStrike[1], a.Epic[2], a.NoRoads[2], a.Epic[3] }.Select(i => i.color));
    }

    [Fact]
    public void Names_BadWordsAndShortOrSameNamesRefused()
    {
        MainMenu_2m m = Menu;
        // Setting a name with a bad word leaves the field showing the old name.
        Run("wait 1", "press MainMenu_2m.EditPlayerDefense 0", "set @MainMenu_2m.customize.name \"Big Crap\"");
        Assert.Equal("Sorensen", m.customize.name.text);
        Run("set @MainMenu_2m.customize.name Dickens"); // a bad word inside another word is fine
        // The accepted name is saved at once into the Default defence roster, player 0.
        Assert.Equal("Dickens", Saved<TeamManager_2m.PositionInfo[]>("PlayersDefense.es", "Default")[0].Name);

        Run("set @MainMenu_2m.team.name \"damn team\"");
        // A team name with a bad word is refused and the field shows the old name again.
        Assert.Equal("Home", m.team.name.text);
        Run("set @MainMenu_2m.team.showName true", "set @MainMenu_2m.team.name HOME");
        Assert.Equal("Home", TeamConfig_2m.instance.PreviewTeam.Name); // only the letter case differs: no change
        Run("set @MainMenu_2m.team.name Owls");
        Assert.Equal("Owls", TeamConfig_2m.instance.MyTeam.Name); // shown on the jersey: the preview and team follow at once
    }

    [Theory]
    [InlineData(-1, "Bob", false)]
    [InlineData(0, "   ", false)]
    [InlineData(0, "Abcdefghijklmnopq", false)] // 17 letters
    [InlineData(0, "Bob2", false)]
    [InlineData(0, "  Robertson  ", true)]     // trimmed it is letters; stored as typed
    public void ChangeName_IndexBlankLengthAndLetters(int index, string name, bool accepted)
    {
        Run("wait 1");
        Assert.Equal(accepted, Team.ChangeName(true, index, name));
        // A refused change keeps the default name.
        Assert.Equal(accepted ? name : "Mason", Team.oPlayer[0].Name);
    }

    [Fact]
    public void Ratings_AndNumbers_InRangeOnly()
    {
        Run("wait 1");
        foreach (string change in new[] { "ChangeSpeed", "ChangeAcceleration", "ChangeStrength", "ChangeCatching", "ChangeThrowPower" })
            Assert.Equal("= True= True= False= False= False", Run("press TeamManager_2m." + change + " true 6 0", "press TeamManager_2m." + change + " true 6 100",
                "press TeamManager_2m." + change + " true 6 -1", "press TeamManager_2m." + change + " true 6 101", "press TeamManager_2m." + change + " true -1 50").Replace("\n", ""));
        // Numbers accept 1 and 99 and refuse 0, 100 and player index 11.
        Assert.Equal("= True= True= False= False= False", Run("press TeamManager_2m.ChangeNumber true 6 1", "press TeamManager_2m.ChangeNumber true 6 99",
            "press TeamManager_2m.ChangeNumber true 6 0", "press TeamManager_2m.ChangeNumber true 6 100", "press TeamManager_2m.ChangeNumber true 11 50").Replace("\n", ""));
        Assert.Equal("= False", Run("press TeamManager_2m.ChangeIsWhite true 11 true").Trim());
        TeamManager_2m.PositionInfo c = Team.oPlayer[6];
        // The refused calls leave the last accepted values, 99 and 100, in place.
        Assert.Equal(new[] { 99, 100, 100, 100, 100, 100 }, new[] { c.Number, c.Speed, c.Acceleration, c.Strength, c.Catching, c.ThrowPower });
    }

    [Theory]
    [InlineData(true, 0, "1", "19", 19)]
    [InlineData(true, 4, "20", "39", 20)]
    [InlineData(true, 5, "40", "89", 20)]
    [InlineData(true, 9, "60", "79", 20)]
    [InlineData(false, 3, "70", "99", 20)]
    [InlineData(false, 4, "40", "59", 20)]
    [InlineData(false, 7, "20", "39", 20)]
    public void AllowedNumbers_ByPosition(bool offense, int index, string first, string last, int count)
    {
        Run("wait 1", "press MainMenu_2m.EditPlayer" + (offense ? "Offense " : "Defense ") + index);
        List<UnityEngine.UI.Dropdown.OptionData> options = Menu.customize.number.options;
        Assert.Equal(new object[] { first, last, count }, new object[] { options[0].text, options.Last().text, options.Count });
        int player = (offense ? Team.oPlayer : Team.dPlayer)[index].Number;
        // The dropdown opens on the player's own number.
        Assert.Equal(player.ToString(), options[Menu.customize.number.value].text);
    }

    [Fact]
    public void EditPlayer_NumberOutsideTheListKeepsTheLastPick()
    {
        Run("wait 1", "press MainMenu_2m.EditPlayerOffense 1"); // #11, entry 1 of 10-19 and 80-89
        Team.oPlayer[0].Number = 50;
        Run("press MainMenu_2m.EditPlayerOffense 0");
        // 50 is not in the list for player 0, so the dropdown keeps entry 1 from the player shown
        // before, and the player's number is unchanged.
        Assert.Equal(1, Menu.customize.number.value);
        Assert.Equal(50, Team.oPlayer[0].Number);
    }

    [Theory]
    [InlineData(10, "> > > > > > > > > >", "10 STEPS NEEDED FOR NEXT STAT POINT", "1", "STAT POINT\n AVAILABLE")]
    [InlineData(29, "<color=green>> > > > > > > > ></color> >", "1 STEP NEEDED FOR NEXT STAT POINT", "2", "STAT POINTS\n AVAILABLE")]
    public void Steps_EveryTenMakeAStatPoint(int steps, string arrows, string progress, string points, string available)
    {
        Run("wait 1", "press UtilityManager_2m.AddSteps " + steps);
        MainMenu_2m.UI ui = Menu.ui;
        Assert.Equal(new[] { arrows, progress, points, available }, new[] { ui.steps.text, ui.stepProgress.text, ui.statPoints.text, ui.availableStatPoints.text });
        Assert.Equal(int.Parse(points), Saved<AccountManager_2m.Info>("Accounts.es", "Default").TotalStatPoints);
    }

    [Fact]
    public void StatPoints_SpentOnARatingUnder100()
    {
        MainMenu_2m.Customize c = Menu.customize;
        Run("wait 1", "press UtilityManager_2m.AddSteps 20");
        // A maxed rating hides its add button; the strength button is still shown while points
        // remain.
        Team.dPlayer[4].Catching = 100;
        Run("press MainMenu_2m.EditPlayerDefense 4");
        Assert.False(c.addCatching.activeSelf);
        Assert.True(c.addStrength.activeSelf);
        Run("press MainMenu_2m.AddStatToPlayer Strength");
        Assert.EndsWith(">66</color>", c.strength.text);
        // An unknown rating name still uses up the point: both of the 20 steps' two points are now
        // spent.
        Run("press MainMenu_2m.AddStatToPlayer Jump"); // no such rating: the point is spent all the same
        Assert.Equal(new[] { 0, 2 }, new[] { Info.StatPoints, Info.TotalSpent });
        Assert.False(c.addStrength.activeSelf);
        // After rebuilding, the added strength is still there.
        Build();
        Assert.Equal(66, Team.dPlayer[4].Strength);
    }

    [Fact]
    public void Colours_TextColourFreeAndPaidColours()
    {
        MainMenu_2m m = Menu;
        TeamConfig_2m config = TeamConfig_2m.instance;
        Run("wait 1", "press MainMenu_2m.EditingItem 0");
        // Editing item 0 (the text colour): white is selected and no colour shows a buy badge.
        Assert.True(m.team.colorGrid.selected[0].activeSelf); // white text
        Assert.All(m.team.colorGrid.buy, b => Assert.False(b.activeSelf));
        Run("press MainMenu_2m.ChangeItemColor @MainMenu_2m.team.colorGrid.boxes.1");
        // Picking box 1 for the text sets the name and the number colour together.
        Assert.Equal(new[] { "000000", "000000" }, new[] { config.MyTeam.ColorName, config.MyTeam.ColorNumber });

        Store.SetOwned("color_gold");
        // After marking color_gold as owned in the store, picking box 12 for item 9 shows a price
        // button.
        Run("press MainMenu_2m.EditingItem 9", "press MainMenu_2m.ChangeItemColor @MainMenu_2m.team.colorGrid.boxes.12");
        Assert.Equal("Purchase Color 1.99", m.team.purchaseBtn.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
        Run("press MainMenu_2m.PurchaseColor");
        Assert.False(m.team.purchaseBtn.activeSelf);
        Assert.Equal(12, config.MyTeam.ColorPantsStripe2);
        Store.Reset();
        Build();
        // After the store is reset and the scene rebuilt, colour 12 still counts as bought and
        // stays on the stripe.
        Assert.True(TeamConfig_2m.instance.IsColorPurchased(12)); // the owned colour is remembered
        Assert.Equal(12, TeamConfig_2m.instance.MyTeam.ColorPantsStripe2);
    }

    [Theory]
    [InlineData(0, 3, -27.432f)]
    [InlineData(1, 2, -32.004f)]
    [InlineData(3, 0, -43.8912f)]
    public void ChangeDifficulty_TimeoutsAndStartingYard(int difficulty, int timeouts, float yard)
    {
        GameSettings_2m.ChangeDifficulty(difficulty);
        Assert.Equal(new object[] { difficulty, 120, timeouts, yard }, new object[] { GameSettings_2m.GetDifficulty(), GameSettings_2m.GetTime(), GameSettings_2m.GetTimeouts(), GameSettings_2m.GetStartingYard() });
    }

    [Theory]
    [InlineData(0, 10, 0, -1, 0, 1, 0, 5)]        // as fast as the carrier: the linear meeting
    [InlineData(0, 10, 3, 0, 0, 1, 0, 10)]        // never reachable: the carrier's spot
    [InlineData(0, 10, 0, 2, 0, 1, 0, 10)]        // both meetings in the past: the carrier's spot
    [InlineData(0, 10, 1, 0, 0, 2, 5.774f, 10)]   // the later one when the earlier is past
    [InlineData(20, 10, 1, 0, 20, 2, 24.384f, 10)] // kept inside the sideline
    public void InterceptionPoint_Branches(float ax, float az, float vx, float vz, float bx, float speed, float x, float z)
    {
        Vector3 p = GameSettings_2m.CalculateInterceptionPoint(new Vector3(ax, 0, az), new Vector3(vx, 0, vz), new Vector3(bx, 0, 0), speed);
        Assert.Equal(x, p.x, 2);
        Assert.Equal(z, p.z, 2);
    }

    [Fact]
    public void PlayerStatistics_YardsLongsAndAverages()
    {
        PlayerStatistics_2m s = new PlayerStatistics_2m { passYards = 10, receivingYards = 45.5f };
        // Distances are stored in metres and returned in whole yards: 10 m is 10.94 yards, so 11,
        // and 45.5 m is about 49.8, so 50.
        Assert.Equal(new[] { 11, 50 }, new[] { s.GetPassYards(), s.GetReceivingYards() });
        s.UpdatePassLong(-3);
        // A negative gain leaves the pass long at 0.
        Assert.Equal(0, s.passLong);
        s.UpdatePassLong(20);
        s.UpdatePassLong(10);
        s.UpdateReceivingLong(30);
        // Longs only rise and are kept in yards: 20 m becomes 22 and the later 10 m does not lower
        // it; 30 m becomes 33.
        Assert.Equal(new[] { 22, 33 }, new[] { s.passLong, s.receivingLong });
        // With no catches the receiving average divides positive yards by zero; the rushing
        // average is zero over zero.
        Assert.True(float.IsPositiveInfinity(s.GetReceivingAverage())); // no catches
        Assert.True(float.IsNaN(s.GetRushingAverage()));
        Assert.False(s.HasDefensiveStats());
        s.sacks = 1;
        Assert.True(s.HasDefensiveStats());
    }

    [Fact]
    public void Helpers_NullHashEmptyAndOneDimensionalArrays()
    {
        System.ReferenceEqualityComparer same = new System.ReferenceEqualityComparer();
        object o = new object();
        // A null key hashes to 0, and the same object always gives the same hash.
        Assert.Equal(0, same.GetHashCode(null));
        Assert.Equal(same.GetHashCode(o), same.GetHashCode(o));
        int calls = 0;
        // A 0 by 2 array has no elements, so the callback never runs.
        System.ArrayExtensions.ArrayExtensions.ForEach(new int[0, 2], (array, at) => calls++);
        Assert.Equal(0, calls);
        int[] values = { 4, 5, 6 };
        List<int> seen = new List<int>();
        // A one-dimensional array is visited in index order.
        System.ArrayExtensions.ArrayExtensions.ForEach(values, (array, at) => seen.Add((int)array.GetValue(at)));
        Assert.Equal(values, seen);
    }
}
