/*
 * Serves six fixed hint strings, either by index or in rotation through a shared static counter
 * that each parameterless GetGameTip call advances.
 */
using UnityEngine;

public static class GameTips_2m {
    private static string drawRouteTip = "Touch and drag on a receiver to draw a route.", movePlayerTip = "To move a player, touch that player and then touch an area on the field.",
    throwBallTip = "When passing, touch on the field where you would like to throw the ball.", passTypeTip = "When passing, tap once for a bullet pass or tap twice for a touch pass.",
    hikeBallTip = "To hike the ball, begin using the joystick on the lower left of the screen.", timeoutTip = "Call a timeout to stop the clock by pressing the clock panel.";

    private static int curGameTip;

    public static string GetGameTip() {
        string tip = GetGameTip(curGameTip);
        // The counter wraps after 5, so a call at index 5 returns the timeout tip and the next
        // call starts again at the route tip.
        if (curGameTip + 1 > 5)
            curGameTip = 0;
        else
            curGameTip++;
        return tip;
    }

    public static string GetGameTip(int index) {
        switch (index) {
            case 0:
                return drawRouteTip;
            case 1:
                return movePlayerTip;
            case 2:
                return throwBallTip;
            case 3:
                return passTypeTip;
            case 4:
                return hikeBallTip;
            case 5:
                return timeoutTip;
            // Any index outside 0 to 5 falls back to the route-drawing tip.
            default:
                return drawRouteTip;
        }
    }
}
