/*
 * Keeps one player's account totals and per-difficulty achievement counts, storing each as a JSON
 * string through ES2 under keys that embed UserID, and reconciles them with JSON passed in from
 * elsewhere. Awake must run first. It sets the static instance, picks UserID (writing a "Default"
 * account on first run) and loads saved data. The Initialize methods compare the local save with
 * incoming data. When the local copy is further along they call UtilityManager_2m; otherwise they
 * adopt the incoming data and save it. Achievement values are mirrored onto mainMenu's
 * per-difficulty image arrays through RefreshAchievementsUI.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class AccountManager_2m : MonoBehaviour
{

    /// <summary>
    /// Assigned in Awake, so the last instance to wake is the one other scripts reach.
    /// </summary>
    public static AccountManager_2m instance;
    public MainMenu_2m mainMenu;
    /// <summary>
    /// One record per difficulty; the strings "easy", "medium", "hard" and "extreme" select among
    /// them throughout, and any other string matches none of them.
    /// </summary>
    public Achievements easyA = new Achievements();
    public Achievements mediumA = new Achievements();
    public Achievements hardA = new Achievements();
    public Achievements extremeA = new Achievements();
    /// <summary>
    /// Part of every save key, so changing it changes which saved records are read and written.
    /// </summary>
    public string UserID;
    public Info info;

    /// <summary>
    /// TotalSteps and TotalSpent are the two fields InitializeInfo uses to decide whether the local
    /// copy is further along than incoming data.
    /// </summary>
    [Serializable]
    public class Info
    {
        public string Name;
        public int Steps;
        public int StatPoints;
        public int TotalSteps;
        public int TotalStatPoints;
        public int TotalSpent;
    }

    /// <summary>
    /// Each field is a count. The UI treats a value above zero as earned, and
    /// InitializeAchievements compares two copies by the sum of all ten fields.
    /// </summary>
    [Serializable]
    public class Achievements
    {
        public int QuickStrike;
        public int BombsAway;
        public int Methodical;
        public int StayOnTheField;
        public int Balanced;
        public int ThrowOutThePlaybook;
        public int NoRoads;
        public int NailBiter;
        public int ChokeArtist;
        public int Epic;
    }

    void Awake()
    {
        instance = this;
        info = new Info();

        // With no stored UserID this is treated as a first run, so the else branch creates a
        // default account and all four achievement records.
        if (ES2.Exists("UserID"))
        {
            UserID = ES2.Load<string>("UserID");

            if (ES2.Exists("Accounts.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=" + UserID))
            {
                info = Newtonsoft.Json.JsonConvert.DeserializeObject<Info>(ES2.Load<string>("Accounts.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=" + UserID));
            }
            else
            {
                info.Name = "Player";
            }

            // If this check fails, the four achievement fields keep their freshly constructed
            // values of all zeros.
            if (ES2.Exists("Achievements" + UserID + ".es"))
            {
                LoadAchievements();
            }
        }
        else
        {
            UserID = "Default";
            info.Name = "Player";
            // UserID is stored before the records, so the next launch takes the first branch.
            ES2.Save("Default", "UserID");
            SaveAccountInfo();
            SaveAchievements();
        }
    }

    /// <summary>
    /// Reconciles the saved account with an incoming JSON copy. The local record is reloaded first,
    /// or written if absent, so the comparison uses what is stored. If local TotalSteps is greater,
    /// or failing that local TotalSpent is, UtilityManager_2m.UpdateAccount is called and info
    /// keeps the local values. For example, 120 local steps against 100 incoming triggers it, and
    /// so do 100 against 100 with 5 spent locally against 3 incoming. Otherwise the incoming copy
    /// replaces info, is saved, and the menu counters refresh.
    /// </summary>
    public void InitializeInfo (string json)
    {
        if (ES2.Exists("Accounts.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=" + UserID))
        {
            info = Newtonsoft.Json.JsonConvert.DeserializeObject<Info>(ES2.Load<string>("Accounts.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=" + UserID));
        }
        else
        {
            SaveAccountInfo();
        }

        Info tempInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<Info>(json);
        bool needsUpdate = false;
        if (info.TotalSteps > tempInfo.TotalSteps)
        {
            needsUpdate = true;
        }
        else if (info.TotalSpent > tempInfo.TotalSpent)
        {
            needsUpdate = true;
        }

        if (needsUpdate)
        {
            Debug.Log("Need to update account information");
            UtilityManager_2m.instance.UpdateAccount();
        }
        else
        {
            // Ties on both totals land here, so the incoming copy wins.
            info = tempInfo;
            SaveAccountInfo();
            mainMenu.UpdateStepsAndPoints();
        }
    }

    public void SaveAccountInfo ()
    {
        ES2.Save(Newtonsoft.Json.JsonConvert.SerializeObject(info), "Accounts.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=" + UserID);
    }

    /// <summary>
    /// Moves one point from StatPoints into TotalSpent, then saves and refreshes the menu so the
    /// stored and displayed values match.
    /// </summary>
    public void SpentStatPoint()
    {
        info.StatPoints--;
        info.TotalSpent++;

        SaveAccountInfo();
        mainMenu.UpdateStepsAndPoints();
    }

    /// <summary>
    /// Splits 22 incoming players into 11-slot offense and defense arrays indexed by PosID. Each
    /// side is then compared against its saved copy, taken from UserID's save or else the Default
    /// save. Offense is handled first; if it needs an update, the method returns before defense is
    /// looked at.
    /// </summary>
    public void InitializePlayers (TeamManager_2m.PositionInfo[] _players)
    {
        TeamManager_2m.PositionInfo[] offensePlayers = new TeamManager_2m.PositionInfo[11];
        TeamManager_2m.PositionInfo[] defensePlayers = new TeamManager_2m.PositionInfo[11];
        
        // Expects at least 22 entries with PosID from 0 to 10. A repeated PosID on one side
        // overwrites the earlier player and leaves another slot null.
        for (int i = 0; i < 22; i++)
        {
            if (_players[i].Offense)
                offensePlayers[_players[i].PosID] = _players[i];
            else
                defensePlayers[_players[i].PosID] = _players[i];
        }
        
        bool needsUpdate = false;
        bool sameStats = false;
        
        TeamManager_2m.PositionInfo[] tempPlayers = null;
        bool foundSaved = true;
        if (ES2.Exists ("PlayersOffense.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=" + UserID))
        {
            tempPlayers = Newtonsoft.Json.JsonConvert.DeserializeObject<TeamManager_2m.PositionInfo[]>(ES2.Load<string>("PlayersOffense.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=" + UserID));
        }
        else if (ES2.Exists ("PlayersOffense.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=Default"))
        {
            tempPlayers = Newtonsoft.Json.JsonConvert.DeserializeObject<TeamManager_2m.PositionInfo[]>(ES2.Load<string>("PlayersOffense.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=Default"));
        }
        else
        {
            foundSaved = false;
        }

        // This compares array references, and offensePlayers is a new array, so the check always
        // passes whenever a save was found.
        if (foundSaved && offensePlayers != tempPlayers)
        {
            // Compares positions in order by the sum of Speed, Acceleration, Strength, Catching
            // and ThrowPower. A saved sum larger than the incoming one stops the scan and flags an
            // update, for example saved 50 against incoming 48 at index 3. Equal sums with a
            // different Name, Number or White set sameStats, and the scan continues. A larger
            // incoming sum passes without a flag.
            for (int i = 0; i < 11; i++)
            {
                int sum1 = tempPlayers[i].Speed + tempPlayers[i].Acceleration + tempPlayers[i].Strength + tempPlayers[i].Catching + tempPlayers[i].ThrowPower;
                int sum2 = offensePlayers[i].Speed + offensePlayers[i].Acceleration + offensePlayers[i].Strength + offensePlayers[i].Catching + offensePlayers[i].ThrowPower;

                if (sum1 > sum2)
                {
                    Debug.Log(string.Format ("Index {0}: {1} is greater than {2}\n Sum1 = {3}, Sum2 = {4}", i, tempPlayers[i].Name, offensePlayers[i].Name, sum1, sum2));
                    needsUpdate = true;
                    break;
                }
                else if (sum1 == sum2)
                {
                    if (tempPlayers[i].Name != offensePlayers[i].Name || tempPlayers[i].Number != offensePlayers[i].Number || tempPlayers[i].White != offensePlayers[i].White)
                    {
                        sameStats = true;
                    }
                }
            }
        }

        // Either flag hands offense to UtilityManager_2m.UpdatePlayers instead of saving it.
        // Otherwise the incoming players are saved and then loaded into TeamManager_2m.
        if (!needsUpdate && !sameStats)
        {
            TeamManager_2m.instance.SavePlayers(offensePlayers, true);
            TeamManager_2m.instance.LoadPlayers(offensePlayers, true);
        }
        else
        {
            Debug.Log("Needing to update offensive players.");
            UtilityManager_2m.instance.UpdatePlayers(true, false);
            // Returning here means defense is neither compared nor saved in this call.
            return;
        }

        // Both needsUpdate and sameStats are still false here, because either being true returns
        // above, so the defense check starts clean.
        foundSaved = true;
        if (ES2.Exists("PlayersDefense.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=" + UserID))
        {
            tempPlayers = Newtonsoft.Json.JsonConvert.DeserializeObject<TeamManager_2m.PositionInfo[]>(ES2.Load<string>("PlayersDefense.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=" + UserID));
        }
        else if (ES2.Exists("PlayersDefense.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=Default"))
        {
            tempPlayers = Newtonsoft.Json.JsonConvert.DeserializeObject<TeamManager_2m.PositionInfo[]>(ES2.Load<string>("PlayersDefense.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=Default"));
        }
        else
        {
            foundSaved = false;
        }

        if (foundSaved && defensePlayers != tempPlayers)
        {
            for (int i = 0; i < 11; i++)
            {
                int sum1 = tempPlayers[i].Speed + tempPlayers[i].Acceleration + tempPlayers[i].Strength + tempPlayers[i].Catching + tempPlayers[i].ThrowPower;
                int sum2 = defensePlayers[i].Speed + defensePlayers[i].Acceleration + defensePlayers[i].Strength + defensePlayers[i].Catching + defensePlayers[i].ThrowPower;

                if (sum1 > sum2)
                {
                    Debug.Log(string.Format ("Index {0}: {1} is greater than {2}", i, tempPlayers[i].Name, defensePlayers[i].Name));
                    needsUpdate = true;
                    break;
                }
                else if (sum1 == sum2)
                {
                    if (tempPlayers[i].Name != defensePlayers[i].Name || tempPlayers[i].Number != defensePlayers[i].Number || tempPlayers[i].White != defensePlayers[i].White)
                    {
                        sameStats = true;
                    }
                }
            }
        }

        if (!needsUpdate && !sameStats)
        {
            TeamManager_2m.instance.SavePlayers(defensePlayers, false);
            TeamManager_2m.instance.LoadPlayers(defensePlayers, false);
        }
        else
        {
            Debug.Log("Needing to update defensive players.");
            // Only reached after offense was saved, so only the defensive side is handed over.
            UtilityManager_2m.instance.UpdatePlayers(true, true);
        }
    }

    /// <summary>
    /// Reconciles one difficulty's achievements with incoming JSON. The saved copy comes from
    /// UserID's record, or else the Default record. With neither, the incoming copy is stored
    /// directly. Otherwise the ten counters of each copy are summed. A strictly larger saved total
    /// keeps the saved copy, refreshes the UI and calls UtilityManager_2m.UpdateAchievements. A tie
    /// or a larger incoming total adopts the incoming copy and saves it. For example, saved 7
    /// against incoming 5 keeps saved, while 5 against 5 takes incoming.
    /// </summary>
    public void InitializeAchievements (string json, string difficulty)
    {
        Achievements tempAchievements = Newtonsoft.Json.JsonConvert.DeserializeObject<Achievements>(json);

        Achievements compareA;
        if (ES2.Exists ("Achievements" + UserID + ".es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=" + difficulty))
        {
            compareA = Newtonsoft.Json.JsonConvert.DeserializeObject<Achievements>(ES2.Load<string>("Achievements" + UserID + ".es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=" + difficulty));
        }
        else if (ES2.Exists("Achievements" + "Default" + ".es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=" + difficulty))
        {
            compareA = Newtonsoft.Json.JsonConvert.DeserializeObject<Achievements>(ES2.Load<string>("Achievements" + "Default" + ".es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=" + difficulty));
        }
        else
        {
            // An unrecognised difficulty matches no case, so no field changes and the save that
            // follows writes nothing.
            switch (difficulty)
            {
                case "easy":
                    easyA = tempAchievements;
                    break;
                case "medium":
                    mediumA = tempAchievements;
                    break;
                case "hard":
                    hardA = tempAchievements;
                    break;
                case "extreme":
                    extremeA = tempAchievements;
                    break;
                default:
                    break;
            }
            SaveAchievements(difficulty);
            return;
        }

        int sum1 = compareA.Balanced + compareA.BombsAway + compareA.ChokeArtist + compareA.Epic + compareA.Methodical + compareA.NailBiter + compareA.NoRoads + compareA.QuickStrike + compareA.StayOnTheField + compareA.ThrowOutThePlaybook;
        int sum2 = tempAchievements.Balanced + tempAchievements.BombsAway + tempAchievements.ChokeArtist + tempAchievements.Epic + tempAchievements.Methodical + tempAchievements.NailBiter + tempAchievements.NoRoads + tempAchievements.QuickStrike + tempAchievements.StayOnTheField + tempAchievements.ThrowOutThePlaybook;

        if (sum1 > sum2)
        {
            switch (difficulty)
            {
                case "easy":
                    easyA = compareA;
                    break;
                case "medium":
                    mediumA = compareA;
                    break;
                case "hard":
                    hardA = compareA;
                    break;
                case "extreme":
                    extremeA = compareA;
                    break;
                default:
                    break;
            }
            // A saved copy loaded from the Default record is not written under UserID on this
            // path.
            RefreshAchievementsUI(difficulty);
            UtilityManager_2m.instance.UpdateAchievements(difficulty);
        }
        else
        {
            switch (difficulty)
            {
                case "easy":
                    easyA = tempAchievements;
                    break;
                case "medium":
                    mediumA = tempAchievements;
                    break;
                case "hard":
                    hardA = tempAchievements;
                    break;
                case "extreme":
                    extremeA = tempAchievements;
                    break;
                default:
                    break;
            }
            SaveAchievements(difficulty);
        }
    }

    /// <summary>
    /// Writes all four difficulties. Each call also refreshes that difficulty's UI row, so mainMenu
    /// must already be assigned.
    /// </summary>
    public void SaveAchievements ()
    {
        SaveAchievements("easy");
        SaveAchievements("medium");
        SaveAchievements("hard");
        SaveAchievements("extreme");
    }

    /// <summary>
    /// Serialises the matching field to a key built from UserID and the difficulty tag, then
    /// refreshes the UI. An unknown difficulty saves nothing but still redraws the easy column
    /// through RefreshAchievementsUI's defaults.
    /// </summary>
    public void SaveAchievements (string difficulty)
    {
        switch (difficulty)
        {
            case "easy":
                ES2.Save(Newtonsoft.Json.JsonConvert.SerializeObject(easyA), "Achievements" + UserID + ".es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=" + difficulty);
                break;
            case "medium":
                ES2.Save(Newtonsoft.Json.JsonConvert.SerializeObject(mediumA), "Achievements" + UserID + ".es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=" + difficulty);
                break;
            case "hard":
                ES2.Save(Newtonsoft.Json.JsonConvert.SerializeObject(hardA), "Achievements" + UserID + ".es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=" + difficulty);
                break;
            case "extreme":
                ES2.Save(Newtonsoft.Json.JsonConvert.SerializeObject(extremeA), "Achievements" + UserID + ".es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=" + difficulty);
                break;
            default:
                break;
        }
        RefreshAchievementsUI (difficulty);
    }

    /// <summary>
    /// Loads all four difficulties in turn, so a stored record is needed under UserID for each of
    /// the four tags.
    /// </summary>
    public void LoadAchievements()
    {
        LoadAchievements("easy");
        LoadAchievements("medium");
        LoadAchievements("hard");
        LoadAchievements("extreme");
    }

    /// <summary>
    /// Replaces only the matching field with the stored JSON and refreshes its UI column; the other
    /// difficulties are left as they are.
    /// </summary>
    public void LoadAchievements (string _difficulty)
    {
        switch (_difficulty)
        {
            case "easy":
                easyA = Newtonsoft.Json.JsonConvert.DeserializeObject<Achievements>(ES2.Load<string>("Achievements" + UserID + ".es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=" + _difficulty));
                break;
            case "medium":
                mediumA = Newtonsoft.Json.JsonConvert.DeserializeObject<Achievements>(ES2.Load<string>("Achievements" + UserID + ".es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=" + _difficulty));
                break;
            case "hard":
                hardA = Newtonsoft.Json.JsonConvert.DeserializeObject<Achievements>(ES2.Load<string>("Achievements" + UserID + ".es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=" + _difficulty));
                break;
            case "extreme":
                extremeA = Newtonsoft.Json.JsonConvert.DeserializeObject<Achievements>(ES2.Load<string>("Achievements" + UserID + ".es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=" + _difficulty));
                break;
            default:
                break;
        }
        RefreshAchievementsUI(_difficulty);
    }

    /// <summary>
    /// Colours one column of every achievement's image array, with index 0 to 3 following easy,
    /// medium, hard and extreme. Each image takes one hex colour when its count is above zero and
    /// the other when it is zero or negative. An unknown difficulty keeps the initial values, so it
    /// redraws the easy column from easyA.
    /// </summary>
    public void RefreshAchievementsUI (string _difficulty)
    {
        int index = 0;
        Achievements a = easyA;
        switch (_difficulty)
        {
            case "easy":
                index = 0;
                a = easyA;
                break;
            case "medium":
                index = 1;
                a = mediumA;
                break;
            case "hard":
                index = 2;
                a = hardA;
                break;
            case "extreme":
                index = 3;
                a = extremeA;
                break;
        }

        mainMenu.achievements.Balanced[index].color = a.Balanced > 0 ? UtilityManager_2m.instance.HexToColor("32CD32FF") : UtilityManager_2m.instance.HexToColor("CD3232FF");
        mainMenu.achievements.BombsAway[index].color = a.BombsAway > 0 ? UtilityManager_2m.instance.HexToColor("32CD32FF") : UtilityManager_2m.instance.HexToColor("CD3232FF");
        mainMenu.achievements.ChokeArtist[index].color = a.ChokeArtist > 0 ? UtilityManager_2m.instance.HexToColor("32CD32FF") : UtilityManager_2m.instance.HexToColor("CD3232FF");
        mainMenu.achievements.Epic[index].color = a.Epic > 0 ? UtilityManager_2m.instance.HexToColor("32CD32FF") : UtilityManager_2m.instance.HexToColor("CD3232FF");
        mainMenu.achievements.Methodical[index].color = a.Methodical > 0 ? UtilityManager_2m.instance.HexToColor("32CD32FF") : UtilityManager_2m.instance.HexToColor("CD3232FF");
        mainMenu.achievements.NailBiter[index].color = a.NailBiter > 0 ? UtilityManager_2m.instance.HexToColor("32CD32FF") : UtilityManager_2m.instance.HexToColor("CD3232FF");
        mainMenu.achievements.NoRoads[index].color = a.NoRoads > 0 ? UtilityManager_2m.instance.HexToColor("32CD32FF") : UtilityManager_2m.instance.HexToColor("CD3232FF");
        mainMenu.achievements.QuickStrike[index].color = a.QuickStrike > 0 ? UtilityManager_2m.instance.HexToColor("32CD32FF") : UtilityManager_2m.instance.HexToColor("CD3232FF");
        mainMenu.achievements.StayOnTheField[index].color = a.StayOnTheField > 0 ? UtilityManager_2m.instance.HexToColor("32CD32FF") : UtilityManager_2m.instance.HexToColor("CD3232FF");
        mainMenu.achievements.ThrowOutThePlaybook[index].color = a.ThrowOutThePlaybook > 0 ? UtilityManager_2m.instance.HexToColor("32CD32FF") : UtilityManager_2m.instance.HexToColor("CD3232FF");
    }

    /// <summary>
    /// Returns the raw stored JSON for one difficulty without touching the in-memory fields.
    /// </summary>
    public string GetAchievementsJSON (string difficulty)
    {
        return ES2.Load<string>("Achievements" + UserID + ".es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=" + difficulty);
    }
}
