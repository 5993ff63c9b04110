/*
 * Plain data holders for leaderboard rows, with no behavior. Info carries the user's identity, a
 * platform flag and player details, and each subclass adds one category's stat counters.
 */
using UnityEngine;

public class Leaderboards_2m {
    /// <summary>
    /// Abstract, so rows are created as one of its subclasses.
    /// </summary>
    public abstract class Info {
        public string UserID, Username;

        public bool Android;

        public string Name, Number;
        public bool Offense;
        public int PosID;
    }

    public class Team : Info {
        public int WinsEasy, WinsMedium, WinsHard, WinsExtreme, WinsHead2Head, LossHead2Head, WinsIronman;
    }

    public class Passing : Info {
        public int PassAttempts, PassCompletions, PassYards;
        /// <summary>
        /// In each stat class, the average is the only float, and the other counters are ints.
        /// </summary>
        public float PassAverage;
        public int PassTouchdowns, PassInterceptions, PassLong, TimesSacked;
    }

    public class Rushing : Info {
        public int RushingAttempts, RushingYards;
        public float RushingAverage;
        public int RushingTouchdowns, RushingLong;
    }

    public class Receiving : Info {
        public int ReceivingCatches, ReceivingYards;
        public float ReceivingAverage;
        public int ReceivingTouchdowns, ReceivingLong;
    }
}
