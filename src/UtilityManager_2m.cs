using System;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// The game's link to its services: steps and stat points, saving the account, rosters,
/// achievements and lifetime stats locally and, once the player is signed in to game services,
/// on the game's server; purchases through the store; leaderboards and announcements.
/// </summary>
public class UtilityManager_2m : MonoBehaviour
{
    public static UtilityManager_2m instance;

    /// <summary>
    /// Raised with true when the sign-on has finished.
    /// </summary>
    public event Action<bool> SignedInEvent;

    [HideInInspector] public bool attemptingConnect;
    [HideInInspector] public bool SignedIn;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// "RRGGBB" or "RRGGBBAA"; without alpha the colour is opaque.
    /// </summary>
    public Color HexToColor(string hex)
    {
        float a = hex.Length >= 8 ? Convert.ToInt32(hex.Substring(6, 2), 16) / 255f : 1f;
        return new Color(Convert.ToInt32(hex.Substring(0, 2), 16) / 255f, Convert.ToInt32(hex.Substring(2, 2), 16) / 255f, Convert.ToInt32(hex.Substring(4, 2), 16) / 255f, a);
    }

    /// <summary>
    /// "RRGGBB", as the team colour strings are.
    /// </summary>
    public string ColorToHex(Color color)
    {
        return ToByte(color.r).ToString("X2") + ToByte(color.g).ToString("X2") + ToByte(color.b).ToString("X2");
    }

    private int ToByte(float channel)
    {
        return Mathf.RoundToInt(Mathf.Clamp01(channel) * 255);
    }

    //*************
    //STEPS AND STAT POINTS
    //*************
    /// <summary>
    /// Every 10 steps become a stat point; the steps left over count towards the next one.
    /// </summary>
    public void AddSteps(int steps)
    {
        AccountManager_2m.Info info = AccountManager_2m.instance.info;
        info.Steps += steps;
        info.TotalSteps += steps;
        while (info.Steps >= 10)
        {
            info.Steps -= 10;
            info.StatPoints++;
            info.TotalStatPoints++;
        }
        UpdateAccount();
        MainMenu_2m.instance.UpdateStepsAndPoints();
    }

    /// <summary>
    /// The caller has already raised the player's rating by one.
    /// </summary>
    public void SpendStatPoint(TeamManager_2m.PositionInfo player, string stat)
    {
        Debug.Log("Stat point spent on " + stat);
        TeamManager_2m.instance.SavePlayer(player);
        AccountManager_2m.instance.SpentStatPoint();
        Push(player.Offense ? "PlayersOffense" : "PlayersDefense", player.Offense ? TeamManager_2m.instance.oPlayer : TeamManager_2m.instance.dPlayer);
        Push("Account", AccountManager_2m.instance.info);
    }

    /// <summary>
    /// Name, number and skin changes.
    /// </summary>
    public void UpdatePlayer(TeamManager_2m.PositionInfo player)
    {
        TeamManager_2m.instance.SavePlayerUpdate(player);
        Push(player.Offense ? "PlayersOffense" : "PlayersDefense", player.Offense ? TeamManager_2m.instance.oPlayer : TeamManager_2m.instance.dPlayer);
    }

    //*************
    //STORE
    //*************
    /// <summary>
    /// Only a product the store reports paid is marked as owned.
    /// </summary>
    public void PurchaseProduct(string productID)
    {
        Store.Purchase(productID, (bool paid) => {
            if (!paid)
            {
                MainMenu_2m.instance.ShowNotification("Purchase not completed.", false, true);
                return;
            }
            TeamConfig_2m.instance.ColorPurchased(productID);
            MainMenu_2m.instance.RefreshColors();
        });
    }

    //*************
    //SIGN ON
    //*************
    /// <summary>
    /// Runs once game services have authenticated the player. The services' player id becomes the
    /// UserID, and the server's copies are reconciled with the local ones by AccountManager_2m's
    /// rules; where the server has none, the local one is pushed.
    /// </summary>
    public void SignOn()
    {
        AccountManager_2m account = AccountManager_2m.instance;
        account.UserID = NPBinding.GameServices.LocalUser.Identifier;
        ES2.Save(account.UserID, "UserID");

        string json = GameServer.Load(account.UserID, "Account");
        if (json != null)
            account.InitializeInfo(json);
        else
            UpdateAccount();

        string offense = GameServer.Load(account.UserID, "PlayersOffense");
        string defense = GameServer.Load(account.UserID, "PlayersDefense");
        if (offense != null && defense != null)
        {
            TeamManager_2m.PositionInfo[] players = new TeamManager_2m.PositionInfo[22];
            JsonConvert.DeserializeObject<TeamManager_2m.PositionInfo[]>(offense).CopyTo(players, 0);
            JsonConvert.DeserializeObject<TeamManager_2m.PositionInfo[]>(defense).CopyTo(players, 11);
            account.InitializePlayers(players);
        }
        else
        {
            UpdatePlayers(true, false);
            UpdatePlayers(true, true);
        }

        foreach (string difficulty in new string[] { "easy", "medium", "hard", "extreme" })
        {
            json = GameServer.Load(account.UserID, "Achievements" + difficulty);
            if (json != null)
                account.InitializeAchievements(json, difficulty);
            else
                UpdateAchievements(difficulty);
        }

        StatsLifetime_2m.instance.Load();

        SignedIn = true;
        if (SignedInEvent != null)
            SignedInEvent(true);
    }

    //*************
    //UPDATES: saved locally, and on the server when signed in
    //*************
    public void UpdateAccount()
    {
        AccountManager_2m.instance.SaveAccountInfo();
        Push("Account", AccountManager_2m.instance.info);
    }

    /// <summary>
    /// Only single-player rosters exist; every caller passes single true.
    /// </summary>
    public void UpdatePlayers(bool single, bool defense)
    {
        TeamManager_2m.PositionInfo[] players = defense ? TeamManager_2m.instance.dPlayer : TeamManager_2m.instance.oPlayer;
        TeamManager_2m.instance.SavePlayers(players, !defense);
        Push(defense ? "PlayersDefense" : "PlayersOffense", players);
    }

    public void UpdateAchievements(string difficulty)
    {
        AccountManager_2m.instance.SaveAchievements(difficulty);
        Push("Achievements" + difficulty, AccountManager_2m.instance.GetAchievementsJSON(difficulty));
    }

    public void UpdateTeamStats()
    {
        StatsLifetime_2m.instance.Save();
        if (!NPBinding.GameServices.LocalUser.IsAuthenticated)
            return;
        PostRecord("Team", StatsLifetime_2m.instance.teamStats, null);
    }

    /// <summary>
    /// Each offensive player's lifetime passing, rushing and receiving go to those leaderboards once
    /// he has any.
    /// </summary>
    public void UpdateSingleStats()
    {
        StatsLifetime_2m.instance.Save();
        if (!NPBinding.GameServices.LocalUser.IsAuthenticated)
            return;
        for (int i = 0; i < 11; i++)
        {
            StatsLifetime_2m.PlayerStats s = StatsLifetime_2m.instance.playerStatsSingle[i];
            // The record types hold the same counter names, so the counters are copied through JSON.
            string counters = JsonConvert.SerializeObject(s);
            if (s.PassAttempts > 0)
            {
                Leaderboards_2m.Passing record = JsonConvert.DeserializeObject<Leaderboards_2m.Passing>(counters);
                record.PassAverage = (float)s.PassYards / s.PassAttempts;
                PostRecord("Passing", record, TeamManager_2m.instance.oPlayer[i]);
            }
            if (s.RushingAttempts > 0)
            {
                Leaderboards_2m.Rushing record = JsonConvert.DeserializeObject<Leaderboards_2m.Rushing>(counters);
                record.RushingAverage = (float)s.RushingYards / s.RushingAttempts;
                PostRecord("Rushing", record, TeamManager_2m.instance.oPlayer[i]);
            }
            if (s.ReceivingCatches > 0)
            {
                Leaderboards_2m.Receiving record = JsonConvert.DeserializeObject<Leaderboards_2m.Receiving>(counters);
                record.ReceivingAverage = (float)s.ReceivingYards / s.ReceivingCatches;
                PostRecord("Receiving", record, TeamManager_2m.instance.oPlayer[i]);
            }
        }
    }

    private void PostRecord(string board, Leaderboards_2m.Info record, TeamManager_2m.PositionInfo player)
    {
        record.UserID = AccountManager_2m.instance.UserID;
        record.Username = GameSettings_2m.GetUsername();
        if (player != null)
        {
            record.Name = player.Name;
            record.Number = player.Number.ToString();
            record.Offense = player.Offense;
            record.PosID = player.PosID;
        }
        GameServer.PostRecord(board, JsonConvert.SerializeObject(record));
    }

    /// <summary>
    /// Pushes to the server only while the player is signed in to game services.
    /// </summary>
    private void Push(string item, object value)
    {
        if (NPBinding.GameServices.LocalUser.IsAuthenticated)
            GameServer.Save(AccountManager_2m.instance.UserID, item, value as string ?? JsonConvert.SerializeObject(value));
    }

    //*************
    //LEADERBOARDS AND ANNOUNCEMENTS
    //*************
    /// <summary>
    /// The board's records, best first by field. Only single-player boards exist.
    /// </summary>
    public void RetrieveLeaderboard(bool single, string board, string field)
    {
        string json = GameServer.GetLeaderboard(board, field);
        switch (board)
        {
            case "Team":
                MainMenu_2m.instance.ShowLeaderboardTeamSingle(json);
                break;
            case "Passing":
                MainMenu_2m.instance.ShowLeaderboardPassingSingle(json);
                break;
            case "Rushing":
                MainMenu_2m.instance.ShowLeaderboardRushingSingle(json);
                break;
            case "Receiving":
                MainMenu_2m.instance.ShowLeaderboardReceivingSingle(json);
                break;
        }
    }

    public void RetrieveAnnouncements()
    {
        string json = GameServer.GetAnnouncements();
        if (json != null)
            MainMenu_2m.instance.StartAnnouncemments(json);
    }
}
