/*
 * Keeps game-wide settings in static fields. One difficulty level sets the clock, timeouts and
 * starting position together, while the username, drive result and jersey flags are simply stored
 * and read back. Until ChangeDifficulty gets a valid level, those three stay at zero.
 * CalculateInterceptionPoint separately predicts where a chaser meets a moving target on the x-z
 * plane.
 */
using UnityEngine;

public static class GameSettings_2m {
    public enum Difficulty { EASY, NORMAL, HARD, LEGACY }
    private static string gameVersion = "v1.1.2";

    private static int time, difficulty, timeouts;
    private static float startingYard;

    public static bool hasLoadedJerseys, jerseysHaveChanged;
    private static string username;

    private static bool driveSuccess;

    public static void ChangeUsername(string name) {
        // Empty or whitespace-only names are rejected, but an accepted name is stored untrimmed.
        if (!string.IsNullOrEmpty(name.Trim()))
            username = name;
    }

    public static void ChangeDifficulty(int dif) {
        // Values outside 0 to 3 change nothing; the enum members' order lets each valid int map to
        // one case.
        if (dif >= 0 && dif <= 3) {
            difficulty = dif;

            switch (dif) {
                case (int)Difficulty.EASY:
                    time = 120;
                    timeouts = 3;
                    startingYard = -27.432f;
                    break;
                case (int)Difficulty.NORMAL:
                    time = 120;
                    timeouts = 2;
                    startingYard = -32.004f;
                    break;
                case (int)Difficulty.HARD:
                    time = 120;
                    timeouts = 1;
                    startingYard = -36.576f;
                    break;
                case (int)Difficulty.LEGACY:
                    time = 120;
                    timeouts = 0;
                    startingYard = -43.8912f;
                    break;
            }
        }
    }

    public static string GetGameVersion() {
        return gameVersion;
    }
    public static int GetTime() {
        return time;
    }
    public static int GetDifficulty() {
        return difficulty;
    }
    public static int GetTimeouts() {
        return timeouts;
    }
    public static float GetStartingYard() {
        return startingYard;
    }

    public static string GetUsername() {
        return username;
    }

    public static bool GetDriveSuccess() {
        return driveSuccess;
    }

    public static void ChangeDriveSuccess(bool success) {
        driveSuccess = success;
    }

    //calculates where the defender should intercept based on (x, y), (x', y'), and speed
    public static Vector3 CalculateInterceptionPoint(Vector3 a, Vector3 v, Vector3 b, float s) {
        // ax and ay are the target's offset from the chaser, and solving |offset + v t| = s t
        // gives A t^2 + 2B t + (ax^2 + ay^2) = 0.
        float ax = a.x - b.x;
        float ay = a.z - b.z;

        // A is |v|^2 - s^2; zero means equal speeds, so the quadratic degenerates to a linear
        // solve for t. A carrier running away or across gives no meeting time ahead, so aim at
        // his current spot.
        float A = v.x * v.x + v.z * v.z - s * s;
        float B = ax * v.x + ay * v.z;

        float t;
        if (A == 0) {
            // If B is also zero, t becomes negative infinity or NaN, and the target's current
            // position is returned.
            t = -(ax * ax + ay * ay) / (2.0f * B);
            if (t < 0 || float.IsNaN(t))
                return a;
        }
        else {
            float C = -B / A;
            // Dividing through by A gives the roots C plus or minus sqrt(D); a negative D means
            // the paths never meet.
            float D = C * C - (ax * ax + ay * ay) / A;
            if (D < 0) {
                return a;
            }
            else {
                float E = Mathf.Sqrt(D);
                float t1 = C + E;
                float t2 = C - E;

                float lowT = Mathf.Min(t1, t2);
                float highT = Mathf.Max(t1, t2);

                // Takes the earliest positive root, else the larger one. For example, a=(0,0),
                // v=(0,3), b=(4,0) and s=5 give A=-16, B=0 and D=1, so the roots are plus and
                // minus 1, t=1 and p=(0,3), exactly 5 units from b.
                t = lowT > 0 ? lowT : highT;

                if (t < 0)
                    return a;
            }
        }

        // The result's y is forced to 0, and only x is clamped to plus or minus 24.384.
        Vector3 p = new Vector3(a.x + t * v.x, 0.0f, a.z + t * v.z);
        if (p.x > 24.384f)
            p.x = 24.384f;
        else if (p.x < -24.384f)
            p.x = -24.384f;

        return p;
    }
}
