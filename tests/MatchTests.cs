// The match jobs (start a match, run and pass plays, pre-snap control, audibles, the CPU defence, the
// end of a drive, the broadcast camera), each driven as the example's command lines do: menu buttons,
// the joystick, touches on the field and frames of game time.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A test base for the match: the scene's match scripts and a few moves the tests share.
/// </summary>
public abstract class MatchTest : GameTest
{
    protected GameManager_2m gm;
    protected BallManager_2m ball;
    protected PlayerControls_2m pc;

    protected MatchTest()
    {
        gm = Get<GameManager_2m>();
        ball = Get<BallManager_2m>();
        pc = Get<PlayerControls_2m>();
    }

    protected PlayerInfo_2m Off(int i) { return gm.Offensive_Player[i].info; }
    protected PlayerInfo_2m Def(int i) { return gm.Defensive_Player[i].info; }
    protected string Transition { get { return Get<Overlay_2m>().transition.text; } }

    /// <summary>
    /// StartGame as the play menu's buttons do, then frames until the jerseys are made and the drive set up.
    /// </summary>
    protected void StartMatch(int difficulty = 0)
    {
        Run("wait 1", "press MainMenu_2m.StartGame " + difficulty);
        Until(gm.GetActiveGame, 10);
        Assert.True(gm.GetActiveGame());
    }

    protected void Until(Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds && !done(); t += 0.1f)
            Run("wait 0.1");
    }

    /// <summary>
    /// The joystick nudged and let go: the snap, the quarterback standing in the pocket.
    /// </summary>
    protected void Snap()
    {
        Run("stick 0 0.1", "stick 0 0", "wait 0.1");
    }

    /// <summary>
    /// The quarterback (given top speed) snaps, breaks left past the line and turns upfield along the sideline.
    /// </summary>
    protected void Scramble()
    {
        Run("stick -1 0", "press PlayerControls_2m.SwitchToRun", "wait 0.6", "stick -1 0.2", "wait 3.3", "stick 0 1");
    }

    /// <summary>
    /// Moves the ball carrier along z so the ball ends at z, as if he had run there.
    /// </summary>
    protected void CarryTo(float z)
    {
        ball.ballOwner.transform.position += new Vector3(0, 0, z - ball.transform.position.z);
        Run("wait 0.02");
    }

    /// <summary>
    /// The carrier's knees go to the ground, as the fall animation would put them.
    /// </summary>
    protected void Kneel()
    {
        ball.GetBallOwnerInfo().anim.SetBool("Falling", true);
        Run("wait 0.1");
    }

    protected class VectorNear : System.Collections.Generic.IEqualityComparer<Vector3>
    {
        readonly float d;
        public VectorNear(float d) { this.d = d; }
        public bool Equals(Vector3 a, Vector3 b) { return Vector3.Distance(a, b) <= d; }
        public int GetHashCode(Vector3 v) { return 0; }
    }

    /// <summary>
    /// A command line with field coordinates, e.g. At("tap", x, z).
    /// </summary>
    protected static string At(string command, params float[] v)
    {
        return command + string.Concat(v.Select(f => " " + f.ToString(System.Globalization.CultureInfo.InvariantCulture)));
    }

    protected static string Plain(string text)
    {
        return System.Text.RegularExpressions.Regex.Replace(text, "<[^>]*>", "");
    }
}

public class MatchTests : MatchTest
{
    [Theory]
    [InlineData(0, 3, "20", "Easy", "Alder")]
    [InlineData(1, 2, "15", "Medium", "Larkin")]
    [InlineData(2, 1, "10", "Hard", "Halen")]
    [InlineData(3, 0, "2", "+++", "Wexford")]
    public void StartGame_SetsUpTheDriveAgainstTheCpuOfThatDifficulty(int difficulty, int timeouts, string spot, string opponent, string firstDefender)
    {
        string myName = TeamManager_2m.instance.oPlayer[0].Name;
        StartMatch(difficulty);

        string screen = Run("screen");
        Assert.Contains("clock: 2:00", screen);
        Assert.Contains("downInfo: 1st & 10", screen);
        Assert.Contains("ballAtTitle: At Own", screen);
        Assert.Contains("ballAtInfo: " + spot, screen);
        Assert.Equal(timeouts, gm.ui.timeouts.Count(t => t.fillCenter));
        int user = int.Parse(gm.ui.userScore.text), opp = int.Parse(gm.ui.oppScore.text);
        Assert.Contains(opp, new[] { 14, 21, 28, 35 });
        Assert.InRange(opp - user, 4, 5);
        Assert.False(Get<MainMenu_2m>().ui.canvas.enabled);
        Assert.True(gm.gameCamera.enabled && gm.ui.canvas.enabled);
        Assert.Equal(1, gm.GetPlayStatus());

        // The CPU's roster and colours for the difficulty on defence, the user's roster on offence.
        Assert.Equal(opponent, TeamConfig_2m.instance.OppTeam.Name);
        Assert.Equal(firstDefender, Def(0).name);
        Assert.Equal(myName, Off(0).name);
        // 22 jerseys, each player wearing his own; the last made was the last defender's, in the CPU's colours.
        UniformManager_2m uniforms = Get<UniformManager_2m>();
        Assert.Equal(22, uniforms.materialInstances.Count);
        Assert.Equal(22, gm.Offensive_Player.Concat(gm.Defensive_Player).Select(p => p.info.skinMesh.material).Distinct().Count());
        Assert.Equal(string.Format("<color=#{0}>{1}</color>", TeamConfig_2m.instance.OppTeam.ColorName, Def(10).name.ToUpper()), uniforms.cosmetic.Name.text);
        Assert.Equal(string.Format("<color=#{0}>{1}</color>", TeamConfig_2m.instance.OppTeam.ColorNumber, Def(10).jerseyNumber), uniforms.cosmetic.FrontNumber.text);
        // A defensive play is called: the four linemen rush the quarterback.
        Assert.All(Enumerable.Range(0, 4), i => Assert.Equal(0, Def(i).GetDefAssignment()));
    }

    [Fact]
    public void RunPlay_SnapRushOutOfBoundsStopsTheClock()
    {
        TeamManager_2m.instance.ChangeSpeed(true, 0, 100);
        StartMatch();
        float los = gm.GetYard();

        Run("stick -1 0", "wait 0.1");
        Assert.Equal(2, gm.GetPlayStatus());
        Assert.Same(Off(0).gameObject, ball.GetBallOwner());
        Assert.Same(Off(0).rightHand, ball.transform.parent);

        // Breaking left across the line makes the play a rush; the sideline ends it with the spot kept.
        Run("press PlayerControls_2m.SwitchToRun", "wait 0.6", "stick -1 0.2");
        Until(() => gm.GetPlayStatus() != 2, 8);
        Assert.True(ball.HaveRunner());
        Assert.Equal(1, Off(0).playerStatistics.rushingAttempts);
        Assert.Equal(1, gm.drive.rushAttempts);
        Assert.True(Off(0).GetOutOfBounds());
        float gain = gm.GetYard() - los;
        Assert.InRange(gain, 0.1f, 9.1f);
        Assert.Equal(gain, Off(0).playerStatistics.rushingYards, 3);

        string clock = gm.ui.clock.text;
        Run("stick 0 0", "wait 4");
        Assert.Equal("2nd Down", Plain(Transition));
        Assert.Equal(string.Format("2nd & {0}", Mathf.RoundToInt((los + 9.144f - gm.GetYard()) * 1.09361f)), gm.ui.downInfo.text);
        Assert.Equal(clock, gm.ui.clock.text);
        Assert.Equal(1, gm.GetPlayStatus());
    }

    [Fact]
    public void PassPlay_BulletPassCaughtAndRunOutOfBounds()
    {
        StartMatch();
        float los = gm.GetYard();
        Snap();
        Run("tap 18 -24", "wait 0.3");

        Assert.True(ball.GetBallInAir() && ball.GetWasThrown());
        Assert.Null(ball.GetBallOwner());
        Assert.Equal(1, Off(0).playerStatistics.passAttempts);
        Assert.Equal(1, gm.drive.passAttempts);
        Assert.True(ball.GetComponent<Rigidbody>().velocity.magnitude > 0);
        // The bullet pass effect shows where it is going.
        Assert.Equal(new Vector3(18, 1.3f, -24), pc.effect.bulletPass.sourceTransform.position, new VectorNear(0.05f));

        // The nearest receiver goes for it and catches it.
        Until(() => ball.GetBallOwner() != null, 3);
        PlayerInfo_2m receiver = Off(2);
        Assert.Same(receiver.gameObject, ball.GetBallOwner());
        Assert.Equal(1, receiver.playerStatistics.receivingCatches);
        Assert.Equal(1, Off(0).playerStatistics.passCompletions);
        Assert.True(ball.HaveRunner());
        // Every defender in pursuit runs at the catcher, a blitzer that was after the quarterback too.
        Run("wait 0.3");
        PlayerInfo_2m[] pursuers = Enumerable.Range(0, 11).Select(Def).Where(d => !d.GetInBlock() && Vector3.Distance(d.transform.position, receiver.transform.position) > 5).ToArray();
        Assert.Contains(pursuers, d => d.GetDefAssignment() == 0);
        Assert.All(pursuers, d => Assert.True(Vector3.Dot(d.PlayerVelocity.normalized, (receiver.transform.position - d.transform.position).normalized) > 0.9f, d.name));
        // A free lineman turns to block downfield: he runs at the defender nearest him.
        PlayerInfo_2m blocker = Enumerable.Range(6, 5).Select(Off).Single(o => !o.GetInBlock());
        Vector3 toDefender = Enumerable.Range(0, 11).Select(i => Def(i).transform.position - blocker.transform.position).OrderBy(v => v.magnitude).First();
        Assert.True(Vector3.Dot(blocker.PlayerVelocity.normalized, toDefender.normalized) > 0.9f);

        // The run after the catch ends out of bounds; the gain is his and the passer's.
        Run("stick 1 0");
        Until(() => gm.GetPlayStatus() != 2, 5);
        float gain = gm.GetYard() - los;
        Assert.True(gain > 0);
        Assert.Equal(gain, receiver.playerStatistics.receivingYards, 3);
        Assert.Equal(gain, Off(0).playerStatistics.passYards, 3);
        Run("stick 0 0", "wait 4");
        Assert.StartsWith("2nd & ", gm.ui.downInfo.text);
    }

    [Fact]
    public void PreSnap_SelectAndSendAReceiver_DrawARoute_SwitchModes_AndMoves()
    {
        StartMatch();
        PlayerInfo_2m wr1 = Off(1), wr2 = Off(2);
        float los = gm.GetYard();

        // Tap a receiver to select him, then the field to send him there.
        Run(At("tap", -18, los - 0.9f));
        Assert.True(pc.effect.playerSelect.emit);
        Run(At("tap", -10, los - 4));
        Assert.Equal(new Vector3(-10, 0, los - 4), wr1.targetPosition, new VectorNear(0.1f));
        Run("wait 8");
        Assert.Equal(new Vector3(-10, 0, los - 4), wr1.transform.position, new VectorNear(0.35f));
        Assert.False(pc.effect.playerSelect.emit);

        // Drag from another to draw his route; he runs it at the snap.
        Run(At("drag", 18, los - 0.9f, 18, los + 8, 10, los + 12));
        Assert.NotNull(wr2.routeObject);
        Assert.True(wr2.wayPoints.Count >= 2);
        Assert.False(pc.IsDrawingRoute());
        Snap();
        Run("wait 1.4");
        Assert.True(wr2.live_isMoving);
        Assert.True(wr2.transform.position.z > los + 3 && Mathf.Abs(wr2.transform.position.x - 18) < 0.5f);

        // Run and pass modes; a juke, and its cooldown.
        Run("press PlayerControls_2m.SwitchToRun");
        Assert.False(Off(0).InPassMode());
        Assert.True(pc.ui.runButton[0].activeSelf && !pc.ui.runButton[1].activeSelf);
        Run("press PlayerControls_2m.SwitchToPass");
        Assert.True(Off(0).InPassMode());
        Vector3 before = Off(0).transform.position;
        Run("press PlayerControls_2m.DoJuke true", "wait 0.3");
        Vector3 juked = Off(0).transform.position;
        Assert.Equal(1.8288f, Vector3.Distance(before, juked), 1);
        Run("press PlayerControls_2m.DoDive");
        Assert.Equal(juked, Off(0).transform.position, new VectorNear(0.3f));
    }

    [Fact]
    public void Audible_HeldSavesTheFiveRoutes_AShortPressLoadsThemBack()
    {
        StartMatch();
        float los = gm.GetYard();
        for (int i = 1; i < 6; i++)
        {
            Vector3 p = Off(i).transform.position;
            Run(At("drag", p.x, p.z, p.x, los + 6));
            Assert.NotNull(Off(i).routeObject);
        }
        Run("hold 0.6", "press PlayerControls_2m.SetAudible 2", "wait 0.5");
        Assert.Equal("Audible Saved", pc.audibleTMP.text);
        Assert.Contains("Audible: Audible Saved", Run("screen"));
        Assert.True(ES2.Exists("Audible2.es?tag=te1points"));
        Run("wait 1.5");
        Assert.False(pc.audibleTMP.gameObject.activeSelf);

        // At the next launch the routes are loaded back with a short press.
        Build();
        gm = Get<GameManager_2m>();
        pc = Get<PlayerControls_2m>();
        StartMatch();
        Assert.Null(Off(1).routeObject);
        Run("press PlayerControls_2m.SetAudible 2", "wait 0.3");
        Assert.Equal("Audible Loaded", pc.audibleTMP.text);
        Assert.All(Enumerable.Range(1, 5), i => Assert.NotNull(Off(i).routeObject));
        Assert.True(Off(3).wayPoints.Count > 0);
    }

    [Fact]
    public void CpuDefence_RushCoverBlockAndTackle()
    {
        StartMatch();
        Vector3 qb = Off(0).transform.position;
        float[] toQb = Enumerable.Range(0, 4).Select(i => Vector3.Distance(Def(i).transform.position, qb)).ToArray();
        Snap();
        Run("wait 0.4");

        // The linemen rush the quarterback and the offensive line blocks them.
        Assert.All(Enumerable.Range(0, 4), i => Assert.True(Vector3.Distance(Def(i).transform.position, qb) < toQb[i]));
        Until(() => Enumerable.Range(0, 4).Any(i => Def(i).GetInBlock()), 1);
        Assert.Contains(true, Enumerable.Range(0, 4).Select(i => Def(i).GetInBlock()));
        // The lineman's joint holds the rusher where he was from him.
        PlayerInfo_2m lineman = Enumerable.Range(6, 5).Select(Off).First(o => o.blockJoint != null);
        Transform rusher = lineman.blockJoint.connectedBody.transform;
        Vector3 offset = rusher.position - lineman.transform.position;
        Run("wait 0.3");
        Assert.Equal(offset, rusher.position - lineman.transform.position, new VectorNear(0.05f));
        // The corners cover: each stays over a receiver (man) or drops into his zone.
        Assert.All(Enumerable.Range(6, 3), i => Assert.InRange(Def(i).GetDefAssignment(), 1, 2));

        // Standing in the pocket ends in a sack, credited to the tackler.
        Until(() => gm.GetPlayStatus() != 2, 20);
        PlayerInfo_2m tackler = Off(0).tackledBy;
        Assert.NotNull(tackler);
        Assert.False(tackler.offense);
        Assert.Equal(1, tackler.playerStatistics.tackles);
        Assert.Equal(1, tackler.playerStatistics.sacks);
        Assert.Equal(1, Off(0).playerStatistics.timesSacked);
        Assert.True(Off(0).GetFalling());
    }

    [Fact]
    public void EndOfDrive_StatsScreenWinAchievementsAndBackToMenu()
    {
        TeamManager_2m.instance.ChangeSpeed(true, 0, 100);
        TeamManager_2m.instance.ChangeStrength(true, 0, 100);
        StartMatch();
        string qb = Off(0).name;
        ScoreTouchdown();
        StatsGame_2m stats = Get<StatsGame_2m>();
        Until(() => stats.canvas.enabled, 6);

        // The end-of-game ad finished at once and handed on to the stats screen.
        Assert.True(stats.canvas.enabled && stats.statsCamera.enabled);
        Assert.False(gm.GetActiveGame());
        Assert.Equal("Plays\n" + gm.drive.plays, stats.team.plays.text);
        Assert.Equal(1, stats.rushing.Count);
        Assert.Equal(qb, stats.rushing[0].info[0].text);
        Assert.Equal("QB #" + Off(0).jerseyNumber, stats.rushing[0].info[1].text);
        Assert.Equal("Carries\n" + gm.drive.plays, stats.rushing[0].stat[0].text);
        Assert.True(stats.RushingSection.activeSelf && !stats.PassingSection.activeSelf);
        Run("press StatsGame_2m.ShowTeam");
        Assert.True(stats.TeamSection.activeSelf && !stats.RushingSection.activeSelf);
        Run("press StatsGame_2m.ShowDefense");
        Assert.True(stats.DefenseSection.activeSelf && !stats.TeamSection.activeSelf);

        // A win on easy, its step, and the achievements this drive earned, saved and announced.
        Assert.Equal(1, StatsLifetime_2m.instance.teamStats.WinsEasy);
        AccountManager_2m.Achievements easy = AccountManager_2m.instance.easyA;
        Assert.Equal(1, easy.ThrowOutThePlaybook);
        Assert.Equal(0, easy.NoRoads);
        string said = "";
        for (int i = 0; i < 200 && !said.Contains("Congratulations"); i++)
            said += Run("wait 0.1") + Plain(stats.points.text);
        Assert.Contains("Throw Out The Playbook\nYou've earned 1 step for this achievement!", said);
        int earned = 1 + (easy.QuickStrike + easy.ThrowOutThePlaybook + easy.Balanced);
        Assert.Contains(string.Format("You've earned {0} steps towards your next stat point!", earned), said);
        Assert.Equal(earned, AccountManager_2m.instance.info.Steps);
        Assert.Contains("\"ThrowOutThePlaybook\":1", ES2.Load<string>("Achievements" + AccountManager_2m.instance.UserID + ".es?tag=easy"));
        // The players' stats merged into the lifetime stats, and saved.
        Assert.Equal(gm.drive.plays, StatsLifetime_2m.instance.playerStatsSingle[0].RushingAttempts);
        Assert.Equal(1, StatsLifetime_2m.instance.playerStatsSingle[0].RushingTouchdowns);

        Run("press StatsGame_2m.GoToMenu", "wait 1");
        Assert.False(stats.canvas.enabled);
        Assert.Empty(stats.rushing);
        Assert.True(Get<MainMenu_2m>().ui.canvas.enabled);
        // The menu's preview jersey is rebuilt; the players keep the jerseys they wore.
        Assert.Equal(23, Get<UniformManager_2m>().materialInstances.Count);
        Assert.All(gm.Offensive_Player.Concat(gm.Defensive_Player), p => Assert.False(p.info.skinMesh.sharedMaterial == null, p.info.name));
    }

    /// <summary>
    /// Scrambles (top speed and strength, plowing through tacklers) until a play reaches the end zone.
    /// </summary>
    void ScoreTouchdown()
    {
        for (int play = 0; play < 3 && gm.GetActiveGame(); play++)
        {
            Scramble();
            for (int i = 0; i < 20 && gm.GetPlayStatus() == 2; i++)
                Run("press PlayerControls_2m.DoPlow", "wait 0.97");
            Run("stick 0 0");
            Until(() => gm.GetPlayStatus() == 1 || !gm.GetActiveGame(), 6);
        }
        Assert.Equal("Touchdown", Plain(Transition));
    }

    [Fact]
    public void BroadcastCameraFollowsTheBall_JerseyCombinedAtStartAndOnSpace()
    {
        CameraCinema_2m cinema = Get<CameraCinema_2m>();
        Combine_2m combine = Get<Combine_2m>();
        Material source = combine.JerseyMat;
        Run("wait 0.1");
        Assert.NotSame(source, combine.JerseyMat);
        Assert.Same(combine.JerseyMat, combine.skinMeshRenderer.material);
        Material first = combine.JerseyMat;
        Texture2D tex = combine.JerseyTex;
        Assert.Same(tex, first.mainTexture);
        Assert.Equal(combine.RenderTex.width, tex.width);

        StartMatch();
        Snap();
        Run("tap 18 -24", "wait 0.4");
        Vector3 toBall = (ball.transform.position - cinema.tvCam.position).normalized;
        Assert.True(Vector3.Dot(cinema.tvCam.forward, toBall) > 0.9999f);

        Run("key Space", "wait 0.1");
        Assert.NotSame(first, combine.JerseyMat);
        Assert.Same(combine.JerseyMat, combine.skinMeshRenderer.material);
        Assert.NotSame(tex, combine.JerseyTex);
        Assert.Same(combine.JerseyTex, combine.JerseyMat.mainTexture);
    }
}
