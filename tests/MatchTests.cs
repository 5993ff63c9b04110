using System;
using System.Diagnostics;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class MatchTests : GameTest
{
    readonly ITestOutputHelper o;
    public MatchTests(ITestOutputHelper o) { this.o = o; }

    [Theory]
    [InlineData("0 1")]
    [InlineData("0.05 1")]
    public void Explore(string dir)
    {
        TeamManager_2m.instance.ChangeSpeed(true, 0, 100);
        TeamManager_2m.instance.ChangeStrength(true, 0, 100);
        Run("press MainMenu_2m.StartGame 0", "wait 3");
        var gm = Get<GameManager_2m>();
        var bm = Get<BallManager_2m>();
        Run("stick -1 0", "press PlayerControls_2m.SwitchToRun", "wait 0.6", "stick -1 0.2", "wait 3.3", "stick " + dir);
        for (int i = 0; i < 80 && gm.GetPlayStatus() == 2; i++) { host.Execute("press PlayerControls_2m.DoPlow"); host.Execute("wait 0.97"); var q = bm.ballOwner.transform.position; o.WriteLine(i + " carrier " + q + " status " + gm.GetPlayStatus() + " runner " + bm.HaveRunner() + " " + gm.ui.downInfo.text + " " + gm.ui.clock.text); }
        o.WriteLine("tackled by " + gm.Offensive_Player[0].info.tackledBy + " rush " + gm.Offensive_Player[0].info.playerStatistics.rushingAttempts);
        o.WriteLine(Run("stick 0 0", "wait 4", "screen"));
    }
}
