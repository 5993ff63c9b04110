using System;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// The account's lifetime statistics: team wins and, per offensive slot 0 to 10, the summed
/// game statistics of that player. Saved with ES2 under the account's UserID.
/// </summary>
public class StatsLifetime_2m : MonoBehaviour
{
    public static StatsLifetime_2m instance;

    public Leaderboards_2m.Team teamStats = new Leaderboards_2m.Team();
    public PlayerStats[] playerStatsSingle = new PlayerStats[11];

    /// <summary>
    /// Counts and yards are summed over every game; the longs keep the largest. Yards are whole
    /// yards, as PlayerStatistics_2m reports them.
    /// </summary>
    [Serializable]
    public class PlayerStats
    {
        public int PassAttempts, PassCompletions, PassYards, PassTouchdowns, PassInterceptions, PassLong, TimesSacked;
        public int RushingAttempts, RushingYards, RushingTouchdowns, RushingLong;
        public int ReceivingCatches, ReceivingYards, ReceivingTouchdowns, ReceivingLong;
    }

    void Awake()
    {
        instance = this;
        for (int i = 0; i < playerStatsSingle.Length; i++)
        {
            playerStatsSingle[i] = new PlayerStats();
        }
    }

    // AccountManager_2m has chosen the UserID in its Awake, so the saves are looked up here.
    void Start()
    {
        Load();
    }

    /// <summary>
    /// Loads the current account's saves; an account with none yet keeps the statistics in memory
    /// and saves them under its UserID.
    /// </summary>
    public void Load()
    {
        if (ES2.Exists(TeamPath()))
        {
            teamStats = JsonConvert.DeserializeObject<Leaderboards_2m.Team>(ES2.Load<string>(TeamPath()));
            playerStatsSingle = JsonConvert.DeserializeObject<PlayerStats[]>(ES2.Load<string>(SinglePath()));
        }
        else
        {
            Save();
        }
    }

    public void Save()
    {
        ES2.Save(JsonConvert.SerializeObject(teamStats), TeamPath());
        ES2.Save(JsonConvert.SerializeObject(playerStatsSingle), SinglePath());
    }

    /// <summary>
    /// Adds one game of this player's statistics to his slot, the index he holds in the match.
    /// </summary>
    public void ChangePlayerStatsSingle(ref PlayerInfo_2m player)
    {
        PlayerStatistics_2m game = player.playerStatistics;
        PlayerStats s = playerStatsSingle[player.index];

        s.PassAttempts += game.GetPassAttempts();
        s.PassCompletions += game.GetPassCompletions();
        s.PassYards += game.GetPassYards();
        s.PassTouchdowns += game.GetPassTouchdowns();
        s.PassInterceptions += game.GetPassInterceptions();
        s.PassLong = Math.Max(s.PassLong, game.passLong);
        s.TimesSacked += game.GetTimesSacked();

        s.RushingAttempts += game.GetRushingAttempts();
        s.RushingYards += game.GetRushingYards();
        s.RushingTouchdowns += game.GetRushingTouchdowns();
        s.RushingLong = Math.Max(s.RushingLong, game.rushingLong);

        s.ReceivingCatches += game.GetReceivingCatches();
        s.ReceivingYards += game.GetReceivingYards();
        s.ReceivingTouchdowns += game.GetReceivingTouchdowns();
        s.ReceivingLong = Math.Max(s.ReceivingLong, game.receivingLong);
    }

    private string TeamPath()
    {
        return "StatsTeam.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=" + AccountManager_2m.instance.UserID;
    }

    private string SinglePath()
    {
        return "StatsSingle.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=" + AccountManager_2m.instance.UserID;
    }
}
