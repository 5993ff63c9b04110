// The rules and branches the match jobs rest on: down and distance, end-play results, the clock and
// timeouts, scoring and achievements, passes, pre-snap limits, audibles and the CPU's rolls.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PlayRulesTests : MatchTest
{
    /// <summary>
    /// Reads the achievement names once from the public fields of the achievement record type, in
    /// declaration order; that order is the order every expected achievement string in this class
    /// is written in.
    /// </summary>
    static readonly string[] achievements = typeof(GameManager_2m.Achieved).GetFields().Select(f => f.Name).ToArray();

    /// <summary>
    /// Turns any record whose fields carry the same names into a space-separated list of the flags
    /// that are set. Convert.ToBoolean lets both bool fields (gm.achieved) and integer counts (the
    /// account's per-difficulty sets, where any nonzero count counts) be read the same way, and
    /// nothing set gives "".
    /// </summary>
    static string Achieved(object record)
    {
        return string.Join(" ", achievements.Where(a => System.Convert.ToBoolean(record.GetType().GetField(a).GetValue(record))));
    }

    [Fact]
    public void OutOfBoundsBehindTheLine_EndsThePlayAsASack()
    {
        // Speed 100 for the offence's first player, the one who is sacked below, before the match
        // is built.
        TeamManager_2m.instance.ChangeSpeed(true, 0, 100);
        StartMatch();
        float los = gm.GetYard();
        // Left stick with a little backward pull in run mode takes the carrier out of bounds
        // behind the line of scrimmage; status 2 is the live play and 3 the ended play.
        Run("stick -1 -0.4", "press PlayerControls_2m.SwitchToRun");
        Until(() => gm.GetPlayStatus() != 2, 8);
        Assert.Equal(3, gm.GetPlayStatus());
        // No defender is credited: going out of bounds behind the line is what ends the play and
        // counts the sack.
        Assert.Null(Off(0).tackledBy);
        Assert.Equal(1, Off(0).playerStatistics.timesSacked);
        Assert.True(gm.GetYard() < los);
        Run("stick 0 0", "wait 4");
        // The line to gain sits ten yards (9.144 m) past the old line; the yards to go are that
        // point minus the new spot, converted to whole yards, so the lost ground is added back to
        // the distance.
        Assert.Equal(string.Format("2nd & {0}", Mathf.RoundToInt((los + 9.144f - gm.GetYard()) * 1.09361f)), gm.ui.downInfo.text);
    }

    [Fact]
    public void StartGame_DifficultyOutOfRange_KeepsTheEasySettings()
    {
        // 4 is past the top difficulty, so the settings stay at Easy: three timeouts and the ball
        // at the own 20, which is -27.432 m, that is 30 yards behind midfield.
        StartMatch(4);
        Assert.Equal(0, GameSettings_2m.GetDifficulty());
        Assert.Equal("Easy", TeamConfig_2m.instance.OppTeam.Name);
        Assert.Equal(3, gm.GetTimeouts());
        Assert.Equal("20", gm.ui.ballAtInfo.text);
    }

    [Theory]
    [InlineData(-24f, "2nd & 6", "At Own", "24")]
    [InlineData(-18.5f, "2nd & Inches", "At Own", "30")]
    [InlineData(0.2f, "1st & 10", "At The", "50")]
    [InlineData(40f, "1st & Goal", "At Opponent", "6")]
    [InlineData(45.5f, "1st & Goal", "Inside Opponent", "1")]
    public void DownAndDistance_AfterTheCarrierGoesDownInBounds(float z, string down, string title, string spot)
    {
        StartMatch();
        Snap();
        // The first carry puts the ball one metre past the line of scrimmage before the carry to
        // the tested spot.
        CarryTo(gm.GetYard() + 1);
        CarryTo(z);
        Kneel();
        Assert.Equal(3, gm.GetPlayStatus());
        Assert.Equal(z, gm.GetYard(), 1);
        Run("wait 4");
        Assert.Equal(down, gm.ui.downInfo.text);
        Assert.Equal(title, gm.ui.ballAtTitle.text);
        Assert.Equal(spot, gm.ui.ballAtInfo.text);
        // The banner between plays reads only the down, for example "2nd Down" for "2nd & 6".
        Assert.Equal(down.Substring(0, 3) + " Down", Plain(Transition));
        // A first down is counted in the drive only when the new down is a 1st.
        Assert.Equal(down.StartsWith("1st") ? 1 : 0, gm.drive.firstDowns);
    }

    [Fact]
    public void Safety_CarrierDownBehindHisOwnGoalLine_EndsTheGame()
    {
        StartMatch();
        Snap();
        CarryTo(gm.GetYard() + 1);
        // -46 m lies just behind the own goal line at -45.72 m.
        CarryTo(-46);
        Kneel();
        // Rushing yards stop at the goal line, not at -46 where the carrier went down.
        Assert.Equal(-45.72f - gm.GetYard(), Off(0).playerStatistics.rushingYards, 3);
        Run("wait 4");
        Assert.Equal("Safety", Plain(Transition));
        Assert.False(gm.GetActiveGame());
    }

    [Fact]
    public void Clock_RunsOnAfterATackle_ATimeoutStopsIt_MistimedTimeoutsAreRefused()
    {
        StartMatch();
        // A timeout before the first snap is refused, and the count stays at 3.
        Run("press GameManager_2m.CallTimeout");
        Assert.Equal(3, gm.GetTimeouts());
        Snap();
        // The clock starts at 2:00, so one second into the play it shows 1:59.
        Assert.Equal("1:59", gm.ui.clock.text);
        // A timeout during a live play is refused as well.
        Run("press GameManager_2m.CallTimeout");
        Assert.Equal(3, gm.GetTimeouts());

        // Sacked in bounds: the clock runs on into the next snap until the timeout.
        Until(() => gm.GetPlayStatus() == 1, 25);
        string clock = gm.ui.clock.text;
        Run("wait 2");
        Assert.NotEqual(clock, gm.ui.clock.text);
        Run("press GameManager_2m.CallTimeout");
        Assert.Equal(2, gm.GetTimeouts());
        // Each icon's centre is filled while that timeout is still held, so after one is used only
        // the first two stay filled.
        Assert.Equal(new[] { true, true, false }, gm.ui.timeouts.Select(t => t.fillCenter));
        clock = gm.ui.clock.text;
        Run("wait 3");
        Assert.Equal(clock, gm.ui.clock.text);
        // A second timeout while the clock is already stopped is refused.
        Run("press GameManager_2m.CallTimeout");
        Assert.Equal(2, gm.GetTimeouts());

        // A snap right after a timeout: one clock counts, a second a second.
        Snap();
        Until(() => gm.GetPlayStatus() == 1, 25);
        Run("press GameManager_2m.CallTimeout");
        Snap();
        // After the snap the game time drops one per second of waiting.
        int time = gm.GetTime();
        Run("wait 3");
        Assert.Equal(time - 3, gm.GetTime());
    }

    [Fact]
    public void TimeRunningOutWhileThePlayEnds_EndsTheGame()
    {
        StartMatch();
        Snap();
        // Writes the private remaining time straight to 2 seconds, so it runs out during the
        // four-second wait after the play.
        typeof(GameManager_2m).GetField("time", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(gm, 2);
        CarryTo(gm.GetYard() + 1);
        Kneel();
        Assert.Equal(3, gm.GetPlayStatus());
        Run("wait 4");
        Assert.False(gm.GetActiveGame());
        Assert.Equal(0, gm.GetPlayStatus());
    }

    [Fact]
    public void TimeRunningOutBeforeTheSnap_EndsTheGame()
    {
        StartMatch();
        Snap();
        Until(() => gm.GetPlayStatus() == 1, 10);
        // Lets up to two minutes of real time pass while the clock runs down in the wait before
        // the snap.
        Until(() => gm.ui.clock.text == "0:09", 120);
        bool red = false;
        // Samples the clock colour ten times over one second; a zero green channel means the red
        // phase of the blink was caught.
        for (int i = 0; i < 10; i++, Run("wait 0.1"))
            red |= gm.ui.clock.faceColor.g == 0;
        Assert.True(red, "the clock blinks red in the last ten seconds");
        Until(() => !gm.GetActiveGame(), 15);
        Assert.Equal("End of Game", Plain(Transition));
        Assert.Equal("0:00", gm.ui.clock.text);
        Assert.Equal(0, gm.GetPlayStatus());
        // Running out of time counts as a failed drive and adds no win for Easy.
        Assert.False(GameSettings_2m.GetDriveSuccess());
        Until(() => Get<StatsGame_2m>().canvas.enabled, 2);
        Assert.True(Get<StatsGame_2m>().canvas.enabled);
        Run("press StatsGame_2m.ShowTeam");
        // The team stats show the full two minutes used.
        Assert.Equal("Time\n2:00", Get<StatsGame_2m>().team.time.text);
        Assert.Equal(0, StatsLifetime_2m.instance.teamStats.WinsEasy);
    }

    [Fact]
    public void FourFailedDowns_TurnTheBallOverAndEndTheGame()
    {
        TeamManager_2m.instance.ChangeSpeed(true, 0, 100);
        StartMatch();
        // Holding the stick sideways with the boosted speed sends the carrier out of bounds behind
        // the line on every snap, so each of the four downs ends in a sack.
        Run("stick -1 0");
        Until(() => !gm.GetActiveGame(), 60);
        Assert.Equal("Turnover on Downs", Plain(Transition));
        Assert.Equal(4, gm.drive.plays);
        Assert.Equal(4, Off(0).playerStatistics.timesSacked);
        // The third and fourth downs are each tried once and never converted.
        Assert.Equal(new[] { 1, 0, 1, 0 }, new[] { gm.drive.thirdAttempts, gm.drive.thirdConversions, gm.drive.fourthAttempts, gm.drive.fourthConversions });
        Assert.Equal(0, gm.GetPlayStatus());
        // After the drive ends the match UI canvas is switched off.
        Assert.False(gm.ui.canvas.enabled);
    }

    [Theory]
    [InlineData(false, 0, 0, 0, 0, 0, "QuickStrike ThrowOutThePlaybook")]
    [InlineData(false, 11, 1, 0, 3, 2, "Methodical StayOnTheField Balanced NailBiter")]
    [InlineData(true, 1, 7, 0, 0, 0, "BombsAway NoRoads")]
    public void Touchdown_ShowsSixMore_WinsTheDrive_AndJudgesItsAchievements(bool pass, int plays, int passes, int rushes, int thirds, int fourths, string expected)
    {
        StartMatch();
        // The drive counters are written before the snap, so the achievements judged at the
        // touchdown see these values together with this one play.
        gm.drive.plays = plays;
        gm.drive.passAttempts = passes;
        gm.drive.rushAttempts = rushes;
        gm.drive.thirdConversions = thirds;
        gm.drive.fourthConversions = fourths;
        Snap();
        if (pass)
        {
            // A tap at (18, -24) throws to the receiver the test expects, Off(2); the check waits
            // for him to hold the ball.
            Run("tap 18 -24", "wait 0.3");
            Until(() => ball.GetBallOwner() != null, 3);
            Assert.Same(Off(2).gameObject, ball.GetBallOwner());
        }
        else
            CarryTo(gm.GetYard() + 1);
        PlayerInfo_2m scorer = ball.GetBallOwnerInfo();
        // 46 m is past the opponent's goal line at 45.72 m, so the carry scores.
        CarryTo(46);

        Assert.Equal(expected, Achieved(gm.achieved));
        // The user's score already shows the six points before the between-play banner.
        Assert.Equal((gm.GetAwayScore() + 6).ToString(), gm.ui.userScore.text);
        Assert.True(GameSettings_2m.GetDriveSuccess());
        Assert.Equal(1, pass ? scorer.playerStatistics.receivingTouchdowns : scorer.playerStatistics.rushingTouchdowns);
        // A pass touchdown is credited to the passer as well as to the receiver.
        Assert.Equal(pass ? 1 : 0, Off(0).playerStatistics.passTouchdowns);
        Run("wait 4");
        Assert.Equal("Touchdown", Plain(Transition));
        Assert.False(gm.GetActiveGame());
    }

    [Fact]
    public void EndOfDrive_AchievementsNewForTheDifficulty_AreSavedAndAnnouncedWithTheirSteps()
    {
        // The medium set already holds Epic, so of the ten achievements only the other nine are
        // new and announced.
        AccountManager_2m.instance.mediumA.Epic = 1;
        StartMatch(1);
        Snap();
        CarryTo(gm.GetYard() + 1);
        CarryTo(46);
        // Sets every achievement flag after the score, before the end-of-drive stats screen reads
        // them.
        foreach (string a in achievements)
            typeof(GameManager_2m.Achieved).GetField(a).SetValue(gm.achieved, true);
        StatsGame_2m stats = Get<StatsGame_2m>();
        Until(() => stats.canvas.enabled, 6);
        Assert.Equal(1, StatsLifetime_2m.instance.teamStats.WinsMedium);
        // The win is saved into the medium set only; the easy set stays empty.
        Assert.Equal(string.Join(" ", achievements), Achieved(AccountManager_2m.instance.mediumA));
        Assert.Equal("", Achieved(AccountManager_2m.instance.easyA));

        List<string> said = new List<string>();
        // Polls the stats points text every tenth of a second for at most 40 seconds, keeping each
        // new text once, until the congratulation appears.
        for (int i = 0; i < 400 && !said.Any(s => s.StartsWith("Congratulations")); i++)
        {
            Run("wait 0.1");
            string text = Plain(stats.points.text);
            if (text != "" && said.LastOrDefault() != text)
                said.Add(text);
        }
        // Nine new achievements at two steps each, in the announcing order, then the two for the win:
        // twenty steps make two stat points.
        Assert.Equal(new[] { "Quick Strike", "Bombs Away", "Methodical", "Stay On The Field", "Balanced", "Throw Out The Playbook",
            "Where We're Going We Don't Need Roads", "Nail Biter", "Choke Artist" }.Select(a => a + "\nYou've earned 2 steps for this achievement!"), said.Take(9));
        Assert.Equal("Congratulations!\nYou've earned 2 stat points!", said[9]);
        Assert.Equal(2, AccountManager_2m.instance.info.StatPoints);
        // Nine achievements at two steps each plus two for the win make twenty steps, two stat
        // points with nothing left over.
        Assert.Equal(0, AccountManager_2m.instance.info.Steps);

        // A second call while the screen is up counts nothing again.
        stats.ShowStats();
        // A second ShowStats call adds no second win.
        Assert.Equal(1, StatsLifetime_2m.instance.teamStats.WinsMedium);
    }

    [Theory]
    [InlineData(2, 4)]
    [InlineData(3, 9)]
    public void Win_CountsForTheDifficulty_WithItsSteps(int difficulty, int steps)
    {
        StartMatch(difficulty);
        // Counters chosen so that no achievement is earned, which the last assertion checks.
        gm.drive.plays = 1;
        gm.drive.passAttempts = 2;
        Snap();
        CarryTo(gm.GetYard() + 1);
        CarryTo(46);
        Until(() => Plain(Get<StatsGame_2m>().points.text).StartsWith("Congratulations"), 10);
        Assert.Equal(1, difficulty == 2 ? StatsLifetime_2m.instance.teamStats.WinsHard : StatsLifetime_2m.instance.teamStats.WinsExtreme);
        Assert.Equal(steps, AccountManager_2m.instance.info.Steps);
        Assert.Equal("", Achieved(gm.achieved));
    }

    [Fact]
    public void InterceptedPass_EndsTheDrive()
    {
        StartMatch(3);
        Snap();
        Vector3 lb = Def(4).transform.position;
        // Throwing straight at the linebacker's spot gets the pass caught by him.
        Run(At("tap", lb.x, lb.z));
        Until(() => gm.GetPlayStatus() != 2, 6);
        Assert.Same(Def(4).gameObject, ball.GetBallOwner());
        Assert.Equal(1, Off(0).playerStatistics.passInterceptions);
        Assert.Equal(1, Def(4).playerStatistics.interceptions);
        // An interception short of the goal line does not give Choke Artist.
        Assert.False(gm.achieved.ChokeArtist);
        Run("wait 4");
        Assert.Equal("Interception", Plain(Transition));
        Assert.False(gm.GetActiveGame());
    }

    [Fact]
    public void InterceptionPastTheGoalLine_IsAChokeArtist()
    {
        StartMatch(3);
        Snap();
        Run("tap 18 -20", "wait 0.3");
        Assert.True(ball.GetBallInAir());
        // A cornerback past the goal line gets his hands on it.
        Def(7).transform.position = new Vector3(18, 0, 46.5f);
        ball.ChangeBallerOwner(Def(7));
        Assert.True(gm.achieved.ChokeArtist);
        // The interception ends the play at once (status 3).
        Assert.Equal(3, gm.GetPlayStatus());
    }

    [Theory]
    [InlineData("tap", 18, -15, 15, "bulletPass")]
    [InlineData("doubletap", 10, -20, 45, "bulletPass touchPass")]
    [InlineData("doubletap", 0, 30, 45, "weakPass")]
    public void Pass_TapForABullet_DoubleTapForATouchPass_WeakPastTheThrowersRange(string touch, float x, float z, float angle, string effects)
    {
        StartMatch();
        Snap();
        Run(At(touch, x, z));
        for (int i = 0; i < 20 && !ball.GetBallInAir(); i++)
            Run("wait 0.02");
        Vector3 v = ball.GetComponent<Rigidbody>().velocity;
        // The launch angle is taken from the velocity (rise over horizontal speed) and must be
        // within two degrees below, or half a degree above, the expected angle.
        Assert.InRange(System.Math.Atan2(v.y, System.Math.Sqrt(v.x * v.x + v.z * v.z)) * 180 / System.Math.PI, angle - 2, angle + 0.5f);
        // Unity reports the ball's pitch in 0 to 360, so subtracting 360 gives the negative of the
        // launch angle.
        Assert.InRange(ball.transform.eulerAngles.x - 360, -angle - 0.5f, -angle + 2);
        // The effects shown where the ball goes: the first tap shows a bullet pass, or a weak one out of range.
        Assert.Equal(effects, string.Join(" ", typeof(PlayerControls_2m.Effects).GetFields().Where(f => f.Name.EndsWith("Pass")
            && Vector3.Distance(((ParticlePlayground.PlaygroundParticlesC)f.GetValue(pc.effect)).sourceTransform.position, new Vector3(x, 1.3f, z)) < 0.1f).Select(f => f.Name)));
        Run("wait 0.3");
        // In flight the ball's child is turned away from its resting (0, 90, 0) rotation, and it
        // is set back to that rotation when the pass falls incomplete.
        Assert.NotEqual(new Vector3(0, 90, 0), ball.ballChild.localEulerAngles);

        // Nobody gets there: incomplete, the spot is kept and the clock stops.
        Until(() => gm.GetPlayStatus() != 2, 6);
        Assert.Null(ball.GetBallOwner());
        Assert.Equal(new Vector3(0, 90, 0), ball.ballChild.localEulerAngles, new VectorNear(0.01f));
        string clock = gm.ui.clock.text;
        Run("wait 4");
        // An incomplete pass keeps the spot, so the next down is 2nd & 10, and the clock does not
        // move during the wait.
        Assert.Equal("2nd & 10", gm.ui.downInfo.text);
        Assert.Equal(clock, gm.ui.clock.text);
    }

    [Fact]
    public void Pass_TapInRunMode_ThrowsNothing()
    {
        StartMatch();
        Snap();
        // In run mode a tap does not throw: the passer keeps the ball and no attempt is counted.
        Run("press PlayerControls_2m.SwitchToRun", "tap 18 -15", "wait 0.3");
        Assert.False(ball.GetWasThrown());
        Assert.Same(Off(0).gameObject, ball.GetBallOwner());
        Assert.Equal(0, Off(0).playerStatistics.passAttempts);
    }

    [Theory]
    [InlineData(-10f, -31.432f, -10f, -31.432f)]
    [InlineData(-22f, -40f, -14.202f, -32.166f)]
    [InlineData(5f, -20f, 5f, -28.032f)]
    public void MoveToSpot_KeepsTheSpotNearTheBall_AndBehindTheLine(float x, float z, float toX, float toZ)
    {
        StartMatch();
        Run("tap -18 -28.332", At("tap", x, z));
        Assert.Equal(new Vector3(toX, 0, toZ), Off(1).targetPosition, new VectorNear(0.05f));
    }

    [Theory]
    [InlineData(0.6f)]
    [InlineData(0f)]
    public void Audible_WithARouteMissing_IsNotSaved(float held)
    {
        StartMatch();
        // Routes are drawn only for receivers 1 to 4, each dragged to six metres past the line of
        // scrimmage.
        for (int i = 1; i < 5; i++)
        {
            Vector3 p = Off(i).transform.position;
            Run(At("drag", p.x, p.z, p.x, gm.GetYard() + 6));
        }
        // Both a held press and a plain press on audible slot 0 only show "Missing Routes", and no
        // Audible0 file is written.
        Run("hold " + held, "press PlayerControls_2m.SetAudible 0", "wait 0.2");
        Assert.Equal("Missing Routes", pc.audibleTMP.text);
        Assert.False(ES2.Exists("Audible0.es"));
    }

    [Theory]
    [InlineData(0, false)]
    [InlineData(2, true)]
    public void DefensivePlay_EasyPicksFromTheFourBasePlays_HarderAddTheBlitzes(int difficulty, bool blitzes)
    {
        StartMatch(difficulty);
        // Calls the private defensive play picker directly 40 times and records each pick as the
        // eleven defenders' assignment digits.
        MethodInfo call = typeof(GameManager_2m).GetMethod("DP_Random", BindingFlags.NonPublic | BindingFlags.Instance);
        HashSet<string> seen = new HashSet<string>();
        for (int i = 0; i < 40; i++)
        {
            call.Invoke(gm, null);
            seen.Add(string.Concat(Enumerable.Range(0, 11).Select(d => Def(d).GetDefAssignment())));
        }
        // Cover 2 man, strong safety blitz, and the zones (Cover 2, Tampa 2, and on extreme Cover 3 and 4).
        string[] basePlays = { "00001111122", "00001111102", "00002222222" };
        // Easy picks only from the three base strings; on Hard at least one pick falls outside
        // them.
        Assert.Equal(blitzes, seen.Except(basePlays).Any());
        // xUnit's Subset here means every pick is one of these seven assignment strings.
        Assert.Subset(new HashSet<string>(basePlays.Concat(new[] { "00000111112", "00001011112", "00000011111", "00001111021" })), seen);
    }

    [Theory]
    [InlineData(0, 70, true)]
    [InlineData(1, 70, false)]
    [InlineData(1, 72, true)]
    [InlineData(2, 72, false)]
    public void Block_TheLinemanMustOutrollTheRusher_WithAHandicapByDifficulty(int difficulty, int strength, bool canWin)
    {
        StartMatch(difficulty);
        PlayerInfo_2m lineman = Off(6), rusher = Def(0);
        lineman.strength = strength / 100f;
        rusher.strength = 0.74f;
        int won = 0;
        for (int i = 0; i < 12; i++)
        {
            // Each attempt waits until both players are out of the block, then 0.8 s more, so the
            // next try is not refused by the block cooldown.
            lineman.AttemptBlocking(rusher, true);
            won += lineman.GetInBlock() ? 1 : 0;
            Until(() => !lineman.GetInBlock() && !rusher.GetInBlock(), 20);
            Run("wait 0.8");
        }
        if (canWin)
            Assert.InRange(won, 1, 11);
        else
            Assert.Equal(0, won);
    }

    [Fact]
    public void Block_RetriedDuringTheCooldown_IsRefused()
    {
        StartMatch();
        PlayerInfo_2m lineman = Off(6), rusher = Def(0);
        lineman.strength = 0.5f;
        lineman.AttemptBlocking(rusher, true);
        // At strength 0.5 the block fails, and an immediate retry at full strength is still
        // refused; only after 0.8 s does the same retry succeed.
        Assert.False(lineman.GetInBlock());
        lineman.strength = 1;
        lineman.AttemptBlocking(rusher, true);
        Assert.False(lineman.GetInBlock());
        Run("wait 0.8");
        lineman.AttemptBlocking(rusher, true);
        Assert.True(lineman.GetInBlock());
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Tackle_APlowingStrongerCarrierBreaksIt(bool plowing)
    {
        StartMatch();
        Off(0).strength = 1;
        Snap();
        if (plowing)
            Run("press PlayerControls_2m.DoPlow");
        Assert.Equal(plowing, Off(0).GetIsPlowing());
        Vector3 hit = Vector3.forward;
        // The tackler always falls; the carrier falls and a tackle is credited only when he is not
        // plowing.
        Def(0).AttemptTackle(Off(0), ref hit);
        Assert.True(Def(0).GetFalling());
        Assert.Equal(!plowing, Off(0).GetFalling());
        Assert.Equal(plowing ? 0 : 1, Def(0).playerStatistics.tackles);
    }

    [Theory]
    [InlineData(0, true, 0.70f, true)]
    [InlineData(0, false, 0.20f, false)]
    [InlineData(3, true, 0.10f, false)]
    [InlineData(3, false, 1f, true)]
    public void CatchChance_RolledEachPlay_ByDifficultyAndSide(int difficulty, bool offense, float catching, bool always)
    {
        StartMatch(difficulty);
        PlayerInfo_2m p = offense ? Off(1) : Def(9);
        p.catching = catching;
        FieldInfo canCatch = typeof(HandDetection_2m).GetField("canCatch", BindingFlags.NonPublic | BindingFlags.Instance);
        for (int i = 0; i < 20; i++)
        {
            // Each NewPlay rerolls the right hand's private catch flag, so twenty plays in a row
            // must all give the same answer for these values.
            p.NewPlay();
            Assert.Equal(always, (bool)canCatch.GetValue(p.rightHand.GetComponent<HandDetection_2m>()));
        }
    }
}
