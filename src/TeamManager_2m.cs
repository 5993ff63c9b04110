/*
 * Keeps the player's offensive and defensive rosters of 11 slots each, plus a computer-controlled
 * defence, and moves their values between saved storage and the game's on-field players. On Start
 * the offence and defence arrays are loaded from ES2 as JSON, or else seeded from the
 * GameManager_2m players and saved at once. The Change* methods validate and edit single slots in
 * memory only, and the Save* methods write a whole side's array back to storage. PrepareOffense
 * and PrepareCpuDefense push roster values onto the field players, turning 0–100 integer stats
 * into 0–1 floats.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Newtonsoft.Json;

public class TeamManager_2m : MonoBehaviour
{
	/// <summary>
	/// Set in Start rather than Awake, so it stays null for any script that reads it before this
	/// component's Start has run.
	/// </summary>
	public static TeamManager_2m instance = null;

	/// <summary>
	/// Read when a side has no save, to seed the defaults, and written by PrepareOffense and
	/// PrepareCpuDefense. It must be assigned before Start runs.
	/// </summary>
	public GameManager_2m gameManager;

	/// <summary>
	/// Each side holds 11 slots, indexed by PosID. LoadPlayer, SavePlayer and SavePlayerUpdate use
	/// a player's PosID directly as the array index.
	/// </summary>
	public PositionInfo[] oPlayer = new PositionInfo[11];
	public PositionInfo[] dPlayer = new PositionInfo[11];

	/// <summary>
	/// The computer side is never saved or loaded. One of the Setup*D methods rebuilds it whenever
	/// PrepareCpuDefense runs.
	/// </summary>
	public PositionInfo[] cpuPlayer = new PositionInfo[11];

	//Monobehaviour

	void Start()
	{
		// The static reference is published before any storage access, so it is already set if a
		// later step in this method fails.
		instance = this;

		// Initialize stamps Offense and PosID first. A loaded save then replaces the whole array,
		// but the default path keeps these stamps and writes them into the new save.
		Initialize();

		// The same ES2 path, with the encryption flag, the password and a tag equal to the current
		// UserID, is rebuilt in Start, SavePlayer, SavePlayers and SavePlayerUpdate. Each account
		// therefore reads and writes its own entry, and all of these strings must stay identical
		// or saves and loads will stop matching.
		if (ES2.Exists(string.Format("PlayersOffense.es?encrypt=true&password=YOUR_SAVE_PASSWORD&tag={0}", AccountManager_2m.instance.UserID)))
		{
			// The deserialized array replaces the field outright. It keeps whatever length and
			// PosID values were saved, so it is only safe to index 0–10 if the save held 11 slots.
			this.oPlayer = JsonConvert.DeserializeObject<PositionInfo[]>(ES2.Load<string>(string.Format("PlayersOffense.es?encrypt=true&password=YOUR_SAVE_PASSWORD&tag={0}", AccountManager_2m.instance.UserID)));
		}
		else
		{
			// Without a save, the current field players' values become the roster and are written
			// out immediately. The next launch then takes the load branch.
			SetupDefaultOffense();
			SavePlayers(oPlayer, true);
		}

		if (ES2.Exists(string.Format("PlayersDefense.es?encrypt=true&password=YOUR_SAVE_PASSWORD&tag={0}", AccountManager_2m.instance.UserID)))
		{
			this.dPlayer = JsonConvert.DeserializeObject<PositionInfo[]>(ES2.Load<string>(string.Format("PlayersDefense.es?encrypt=true&password=YOUR_SAVE_PASSWORD&tag={0}", AccountManager_2m.instance.UserID)));
		}
		else
		{
			SetupDefaultDefense();
			SavePlayers(dPlayer, false);
		}
	}

	/// <summary>
	/// Marks every slot with its side and its index, so a PositionInfo later passed to LoadPlayer
	/// or SavePlayer can find its own place again.
	/// </summary>
	private void Initialize()
	{
		for (int i = 0; i < 11; ++i)
		{
			this.oPlayer[i].Offense = true;
			this.oPlayer[i].PosID = i;

			this.dPlayer[i].Offense = false;
			this.dPlayer[i].PosID = i;

			this.cpuPlayer[i].Offense = false;
			this.cpuPlayer[i].PosID = i;
		}
	}

	/// <summary>
	/// Places the player in the slot named by its own Offense and PosID, in memory only. Nothing is
	/// written to storage.
	/// </summary>
	public void LoadPlayer(PositionInfo _player)
	{
		if (_player.Offense == true)
		{
			this.oPlayer[_player.PosID] = _player;
		}
		else
		{
			this.dPlayer[_player.PosID] = _player;
		}
	}

	/// <summary>
	/// Works like LoadPlayer, but then serializes the whole side's array, not just this one player.
	/// </summary>
	public void SavePlayer(PositionInfo _player)
	{
		if (_player.Offense == true)
		{
			this.oPlayer[_player.PosID] = _player;

			// Because the entire array is saved, any unsaved Change* edits to other offensive
			// slots are written out at the same time.
			ES2.Save(JsonConvert.SerializeObject(oPlayer), string.Format("PlayersOffense.es?encrypt=true&password=YOUR_SAVE_PASSWORD&tag={0}", AccountManager_2m.instance.UserID));
		}
		else
		{
			this.dPlayer[_player.PosID] = _player;

			ES2.Save(JsonConvert.SerializeObject(dPlayer), string.Format("PlayersDefense.es?encrypt=true&password=YOUR_SAVE_PASSWORD&tag={0}", AccountManager_2m.instance.UserID));
		}
	}

	/// <summary>
	/// Swaps in the caller's array itself, not a copy of it. Later edits made through either
	/// reference are seen by both.
	/// </summary>
	public void LoadPlayers(PositionInfo[] _players, bool offense)
	{
		if (offense == true)
		{
			this.oPlayer = _players;
		}
		else
		{
			this.dPlayer = _players;
		}
	}

	/// <summary>
	/// Serializes the array that is passed in, not the field, so the stored data can differ from
	/// oPlayer or dPlayer if a different array is given. Start passes the field, so the two match
	/// there.
	/// </summary>
	public void SavePlayers(PositionInfo[] _players, bool offense)
	{
		if (offense == true)
		{
			ES2.Save(JsonConvert.SerializeObject(_players), string.Format("PlayersOffense.es?encrypt=true&password=YOUR_SAVE_PASSWORD&tag={0}", AccountManager_2m.instance.UserID));
		}
		else
		{
			ES2.Save(JsonConvert.SerializeObject(_players), string.Format("PlayersDefense.es?encrypt=true&password=YOUR_SAVE_PASSWORD&tag={0}", AccountManager_2m.instance.UserID));
		}
	}

	/// <summary>
	/// Copies only Name, Number and White into the existing slot, so the stored stats stay as they
	/// were. The slot and the file are chosen by the incoming Offense flag and PosID.
	/// </summary>
	public void SavePlayerUpdate(PositionInfo _player)
	{
		// PositionInfo is a class, so update refers to the array element itself. Assigning to its
		// fields changes the roster directly, with no write-back step.
		PositionInfo update = (_player.Offense == true) ? this.oPlayer[_player.PosID] : this.dPlayer[_player.PosID];

		update.Name = _player.Name;
		update.Number = _player.Number;
		update.White = _player.White;

		if (update.Offense == true)
		{
			ES2.Save(JsonConvert.SerializeObject(oPlayer), string.Format("PlayersOffense.es?encrypt=true&password=YOUR_SAVE_PASSWORD&tag={0}", AccountManager_2m.instance.UserID));
		}
		else
		{
			ES2.Save(JsonConvert.SerializeObject(dPlayer), string.Format("PlayersDefense.es?encrypt=true&password=YOUR_SAVE_PASSWORD&tag={0}", AccountManager_2m.instance.UserID));
		}
	}

	/// <summary>
	/// Accepts a name only when it is non-empty after trimming, at most 16 characters long, and
	/// made of ASCII letters alone. The edit stays in memory until a Save* call. The name must not
	/// be null, because Trim is called on it before any other check.
	/// </summary>
	public bool ChangeName(bool offense, int index, string name)
	{
		if (index < 0 || index > 10)
		{
			return false;
		}

		// A name made only of whitespace trims to empty and is rejected here.
		if (string.IsNullOrEmpty(name.Trim()) == true)
		{
			return false;
		}

		// The length is measured before trimming, so surrounding spaces count toward the limit.
		// The untrimmed value is what gets stored.
		if (name.Length > 16)
		{
			return false;
		}

		// The regex runs on the trimmed name and allows neither spaces nor digits. For example, "
		// Jo " passes and is stored with its spaces, while "Jo 2" fails.
		if (Regex.IsMatch(name.Trim(), "^[a-zA-Z]+$") == true)
		{
			if (offense == true)
			{
				this.oPlayer[index].Name = name;
			}
			else
			{
				this.dPlayer[index].Name = name;
			}

			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Jersey numbers must be 1–99, so 0 is rejected, unlike the stat setters that allow 0.
	/// </summary>
	public bool ChangeNumber(bool offense, int index, int number)
	{
		if (index < 0 || index > 10)
		{
			return false;
		}

		if (number < 1 || number > 99)
		{
			return false;
		}

		if (offense == true)
		{
			this.oPlayer[index].Number = number;
		}
		else
		{
			this.dPlayer[index].Number = number;
		}

		return true;
	}

	/// <summary>
	/// Only the index is checked, because every bool value is valid.
	/// </summary>
	public bool ChangeIsWhite(bool offense, int index, bool isWhite)
	{
		if (index < 0 || index > 10)
		{
			return false;
		}

		if (offense == true)
		{
			this.oPlayer[index].White = isWhite;
		}
		else
		{
			this.dPlayer[index].White = isWhite;
		}

		return true;
	}

	/// <summary>
	/// This setter and the four that follow check the index first, then require a value of 0–100.
	/// Both limits are inclusive, and they match the scale that PrepareOffense divides by 100.
	/// Every edit is made in memory only.
	/// </summary>
	public bool ChangeSpeed(bool offense, int index, int speed)
	{
		if (index < 0 || index > 10)
		{
			return false;
		}

		if (speed < 0 || speed > 100)
		{
			return false;
		}

		if (offense == true)
		{
			this.oPlayer[index].Speed = speed;
		}
		else
		{
			this.dPlayer[index].Speed = speed;
		}

		return true;
	}

	/// <summary>
	/// Same 0–100 rule as ChangeSpeed, applied to Acceleration.
	/// </summary>
	public bool ChangeAcceleration(bool offense, int index, int acceleration)
	{
		if (index < 0 || index > 10)
		{
			return false;
		}

		if (acceleration < 0 || acceleration > 100)
		{
			return false;
		}

		if (offense == true)
		{
			this.oPlayer[index].Acceleration = acceleration;
		}
		else
		{
			this.dPlayer[index].Acceleration = acceleration;
		}

		return true;
	}

	/// <summary>
	/// Same 0–100 rule, applied to Strength.
	/// </summary>
	public bool ChangeStrength(bool offense, int index, int strength)
	{
		if (index < 0 || index > 10)
		{
			return false;
		}

		if (strength < 0 || strength > 100)
		{
			return false;
		}

		if (offense == true)
		{
			this.oPlayer[index].Strength = strength;
		}
		else
		{
			this.dPlayer[index].Strength = strength;
		}

		return true;
	}

	/// <summary>
	/// Same 0–100 rule, applied to Catching.
	/// </summary>
	public bool ChangeCatching(bool offense, int index, int catching)
	{
		if (index < 0 || index > 10)
		{
			return false;
		}

		if (catching < 0 || catching > 100)
		{
			return false;
		}

		if (offense == true)
		{
			this.oPlayer[index].Catching = catching;
		}
		else
		{
			this.dPlayer[index].Catching = catching;
		}

		return true;
	}

	/// <summary>
	/// Same 0–100 rule, applied to ThrowPower.
	/// </summary>
	public bool ChangeThrowPower(bool offense, int index, int throwPower)
	{
		if (index < 0 || index > 10)
		{
			return false;
		}

		if (throwPower < 0 || throwPower > 100)
		{
			return false;
		}

		if (offense == true)
		{
			this.oPlayer[index].ThrowPower = throwPower;
		}
		else
		{
			this.dPlayer[index].ThrowPower = throwPower;
		}

		return true;
	}

	/// <summary>
	/// Copies every offensive slot onto the matching field player by index. No validation is done
	/// here, so out-of-range stats pass straight through.
	/// </summary>
	public void PrepareOffense()
	{
		for (int i = 0; i < 11; ++i)
		{
			this.gameManager.Offensive_Player[i].info.name = this.oPlayer[i].Name;
			this.gameManager.Offensive_Player[i].info.jerseyNumber = this.oPlayer[i].Number;
			this.gameManager.Offensive_Player[i].info.isWhite = this.oPlayer[i].White;

			// Integer stats become fractions of 1. For example, Speed 75 becomes 0.75 and Speed
			// 100 becomes 1.0.
			this.gameManager.Offensive_Player[i].info.speed = this.oPlayer[i].Speed / 100.0f;
			this.gameManager.Offensive_Player[i].info.acceleration = this.oPlayer[i].Acceleration / 100.0f;
			this.gameManager.Offensive_Player[i].info.strength = this.oPlayer[i].Strength / 100.0f;
			this.gameManager.Offensive_Player[i].info.catching = this.oPlayer[i].Catching / 100.0f;
			this.gameManager.Offensive_Player[i].info.throwPower = this.oPlayer[i].ThrowPower / 100.0f;
		}
	}

	/// <summary>
	/// The reverse of PrepareOffense. It reads the field players' current info into oPlayer, so the
	/// defaults are whatever those players hold when Start runs.
	/// </summary>
	void SetupDefaultOffense()
	{
		for (int i = 0; i < 11; i++)
		{
			this.oPlayer[i].Name = this.gameManager.Offensive_Player[i].info.name;
			this.oPlayer[i].Number = this.gameManager.Offensive_Player[i].info.jerseyNumber;
			this.oPlayer[i].White = this.gameManager.Offensive_Player[i].info.isWhite;

			// The float is scaled and rounded to the nearest integer. For example, 0.8 becomes 80,
			// and 80 / 100.0f gives 0.8 back again.
			this.oPlayer[i].Speed = Mathf.RoundToInt(this.gameManager.Offensive_Player[i].info.speed * 100.0f);
			this.oPlayer[i].Acceleration = Mathf.RoundToInt(this.gameManager.Offensive_Player[i].info.acceleration * 100.0f);
			this.oPlayer[i].Strength = Mathf.RoundToInt(this.gameManager.Offensive_Player[i].info.strength * 100.0f);
			this.oPlayer[i].Catching = Mathf.RoundToInt(this.gameManager.Offensive_Player[i].info.catching * 100.0f);
			this.oPlayer[i].ThrowPower = Mathf.RoundToInt(this.gameManager.Offensive_Player[i].info.throwPower * 100.0f);
		}
	}

	/// <summary>
	/// Reads Defensive_Player, which PrepareCpuDefense also overwrites with the CPU team. The
	/// defaults therefore depend on whether that method has already run.
	/// </summary>
	void SetupDefaultDefense()
	{
		for (int i = 0; i < 11; i++)
		{
			this.dPlayer[i].Name = this.gameManager.Defensive_Player[i].info.name;
			this.dPlayer[i].Number = this.gameManager.Defensive_Player[i].info.jerseyNumber;
			this.dPlayer[i].White = this.gameManager.Defensive_Player[i].info.isWhite;

			this.dPlayer[i].Speed = Mathf.RoundToInt(this.gameManager.Defensive_Player[i].info.speed * 100.0f);
			this.dPlayer[i].Acceleration = Mathf.RoundToInt(this.gameManager.Defensive_Player[i].info.acceleration * 100.0f);
			this.dPlayer[i].Strength = Mathf.RoundToInt(this.gameManager.Defensive_Player[i].info.strength * 100.0f);
			this.dPlayer[i].Catching = Mathf.RoundToInt(this.gameManager.Defensive_Player[i].info.catching * 100.0f);
			this.dPlayer[i].ThrowPower = Mathf.RoundToInt(this.gameManager.Defensive_Player[i].info.throwPower * 100.0f);
		}
	}

	/// <summary>
	/// Fills cpuPlayer and the opponent's TeamConfig_2m look for the chosen difficulty, then pushes
	/// cpuPlayer onto the defensive field players.
	/// </summary>
	public void PrepareCpuDefense()
	{
		// GetDifficulty returns an int compared with the enum casts. If the value matches no case,
		// cpuPlayer keeps its previous contents and those are pushed instead.
		switch (GameSettings_2m.GetDifficulty())
		{
			case (int)GameSettings_2m.Difficulty.EASY: SetupEasyD(); break;
			case (int)GameSettings_2m.Difficulty.NORMAL: SetupMediumD(); break;
			case (int)GameSettings_2m.Difficulty.HARD: SetupHardD(); break;
			case (int)GameSettings_2m.Difficulty.LEGACY: SetupExtremeD(); break;
		}

		// Uses the same divide-by-100 conversion as PrepareOffense. For example, a hard-level
		// Strength of 90 becomes 0.9.
		for (int i = 0; i < 11; ++i)
		{
			this.gameManager.Defensive_Player[i].info.name = this.cpuPlayer[i].Name;
			this.gameManager.Defensive_Player[i].info.jerseyNumber = this.cpuPlayer[i].Number;
			this.gameManager.Defensive_Player[i].info.isWhite = this.cpuPlayer[i].White;

			this.gameManager.Defensive_Player[i].info.speed = this.cpuPlayer[i].Speed / 100.0f;
			this.gameManager.Defensive_Player[i].info.acceleration = this.cpuPlayer[i].Acceleration / 100.0f;
			this.gameManager.Defensive_Player[i].info.strength = this.cpuPlayer[i].Strength / 100.0f;
			this.gameManager.Defensive_Player[i].info.catching = this.cpuPlayer[i].Catching / 100.0f;
			this.gameManager.Defensive_Player[i].info.throwPower = this.cpuPlayer[i].ThrowPower / 100.0f;
		}
	}

	/// <summary>
	/// Every difficulty method writes all 11 slots' name, number, White flag and five stats, so
	/// nothing carries over from an earlier difficulty. Offense and PosID are left untouched.
	/// </summary>
	void SetupEasyD()
	{
		// The opponent's name, visibility, text colours as six-digit hex strings, and kit parts as
		// integer colour indices are all set on the shared TeamConfig_2m.instance.
		TeamConfig_2m.instance.OppTeam.Name = "Easy";
		TeamConfig_2m.instance.OppTeam.ShowName = false;

		TeamConfig_2m.instance.OppTeam.ColorName = "FFFFFF";
		TeamConfig_2m.instance.OppTeam.ColorNumber = "FFFFFF";

		TeamConfig_2m.instance.OppTeam.ColorJersey = 12;
		TeamConfig_2m.instance.OppTeam.ColorJerseyStripe1 = 0;
		TeamConfig_2m.instance.OppTeam.ColorJerseyStripe2 = 2;

		TeamConfig_2m.instance.OppTeam.ColorGloves = 12;

		TeamConfig_2m.instance.OppTeam.ColorHelmet = 12;
		TeamConfig_2m.instance.OppTeam.ColorHelmetStripe1 = 0;

		TeamConfig_2m.instance.OppTeam.ColorPants = 0;
		TeamConfig_2m.instance.OppTeam.ColorPantsStripe1 = 12;
		TeamConfig_2m.instance.OppTeam.ColorPantsStripe2 = 2;

		// These names, like those at every level, are assigned directly and do not go through
		// ChangeName's checks.
		this.cpuPlayer[0].Name = "Alder";
		this.cpuPlayer[1].Name = "Brookes";
		this.cpuPlayer[2].Name = "Corwin";
		this.cpuPlayer[3].Name = "Dunmore";
		this.cpuPlayer[4].Name = "Ellery";
		this.cpuPlayer[5].Name = "Fenwick";
		this.cpuPlayer[6].Name = "Garrow";
		this.cpuPlayer[7].Name = "Hollis";
		this.cpuPlayer[8].Name = "Ivers";
		this.cpuPlayer[9].Name = "Jessop";
		this.cpuPlayer[10].Name = "Kendrick";

		this.cpuPlayer[0].Number = 90;
		this.cpuPlayer[1].Number = 98;
		this.cpuPlayer[2].Number = 97;
		this.cpuPlayer[3].Number = 93;
		this.cpuPlayer[4].Number = 52;
		this.cpuPlayer[5].Number = 55;
		this.cpuPlayer[6].Number = 24;
		this.cpuPlayer[7].Number = 32;
		this.cpuPlayer[8].Number = 29;
		this.cpuPlayer[9].Number = 30;
		this.cpuPlayer[10].Number = 28;

		this.cpuPlayer[0].White = false;
		this.cpuPlayer[1].White = true;
		this.cpuPlayer[2].White = true;
		this.cpuPlayer[3].White = false;
		this.cpuPlayer[4].White = true;
		this.cpuPlayer[5].White = false;
		this.cpuPlayer[6].White = false;
		this.cpuPlayer[7].White = false;
		this.cpuPlayer[8].White = false;
		this.cpuPlayer[9].White = true;
		this.cpuPlayer[10].White = false;

		// Stats come in tiers by slot: 0–1, 2–3, 4, 5, 6–8, 9 and 10. The same slot grouping is
		// used at the easy, medium and hard levels.
		for (int i = 0; i < 2; ++i)
		{
			this.cpuPlayer[i].Speed = 45;
			this.cpuPlayer[i].Acceleration = 50;
			this.cpuPlayer[i].Strength = 70;
			this.cpuPlayer[i].Catching = 30;
			this.cpuPlayer[i].ThrowPower = 40;
		}
		for (int i = 2; i < 4; ++i)
		{
			this.cpuPlayer[i].Speed = 45;
			this.cpuPlayer[i].Acceleration = 50;
			this.cpuPlayer[i].Strength = 65;
			this.cpuPlayer[i].Catching = 30;
			this.cpuPlayer[i].ThrowPower = 40;
		}

		this.cpuPlayer[4].Speed = 60;
		this.cpuPlayer[4].Acceleration = 60;
		this.cpuPlayer[4].Strength = 60;
		this.cpuPlayer[4].Catching = 30;
		this.cpuPlayer[4].ThrowPower = 40;

		this.cpuPlayer[5].Speed = 65;
		this.cpuPlayer[5].Acceleration = 60;
		this.cpuPlayer[5].Strength = 60;
		this.cpuPlayer[5].Catching = 30;
		this.cpuPlayer[5].ThrowPower = 40;

		for (int i = 6; i < 9; ++i)
		{
			this.cpuPlayer[i].Speed = 70;
			this.cpuPlayer[i].Acceleration = 60;
			this.cpuPlayer[i].Strength = 55;
			this.cpuPlayer[i].Catching = 30;
			this.cpuPlayer[i].ThrowPower = 40;
		}

		this.cpuPlayer[9].Speed = 70;
		this.cpuPlayer[9].Acceleration = 60;
		this.cpuPlayer[9].Strength = 60;
		this.cpuPlayer[9].Catching = 30;
		this.cpuPlayer[9].ThrowPower = 40;

		this.cpuPlayer[10].Speed = 70;
		this.cpuPlayer[10].Acceleration = 60;
		this.cpuPlayer[10].Strength = 55;
		this.cpuPlayer[10].Catching = 30;
		this.cpuPlayer[10].ThrowPower = 40;
	}

	/// <summary>
	/// Uses the same layout as SetupEasyD with higher stats. For example, slot 0's Strength rises
	/// from 70 to 80 and its Catching from 30 to 40.
	/// </summary>
	void SetupMediumD()
	{
		TeamConfig_2m.instance.OppTeam.Name = "Medium";
		TeamConfig_2m.instance.OppTeam.ShowName = false;

		TeamConfig_2m.instance.OppTeam.ColorName = "FFFFFF";
		TeamConfig_2m.instance.OppTeam.ColorNumber = "FFFFFF";

		TeamConfig_2m.instance.OppTeam.ColorJersey = 9;
		TeamConfig_2m.instance.OppTeam.ColorJerseyStripe1 = 9;
		TeamConfig_2m.instance.OppTeam.ColorJerseyStripe2 = 1;

		TeamConfig_2m.instance.OppTeam.ColorGloves = 1;

		TeamConfig_2m.instance.OppTeam.ColorHelmet = 1;
		TeamConfig_2m.instance.OppTeam.ColorHelmetStripe1 = 9;

		TeamConfig_2m.instance.OppTeam.ColorPants = 0;
		TeamConfig_2m.instance.OppTeam.ColorPantsStripe1 = 1;
		TeamConfig_2m.instance.OppTeam.ColorPantsStripe2 = 9;

		this.cpuPlayer[0].Name = "Larkin";
		this.cpuPlayer[1].Name = "Merrow";
		this.cpuPlayer[2].Name = "Norcott";
		this.cpuPlayer[3].Name = "Oakley";
		this.cpuPlayer[4].Name = "Pellham";
		this.cpuPlayer[5].Name = "Quarles";
		this.cpuPlayer[6].Name = "Ridley";
		this.cpuPlayer[7].Name = "Stanwick";
		this.cpuPlayer[8].Name = "Thorne";
		this.cpuPlayer[9].Name = "Upton";
		this.cpuPlayer[10].Name = "Vance";

		this.cpuPlayer[0].Number = 92;
		this.cpuPlayer[1].Number = 91;
		this.cpuPlayer[2].Number = 99;
		this.cpuPlayer[3].Number = 95;
		this.cpuPlayer[4].Number = 44;
		this.cpuPlayer[5].Number = 59;
		this.cpuPlayer[6].Number = 20;
		this.cpuPlayer[7].Number = 22;
		this.cpuPlayer[8].Number = 27;
		this.cpuPlayer[9].Number = 31;
		this.cpuPlayer[10].Number = 36;

		this.cpuPlayer[0].White = true;
		this.cpuPlayer[1].White = false;
		this.cpuPlayer[2].White = false;
		this.cpuPlayer[3].White = false;
		this.cpuPlayer[4].White = false;
		this.cpuPlayer[5].White = true;
		this.cpuPlayer[6].White = false;
		this.cpuPlayer[7].White = false;
		this.cpuPlayer[8].White = true;
		this.cpuPlayer[9].White = false;
		this.cpuPlayer[10].White = false;

		// Slots 0–1 get 55 speed and 80 strength, against 45 and 70 at the easy level.
		for (int i = 0; i < 2; ++i)
		{
			this.cpuPlayer[i].Speed = 55;
			this.cpuPlayer[i].Acceleration = 60;
			this.cpuPlayer[i].Strength = 80;
			this.cpuPlayer[i].Catching = 40;
			this.cpuPlayer[i].ThrowPower = 40;
		}
		for (int i = 2; i < 4; ++i)
		{
			this.cpuPlayer[i].Speed = 55;
			this.cpuPlayer[i].Acceleration = 60;
			this.cpuPlayer[i].Strength = 75;
			this.cpuPlayer[i].Catching = 40;
			this.cpuPlayer[i].ThrowPower = 40;
		}

		this.cpuPlayer[4].Speed = 70;
		this.cpuPlayer[4].Acceleration = 70;
		this.cpuPlayer[4].Strength = 70;
		this.cpuPlayer[4].Catching = 50;
		this.cpuPlayer[4].ThrowPower = 40;

		this.cpuPlayer[5].Speed = 75;
		this.cpuPlayer[5].Acceleration = 70;
		this.cpuPlayer[5].Strength = 70;
		this.cpuPlayer[5].Catching = 50;
		this.cpuPlayer[5].ThrowPower = 40;

		for (int i = 6; i < 9; ++i)
		{
			this.cpuPlayer[i].Speed = 80;
			this.cpuPlayer[i].Acceleration = 70;
			this.cpuPlayer[i].Strength = 65;
			this.cpuPlayer[i].Catching = 50;
			this.cpuPlayer[i].ThrowPower = 40;
		}

		this.cpuPlayer[9].Speed = 80;
		this.cpuPlayer[9].Acceleration = 70;
		this.cpuPlayer[9].Strength = 70;
		this.cpuPlayer[9].Catching = 50;
		this.cpuPlayer[9].ThrowPower = 40;

		this.cpuPlayer[10].Speed = 80;
		this.cpuPlayer[10].Acceleration = 70;
		this.cpuPlayer[10].Strength = 65;
		this.cpuPlayer[10].Catching = 50;
		this.cpuPlayer[10].ThrowPower = 40;
	}

	/// <summary>
	/// Another step up. Slots 6–8 reach 90 speed, compared with 70 at easy and 80 at medium.
	/// </summary>
	void SetupHardD()
	{
		TeamConfig_2m.instance.OppTeam.Name = "Hard";
		TeamConfig_2m.instance.OppTeam.ShowName = false;

		// Here the name and number text colours are set to "000000", while the other three levels
		// use "FFFFFF".
		TeamConfig_2m.instance.OppTeam.ColorName = "000000";
		TeamConfig_2m.instance.OppTeam.ColorNumber = "000000";

		TeamConfig_2m.instance.OppTeam.ColorJersey = 2;
		TeamConfig_2m.instance.OppTeam.ColorJerseyStripe1 = 7;
		TeamConfig_2m.instance.OppTeam.ColorJerseyStripe2 = 1;

		TeamConfig_2m.instance.OppTeam.ColorGloves = 1;

		TeamConfig_2m.instance.OppTeam.ColorHelmet = 2;
		TeamConfig_2m.instance.OppTeam.ColorHelmetStripe1 = 1;

		TeamConfig_2m.instance.OppTeam.ColorPants = 2;
		TeamConfig_2m.instance.OppTeam.ColorPantsStripe1 = 1;
		TeamConfig_2m.instance.OppTeam.ColorPantsStripe2 = 7;

		this.cpuPlayer[0].Name = "Halen";
		this.cpuPlayer[1].Name = "Young";
		this.cpuPlayer[2].Name = "Hammett";
		this.cpuPlayer[3].Name = "Santana";
		this.cpuPlayer[4].Name = "Hendrix";
		this.cpuPlayer[5].Name = "Hetfield";
		this.cpuPlayer[6].Name = "Clapton";
		this.cpuPlayer[7].Name = "Roth";
		this.cpuPlayer[8].Name = "Osbourne";
		this.cpuPlayer[9].Name = "Plant";
		this.cpuPlayer[10].Name = "Van Zant";

		this.cpuPlayer[0].Number = 70;
		this.cpuPlayer[1].Number = 90;
		this.cpuPlayer[2].Number = 96;
		this.cpuPlayer[3].Number = 92;
		this.cpuPlayer[4].Number = 50;
		this.cpuPlayer[5].Number = 57;
		this.cpuPlayer[6].Number = 31;
		this.cpuPlayer[7].Number = 22;
		this.cpuPlayer[8].Number = 25;
		this.cpuPlayer[9].Number = 33;
		this.cpuPlayer[10].Number = 27;

		this.cpuPlayer[0].White = true;
		this.cpuPlayer[1].White = false;
		this.cpuPlayer[2].White = false;
		this.cpuPlayer[3].White = false;
		this.cpuPlayer[4].White = false;
		this.cpuPlayer[5].White = true;
		this.cpuPlayer[6].White = true;
		this.cpuPlayer[7].White = false;
		this.cpuPlayer[8].White = true;
		this.cpuPlayer[9].White = false;
		this.cpuPlayer[10].White = false;

		// Catching is 70 across all slots at this level. ThrowPower stays at 40 at every
		// difficulty.
		for (int i = 0; i < 2; ++i)
		{
			this.cpuPlayer[i].Speed = 70;
			this.cpuPlayer[i].Acceleration = 70;
			this.cpuPlayer[i].Strength = 90;
			this.cpuPlayer[i].Catching = 70;
			this.cpuPlayer[i].ThrowPower = 40;
		}
		for (int i = 2; i < 4; ++i)
		{
			this.cpuPlayer[i].Speed = 75;
			this.cpuPlayer[i].Acceleration = 70;
			this.cpuPlayer[i].Strength = 85;
			this.cpuPlayer[i].Catching = 70;
			this.cpuPlayer[i].ThrowPower = 40;
		}

		this.cpuPlayer[4].Speed = 80;
		this.cpuPlayer[4].Acceleration = 80;
		this.cpuPlayer[4].Strength = 80;
		this.cpuPlayer[4].Catching = 70;
		this.cpuPlayer[4].ThrowPower = 40;

		this.cpuPlayer[5].Speed = 85;
		this.cpuPlayer[5].Acceleration = 80;
		this.cpuPlayer[5].Strength = 80;
		this.cpuPlayer[5].Catching = 70;
		this.cpuPlayer[5].ThrowPower = 40;

		for (int i = 6; i < 9; ++i)
		{
			this.cpuPlayer[i].Speed = 90;
			this.cpuPlayer[i].Acceleration = 80;
			this.cpuPlayer[i].Strength = 75;
			this.cpuPlayer[i].Catching = 70;
			this.cpuPlayer[i].ThrowPower = 40;
		}

		this.cpuPlayer[9].Speed = 90;
		this.cpuPlayer[9].Acceleration = 80;
		this.cpuPlayer[9].Strength = 80;
		this.cpuPlayer[9].Catching = 70;
		this.cpuPlayer[9].ThrowPower = 40;

		this.cpuPlayer[10].Speed = 90;
		this.cpuPlayer[10].Acceleration = 80;
		this.cpuPlayer[10].Strength = 75;
		this.cpuPlayer[10].Catching = 70;
		this.cpuPlayer[10].ThrowPower = 40;
	}

	/// <summary>
	/// At the top level every slot gets the same stats: 100 for everything except ThrowPower, which
	/// stays at 40.
	/// </summary>
	void SetupExtremeD()
	{
		TeamConfig_2m.instance.OppTeam.Name = "+++";
		// This is the only difficulty that sets ShowName to true. It also sets every kit colour
		// index to the same value.
		TeamConfig_2m.instance.OppTeam.ShowName = true;

		TeamConfig_2m.instance.OppTeam.ColorName = "FFFFFF";
		TeamConfig_2m.instance.OppTeam.ColorNumber = "FFFFFF";

		TeamConfig_2m.instance.OppTeam.ColorJersey = 1;
		TeamConfig_2m.instance.OppTeam.ColorJerseyStripe1 = 1;
		TeamConfig_2m.instance.OppTeam.ColorJerseyStripe2 = 1;

		TeamConfig_2m.instance.OppTeam.ColorGloves = 1;

		TeamConfig_2m.instance.OppTeam.ColorHelmet = 1;
		TeamConfig_2m.instance.OppTeam.ColorHelmetStripe1 = 1;

		TeamConfig_2m.instance.OppTeam.ColorPants = 1;
		TeamConfig_2m.instance.OppTeam.ColorPantsStripe1 = 1;
		TeamConfig_2m.instance.OppTeam.ColorPantsStripe2 = 1;

		this.cpuPlayer[0].Name = "Wexford";
		this.cpuPlayer[1].Name = "Yardley";
		this.cpuPlayer[2].Name = "Zeller";
		this.cpuPlayer[3].Name = "Ainsley";
		this.cpuPlayer[4].Name = "Barrow";
		this.cpuPlayer[5].Name = "Colfax";
		this.cpuPlayer[6].Name = "Darrow";
		this.cpuPlayer[7].Name = "Easton";
		this.cpuPlayer[8].Name = "Farley";
		this.cpuPlayer[9].Name = "Gorman";
		this.cpuPlayer[10].Name = "Hadley";

		this.cpuPlayer[0].Number = 99;
		this.cpuPlayer[1].Number = 98;
		this.cpuPlayer[2].Number = 91;
		this.cpuPlayer[3].Number = 92;
		this.cpuPlayer[4].Number = 59;
		this.cpuPlayer[5].Number = 56;
		this.cpuPlayer[6].Number = 33;
		this.cpuPlayer[7].Number = 20;
		this.cpuPlayer[8].Number = 21;
		this.cpuPlayer[9].Number = 29;
		this.cpuPlayer[10].Number = 38;

		this.cpuPlayer[0].White = true;
		this.cpuPlayer[1].White = false;
		this.cpuPlayer[2].White = false;
		this.cpuPlayer[3].White = false;
		this.cpuPlayer[4].White = true;
		this.cpuPlayer[5].White = true;
		this.cpuPlayer[6].White = false;
		this.cpuPlayer[7].White = false;
		this.cpuPlayer[8].White = true;
		this.cpuPlayer[9].White = false;
		this.cpuPlayer[10].White = false;

		// A single loop replaces the per-slot tiers because all 11 players share the same values.
		for (int i = 0; i < 11; ++i)
		{
			this.cpuPlayer[i].Speed = 100;
			this.cpuPlayer[i].Acceleration = 100;
			this.cpuPlayer[i].Strength = 100;
			this.cpuPlayer[i].Catching = 100;
			this.cpuPlayer[i].ThrowPower = 40;
		}
	}

	//Inner Classes

	[Serializable]
	public class PositionInfo
	{
		/// <summary>
		/// Name, Number and White are the only fields that SavePlayerUpdate copies. Their limits
		/// (letters only, 1–99) are enforced by the Change* methods, not by this class.
		/// </summary>
		public string Name;
		public int Number;
		public bool White;

		/// <summary>
		/// These fields identify a slot. LoadPlayer and SavePlayer index an array with PosID, so it
		/// must be 0–10, and Offense picks which array and which save file are used.
		/// </summary>
		public bool Offense;
		public int PosID;

		/// <summary>
		/// Stats are stored as integers from 0 to 100 and are only turned into 0–1 floats when
		/// pushed to the field players.
		/// </summary>
		public int Speed;
		public int Acceleration;
		public int Strength;
		public int Catching;
		public int ThrowPower;
	}
}
