/*
 * Builds the end-of-drive stats screen and hands out progression rewards. ShowStats runs once per
 * visit: ProcessStats fills the team labels, clones an info row and a stat row per player into
 * each section that has data, records a win on a successful drive, and starts AddingSteps.
 * AddingSteps awards steps, plays a banner for each newly earned achievement in turn, then shows a
 * summary banner; the stats camera, canvas and listener are switched on after all this is started.
 * The Team, Offense and Defense tabs show or hide sections using flags set while filling. GoToMenu
 * destroys the cloned rows and clears those flags and onStats, and must run before the screen can
 * be shown again.
 */
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

public class StatsGame_2m : MonoBehaviour
{
	public GameManager_2m gameManager;
	/// <summary>
	/// Taken from this GameObject in Start, switched on by ShowStats and off by GoToMenu; ShowStats
	/// would throw on a null reference if it ran before Start.
	/// </summary>
	private AudioListener audioListener;

	public MainMenu_2m mainMenu;
	public Camera statsCamera;
	public Canvas canvas;
	public ScrollRect scroll;

	/// <summary>
	/// Re-entry guard: set by ShowStats and cleared only as the last step of GoToMenu, so a second
	/// ShowStats call in between does nothing and cannot clone a second set of rows or award
	/// rewards twice.
	/// </summary>
	private bool onStats;

	/// <summary>
	/// The banner that every reward message uses: it slides to local y 0 over 0.25 s to appear and
	/// back to y 60 to hide.
	/// </summary>
	public RectTransform stepsUpdate;
	public TextMeshProUGUI points;
	public Button watchAd;

	public Image TeamPanel;
	public Image OffensePanel;
	public Image DefensePanel;
	/// <summary>
	/// Set by DoStats when a section receives its first row, so the tab methods can show only the
	/// sections that have rows; GoToMenu resets all four.
	/// </summary>
	private bool showPassing;
	private bool showRushing;
	private bool showReceiving;
	private bool showDefense;

	public GameObject TeamSection;
	public GameObject PassingSection;
	public GameObject RushingSection;
	public GameObject ReceivingSection;
	public GameObject DefenseSection;

	[System.Serializable]
	public class Player
	{
		public GameObject infoRow;
		public TextMeshProUGUI[] info;

		public GameObject statRow;
		public TextMeshProUGUI[] stat;
	}

	[System.Serializable]
	public class Team
	{
		public TextMeshProUGUI plays;
		public TextMeshProUGUI yards;
		public TextMeshProUGUI time;

		public TextMeshProUGUI firstDowns;

		public TextMeshProUGUI thirdConversions;
		public TextMeshProUGUI thirdAttempts;
		public TextMeshProUGUI thirdPercent;

		public TextMeshProUGUI fourthConversions;
		public TextMeshProUGUI fourthAttempts;
		public TextMeshProUGUI fourthPercent;
	}

	/// <summary>
	/// Each underscored Player is a template whose rows are cloned; the list beside it holds the
	/// live clones for the current visit, which GoToMenu destroys.
	/// </summary>
	public Player _Passing = new Player();
	public List<Player> passing = new List<Player>();

	public Player _Rushing = new Player();
	public List<Player> rushing = new List<Player>();

	public Player _Receiving = new Player();
	public List<Player> receiving = new List<Player>();

	public Player _Defense = new Player();
	public List<Player> defense = new List<Player>();

	public Team team = new Team();

	void Start()
	{
		audioListener = GetComponent<AudioListener>();
	}

	/// <summary>
	/// ProcessStats runs before the camera and canvas are enabled, so the rows exist and the reward
	/// coroutine has started when the screen appears. ShowWatchAd(true) may still leave the ad
	/// button hidden if no ad is ready.
	/// </summary>
	public void ShowStats()
	{
		if (onStats)
		{
			return;
		}
		onStats = true;

		ProcessStats();

		statsCamera.enabled = true;
		canvas.enabled = true;

		audioListener.enabled = true;

		ShowWatchAd(true);
	}

	/// <summary>
	/// Picks the stored achievement record for the current difficulty; a value matching none of the
	/// four cases keeps the easy record. Each flag raised in gameManager.achieved that is still 0
	/// in that record is marked 1 there and in achievedQueue, so an achievement counts once per
	/// difficulty. All marking and saving happens before the first yield; the banners then play one
	/// after another.
	/// </summary>
	IEnumerator ShowAchievements()
	{
		AccountManager_2m.Achievements _achieved = AccountManager_2m.instance.easyA;
		string difficulty = "easy";
		switch (GameSettings_2m.GetDifficulty())
		{
			case (int)GameSettings_2m.Difficulty.EASY:
				_achieved = AccountManager_2m.instance.easyA;
				difficulty = "easy";
				break;
			case (int)GameSettings_2m.Difficulty.NORMAL:
				_achieved = AccountManager_2m.instance.mediumA;
				difficulty = "medium";
				break;
			case (int)GameSettings_2m.Difficulty.HARD:
				_achieved = AccountManager_2m.instance.hardA;
				difficulty = "hard";
				break;
			case (int)GameSettings_2m.Difficulty.LEGACY:
				_achieved = AccountManager_2m.instance.extremeA;
				difficulty = "extreme";
				break;
		}

		// Only the achievements newly earned this drive are set here; the banner checks below read
		// this queue, not the stored record.
		AccountManager_2m.Achievements achievedQueue = new AccountManager_2m.Achievements();
		if (gameManager.achieved.Balanced && _achieved.Balanced == 0)
		{
			_achieved.Balanced = 1;
			achievedQueue.Balanced = 1;
		}
		if (gameManager.achieved.BombsAway && _achieved.BombsAway == 0)
		{
			_achieved.BombsAway = 1;
			achievedQueue.BombsAway = 1;
		}
		if (gameManager.achieved.ChokeArtist && _achieved.ChokeArtist == 0)
		{
			_achieved.ChokeArtist = 1;
			achievedQueue.ChokeArtist = 1;
		}
		if (gameManager.achieved.Epic && _achieved.Epic == 0)
		{
			_achieved.Epic = 1;
			achievedQueue.Epic = 1;
		}
		if (gameManager.achieved.Methodical && _achieved.Methodical == 0)
		{
			_achieved.Methodical = 1;
			achievedQueue.Methodical = 1;
		}
		if (gameManager.achieved.NailBiter && _achieved.NailBiter == 0)
		{
			_achieved.NailBiter = 1;
			achievedQueue.NailBiter = 1;
		}
		if (gameManager.achieved.NoRoads && _achieved.NoRoads == 0)
		{
			_achieved.NoRoads = 1;
			achievedQueue.NoRoads = 1;
		}
		if (gameManager.achieved.QuickStrike && _achieved.QuickStrike == 0)
		{
			_achieved.QuickStrike = 1;
			achievedQueue.QuickStrike = 1;
		}
		if (gameManager.achieved.StayOnTheField && _achieved.StayOnTheField == 0)
		{
			_achieved.StayOnTheField = 1;
			achievedQueue.StayOnTheField = 1;
		}
		if (gameManager.achieved.ThrowOutThePlaybook && _achieved.ThrowOutThePlaybook == 0)
		{
			_achieved.ThrowOutThePlaybook = 1;
			achievedQueue.ThrowOutThePlaybook = 1;
		}
		// Saving happens before any banner or step award, so the earned flags are stored even if
		// the screen is left while banners are still playing.
		AccountManager_2m.instance.SaveAchievements(difficulty);
		UtilityManager_2m.instance.UpdateAchievements(difficulty);

		// Each new achievement is worth the difficulty value plus one; for example a value of 2
		// gives 3 steps per achievement.
		int steps = GameSettings_2m.GetDifficulty() + 1;

		if (achievedQueue.QuickStrike > 0)
		{
			UtilityManager_2m.instance.AddSteps(steps);

			// The plural "s" is added only when steps is above 1, so a value of 1 reads "1 step".
			points.text = string.Format("<size=24>Quick Strike</size>\nYou've earned {0} step{1} for this achievement!", steps, steps > 1 ? "s" : string.Empty);
			// Banner pattern used for every achievement: slide in, hold 2.5 s, slide out, then
			// wait 0.25 s for the slide-out to finish before the next banner, so ten new
			// achievements take about 27.5 s in total. The banners play in this fixed order, not
			// in the order the flags were checked above.
			LeanTween.moveY(stepsUpdate, 0, 0.25f);
			yield return Yielders.Get(2.5f);
			LeanTween.moveY(stepsUpdate, 60, 0.25f);
			yield return Yielders.Get(0.25f);
		}

		if (achievedQueue.BombsAway > 0)
		{
			UtilityManager_2m.instance.AddSteps(steps);

			points.text = string.Format("<size=24>Bombs Away</size>\nYou've earned {0} step{1} for this achievement!", steps, steps > 1 ? "s" : string.Empty);
			LeanTween.moveY(stepsUpdate, 0, 0.25f);
			yield return Yielders.Get(2.5f);
			LeanTween.moveY(stepsUpdate, 60, 0.25f);
			yield return Yielders.Get(0.25f);
		}

		if (achievedQueue.Methodical > 0)
		{
			UtilityManager_2m.instance.AddSteps(steps);

			points.text = string.Format("<size=24>Methodical</size>\nYou've earned {0} step{1} for this achievement!", steps, steps > 1 ? "s" : string.Empty);
			LeanTween.moveY(stepsUpdate, 0, 0.25f);
			yield return Yielders.Get(2.5f);
			LeanTween.moveY(stepsUpdate, 60, 0.25f);
			yield return Yielders.Get(0.25f);
		}

		if (achievedQueue.StayOnTheField > 0)
		{
			UtilityManager_2m.instance.AddSteps(steps);

			points.text = string.Format("<size=24>Stay On The Field</size>\nYou've earned {0} step{1} for this achievement!", steps, steps > 1 ? "s" : string.Empty);
			LeanTween.moveY(stepsUpdate, 0, 0.25f);
			yield return Yielders.Get(2.5f);
			LeanTween.moveY(stepsUpdate, 60, 0.25f);
			yield return Yielders.Get(0.25f);
		}

		if (achievedQueue.Balanced > 0)
		{
			UtilityManager_2m.instance.AddSteps(steps);

			points.text = string.Format("<size=24>Balanced</size>\nYou've earned {0} step{1} for this achievement!", steps, steps > 1 ? "s" : string.Empty);
			LeanTween.moveY(stepsUpdate, 0, 0.25f);
			yield return Yielders.Get(2.5f);
			LeanTween.moveY(stepsUpdate, 60, 0.25f);
			yield return Yielders.Get(0.25f);
		}

		if (achievedQueue.ThrowOutThePlaybook > 0)
		{
			UtilityManager_2m.instance.AddSteps(steps);

			points.text = string.Format("<size=24>Throw Out The Playbook</size>\nYou've earned {0} step{1} for this achievement!", steps, steps > 1 ? "s" : string.Empty);
			LeanTween.moveY(stepsUpdate, 0, 0.25f);
			yield return Yielders.Get(2.5f);
			LeanTween.moveY(stepsUpdate, 60, 0.25f);
			yield return Yielders.Get(0.25f);
		}

		if (achievedQueue.NoRoads > 0)
		{
			UtilityManager_2m.instance.AddSteps(steps);

			points.text = string.Format("<size=24>Where We're Going We Don't Need Roads</size>\nYou've earned {0} step{1} for this achievement!", steps, steps > 1 ? "s" : string.Empty);
			LeanTween.moveY(stepsUpdate, 0, 0.25f);
			yield return Yielders.Get(2.5f);
			LeanTween.moveY(stepsUpdate, 60, 0.25f);
			yield return Yielders.Get(0.25f);
		}

		if (achievedQueue.NailBiter > 0)
		{
			UtilityManager_2m.instance.AddSteps(steps);

			points.text = string.Format("<size=24>Nail Biter</size>\nYou've earned {0} step{1} for this achievement!", steps, steps > 1 ? "s" : string.Empty);
			LeanTween.moveY(stepsUpdate, 0, 0.25f);
			yield return Yielders.Get(2.5f);
			LeanTween.moveY(stepsUpdate, 60, 0.25f);
			yield return Yielders.Get(0.25f);
		}

		if (achievedQueue.ChokeArtist > 0)
		{
			UtilityManager_2m.instance.AddSteps(steps);

			points.text = string.Format("<size=24>Choke Artist</size>\nYou've earned {0} step{1} for this achievement!", steps, steps > 1 ? "s" : string.Empty);
			LeanTween.moveY(stepsUpdate, 0, 0.25f);
			yield return Yielders.Get(2.5f);
			LeanTween.moveY(stepsUpdate, 60, 0.25f);
			yield return Yielders.Get(0.25f);
		}

		if (achievedQueue.Epic > 0)
		{
			UtilityManager_2m.instance.AddSteps(steps);

			points.text = string.Format("<size=24>Epic</size>\nYou've earned {0} step{1} for this achievement!", steps, steps > 1 ? "s" : string.Empty);
			LeanTween.moveY(stepsUpdate, 0, 0.25f);
			yield return Yielders.Get(2.5f);
			LeanTween.moveY(stepsUpdate, 60, 0.25f);
			yield return Yielders.Get(0.25f);
		}
	}

	/// <summary>
	/// Public entry point that starts the same reward sequence as ProcessStats; a step of 0 or less
	/// awards nothing directly but still checks achievements.
	/// </summary>
	public void AddSteps(int step)
	{
		StartCoroutine(AddingSteps(step));
	}

	/// <summary>
	/// Snapshots Steps and StatPoints before anything is awarded, so the final banner reports the
	/// combined gain from the drive reward and all achievement steps. For example, 3 stored steps
	/// plus a 2-step win plus one 3-step achievement gives 8, and the banner reads "5 steps".
	/// </summary>
	IEnumerator AddingSteps(int step)
	{
		int curSteps = AccountManager_2m.instance.info.Steps;
		int curPoints = AccountManager_2m.instance.info.StatPoints;

		if (step > 0)
		{
			UtilityManager_2m.instance.AddSteps(step);
		}
		// Waits for every achievement banner to finish, then one more frame, so the summary banner
		// never overlaps them.
		yield return StartCoroutine(ShowAchievements());
		yield return null;

		// Steps are compared first. If Steps did not rise but StatPoints did, the stat-point
		// message is shown instead; if neither rose, no summary banner appears.
		if (AccountManager_2m.instance.info.Steps > curSteps)
		{
			int steps = AccountManager_2m.instance.info.Steps - curSteps;

			points.text = string.Format("<size=24>Congratulations!</size>\nYou've earned {0} step{1} towards your next stat point!", steps, steps > 1 ? "s" : string.Empty);
			LeanTween.moveY(stepsUpdate, 0, 0.25f);
			yield return Yielders.Get(4.0f);
			LeanTween.moveY(stepsUpdate, 60, 0.25f);
		}
		else if (AccountManager_2m.instance.info.StatPoints > curPoints)
		{
			int statPoints = AccountManager_2m.instance.info.StatPoints - curPoints;

			points.text = string.Format("<size=24>Congratulations!</size>\nYou've earned {0} stat point{1}!", statPoints, statPoints > 1 ? "s" : string.Empty);
			LeanTween.moveY(stepsUpdate, 0, 0.25f);
			yield return Yielders.Get(4.0f);
			LeanTween.moveY(stepsUpdate, 60, 0.25f);
		}
	}

	/// <summary>
	/// Turning the button on requires a ready "rewardedVideo" placement; if none is ready the
	/// button is hidden instead. Turning it off always hides it.
	/// </summary>
	public void ShowWatchAd(bool enable)
	{
		if (!Advertisement.IsReady("rewardedVideo") && enable)
		{
			Debug.Log("Ad not ready");
			watchAd.gameObject.SetActive(false);
			return;
		}

		watchAd.gameObject.SetActive(enable);
	}

	/// <summary>
	/// Public coroutine that shows any message in the same banner for 4 s; callers must run it with
	/// StartCoroutine.
	/// </summary>
	public IEnumerator PointsMsg(string msg)
	{
		points.text = msg;
		LeanTween.moveY(stepsUpdate, 0, 0.25f);
		yield return Yielders.Get(4.0f);
		LeanTween.moveY(stepsUpdate, 60, 0.25f);
	}

	/// <summary>
	/// Tears the screen down so the next ShowStats starts empty. Without destroying the clones and
	/// replacing the lists, a second visit would add new rows beside the old ones. Destroy takes
	/// effect at the end of the frame, but the lists are replaced straight away, so no later code
	/// here reads the destroyed rows.
	/// </summary>
	public void GoToMenu()
	{
		showPassing = false;
		PassingSection.SetActive(false);
		showRushing = false;
		RushingSection.SetActive(false);
		showReceiving = false;
		ReceivingSection.SetActive(false);
		showDefense = false;
		DefenseSection.SetActive(false);

		for (int i = 0; i < passing.Count; ++i)
		{
			Destroy(passing[i].infoRow);
			Destroy(passing[i].statRow);
		}
		passing = new List<Player>();

		for (int i = 0; i < rushing.Count; ++i)
		{
			Destroy(rushing[i].infoRow);
			Destroy(rushing[i].statRow);
		}
		rushing = new List<Player>();

		for (int i = 0; i < receiving.Count; ++i)
		{
			Destroy(receiving[i].infoRow);
			Destroy(receiving[i].statRow);
		}
		receiving = new List<Player>();

		for (int i = 0; i < defense.Count; ++i)
		{
			Destroy(defense[i].infoRow);
			Destroy(defense[i].statRow);
		}
		defense = new List<Player>();

		statsCamera.enabled = false;
		canvas.enabled = false;

		audioListener.enabled = false;
		watchAd.gameObject.SetActive(false);

		// onStats is cleared only after the menu is restored, so ShowStats stays blocked for the
		// whole teardown.
		mainMenu.ToggleMenu(true);
		onStats = false;
	}

	/// <summary>
	/// StartCoroutine runs each reward coroutine up to its first yield at once, so steps and
	/// achievement flags are saved before the lifetime player stats below are updated. Win rewards
	/// are 1, 2, 4 and 9 steps for EASY, NORMAL, HARD and LEGACY; any other difficulty value
	/// records no win and starts no coroutine.
	/// </summary>
	public void ProcessStats()
	{
		DoStats();

		if (GameSettings_2m.GetDriveSuccess())
		{
			switch (GameSettings_2m.GetDifficulty())
			{
				case (int)GameSettings_2m.Difficulty.EASY:
					StatsLifetime_2m.instance.teamStats.WinsEasy++;
					StartCoroutine(AddingSteps(1));
					break;
				case (int)GameSettings_2m.Difficulty.NORMAL:
					StatsLifetime_2m.instance.teamStats.WinsMedium++;
					StartCoroutine(AddingSteps(2));
					break;
				case (int)GameSettings_2m.Difficulty.HARD:
					StatsLifetime_2m.instance.teamStats.WinsHard++;
					StartCoroutine(AddingSteps(4));
					break;
				case (int)GameSettings_2m.Difficulty.LEGACY:
					StatsLifetime_2m.instance.teamStats.WinsExtreme++;
					StartCoroutine(AddingSteps(9));
					break;
			}
			UtilityManager_2m.instance.UpdateTeamStats();
		}
		else
		{
			// A failed drive still runs the sequence with no base steps, so achievements earned on
			// it are checked and awarded.
			StartCoroutine(AddingSteps(0));
		}

		// Covers slots 0 to 10 of Offensive_Player and passes each player's info by ref to the
		// lifetime totals, then saves them once after the loop.
		for (int i = 0; i < 11; ++i)
		{
			StatsLifetime_2m.instance.ChangePlayerStatsSingle(ref gameManager.Offensive_Player[i].info);
		}
		UtilityManager_2m.instance.UpdateSingleStats();
	}

	private void DoStats()
	{
		team.plays.text = string.Format("Plays\n{0}", gameManager.drive.plays);
		// Scales the stored distance by 1.0936133, the number of yards in a metre, and rounds it;
		// 50 becomes 54.68, which rounds to 55.
		team.yards.text = string.Format("Yards\n{0}", Mathf.RoundToInt(gameManager.drive.yards * 1.0936133f));

		// Whole minutes and the leftover seconds, printed as M:SS. Example: a drive time of 135
		// gives 2 and 15, shown as "2:15".
		int minutes = Mathf.FloorToInt(gameManager.drive.time / 60);
		int seconds = Mathf.FloorToInt(gameManager.drive.time - (minutes * 60));
		team.time.text = string.Format("Time\n{0:0}:{1:00}", minutes, seconds);

		team.firstDowns.text = string.Format("1st Downs\n{0}", gameManager.drive.firstDowns);

		team.thirdConversions.text = string.Format("Conversions\n{0}", gameManager.drive.thirdConversions);
		team.thirdAttempts.text = string.Format("Attempts\n{0}", gameManager.drive.thirdAttempts);
		// The attempts check avoids a division by zero and shows 0 when there were no attempts.
		// The value has no format string, so 2 of 3 prints in full as 66.66667, not rounded.
		team.thirdPercent.text = string.Format("Conversion %\n{0}", gameManager.drive.thirdAttempts > 0 ? (float)gameManager.drive.thirdConversions / gameManager.drive.thirdAttempts * 100.0f : 0.0f);
		
		team.fourthConversions.text = string.Format("Conversions\n{0}", gameManager.drive.fourthConversions);
		team.fourthAttempts.text = string.Format("Attempts\n{0}", gameManager.drive.fourthAttempts);
		team.fourthPercent.text = string.Format("Conversion %\n{0}", gameManager.drive.fourthAttempts > 0 ? (float)gameManager.drive.fourthConversions / gameManager.drive.fourthAttempts * 100.0f : 0.0f);

		// Walks the 11 offensive and the 11 defensive slots together by the same index. One
		// offensive player can get rows in several sections, for example passing and rushing, and
		// rows appear in slot order.
		for (int i = 0; i < 11; ++i)
		{
			if (gameManager.Offensive_Player[i].info.playerStatistics.passAttempts > 0)
			{
				if (!PassingSection.activeSelf)
				{
					PassingSection.SetActive(true);
					showPassing = true;
				}

				passing.Add(new Player());
				// SetParent keeps the world transform by default, so the clone's local rotation,
				// position and scale are reset after parenting to make it sit like the template
				// inside the section. Clones are activated explicitly, so the template's own
				// active state does not carry over.
				passing[passing.Count - 1].infoRow = Instantiate(_Passing.infoRow);
				passing[passing.Count - 1].infoRow.SetActive(true);
				passing[passing.Count - 1].infoRow.transform.SetParent(PassingSection.transform);
				passing[passing.Count - 1].infoRow.transform.localEulerAngles = Vector3.zero;
				passing[passing.Count - 1].infoRow.transform.localPosition = Vector3.zero;
				passing[passing.Count - 1].infoRow.transform.localScale = Vector3.one;
				
				passing[passing.Count - 1].statRow = Instantiate(_Passing.statRow);
				passing[passing.Count - 1].statRow.SetActive(true);
				passing[passing.Count - 1].statRow.transform.SetParent(PassingSection.transform);
				passing[passing.Count - 1].statRow.transform.localEulerAngles = Vector3.zero;
				passing[passing.Count - 1].statRow.transform.localPosition = Vector3.zero;
				passing[passing.Count - 1].statRow.transform.localScale = Vector3.one;

				// GetComponentsInChildren leaves out inactive texts by default, so the template
				// rows need their text children active. This code uses two info labels and seven
				// passing stat labels.
				passing[passing.Count - 1].info = passing[passing.Count - 1].infoRow.transform.GetComponentsInChildren<TextMeshProUGUI>();
				passing[passing.Count - 1].info[0].text = gameManager.Offensive_Player[i].info.name;
				// Position label and jersey together, for example index 0 and jersey 12 give "QB
				// #12".
				passing[passing.Count - 1].info[1].text = string.Format("{0} #{1}", GetPositionText(true, gameManager.Offensive_Player[i].info.posIndex), gameManager.Offensive_Player[i].info.jerseyNumber);

				passing[passing.Count - 1].stat = passing[passing.Count - 1].statRow.transform.GetComponentsInChildren<TextMeshProUGUI>();
				passing[passing.Count - 1].stat[0].text = string.Format("Completions\n{0}", gameManager.Offensive_Player[i].info.playerStatistics.passCompletions);
				passing[passing.Count - 1].stat[1].text = string.Format("Attempts\n{0}", gameManager.Offensive_Player[i].info.playerStatistics.passAttempts);
				passing[passing.Count - 1].stat[2].text = string.Format("Yards\n{0}", gameManager.Offensive_Player[i].info.playerStatistics.GetPassYards());
				passing[passing.Count - 1].stat[3].text = string.Format("Touchdowns\n{0}", gameManager.Offensive_Player[i].info.playerStatistics.passTouchdowns);
				passing[passing.Count - 1].stat[4].text = string.Format("Interceptions\n{0}", gameManager.Offensive_Player[i].info.playerStatistics.passInterceptions);
				passing[passing.Count - 1].stat[5].text = string.Format("Long\n{0}", gameManager.Offensive_Player[i].info.playerStatistics.passLong);
				passing[passing.Count - 1].stat[6].text = string.Format("Sacked\n{0}", gameManager.Offensive_Player[i].info.playerStatistics.timesSacked);
			}

			if (gameManager.Offensive_Player[i].info.playerStatistics.rushingAttempts > 0)
			{
				if (!RushingSection.activeSelf)
				{
					RushingSection.SetActive(true);
					showRushing = true;
				}

				rushing.Add(new Player());
				rushing[rushing.Count - 1].infoRow = Instantiate(_Rushing.infoRow);
				rushing[rushing.Count - 1].infoRow.SetActive(true);
				rushing[rushing.Count - 1].infoRow.transform.SetParent(RushingSection.transform);
				rushing[rushing.Count - 1].infoRow.transform.localEulerAngles = Vector3.zero;
				rushing[rushing.Count - 1].infoRow.transform.localPosition = Vector3.zero;
				rushing[rushing.Count - 1].infoRow.transform.localScale = Vector3.one;

				rushing[rushing.Count - 1].statRow = Instantiate(_Rushing.statRow);
				rushing[rushing.Count - 1].statRow.SetActive(true);
				rushing[rushing.Count - 1].statRow.transform.SetParent(RushingSection.transform);
				rushing[rushing.Count - 1].statRow.transform.localEulerAngles = Vector3.zero;
				rushing[rushing.Count - 1].statRow.transform.localPosition = Vector3.zero;
				rushing[rushing.Count - 1].statRow.transform.localScale = Vector3.one;

				rushing[rushing.Count - 1].info = rushing[rushing.Count - 1].infoRow.transform.GetComponentsInChildren<TextMeshProUGUI>();
				rushing[rushing.Count - 1].info[0].text = gameManager.Offensive_Player[i].info.name;
				rushing[rushing.Count - 1].info[1].text = string.Format("{0} #{1}", GetPositionText(true, gameManager.Offensive_Player[i].info.posIndex), gameManager.Offensive_Player[i].info.jerseyNumber);

				rushing[rushing.Count - 1].stat = rushing[rushing.Count - 1].statRow.transform.GetComponentsInChildren<TextMeshProUGUI>();
				rushing[rushing.Count - 1].stat[0].text = string.Format("Carries\n{0}", gameManager.Offensive_Player[i].info.playerStatistics.rushingAttempts);
				rushing[rushing.Count - 1].stat[1].text = string.Format("Yards\n{0}", gameManager.Offensive_Player[i].info.playerStatistics.GetRushingYards());
				rushing[rushing.Count - 1].stat[2].text = string.Format("Touchdowns\n{0}", gameManager.Offensive_Player[i].info.playerStatistics.rushingTouchdowns);
				// The format always shows one decimal place, so an average of 4 reads "4.0".
				// Rushing and receiving rows use five stat labels.
				rushing[rushing.Count - 1].stat[3].text = string.Format("Average\n{0:0.0}", gameManager.Offensive_Player[i].info.playerStatistics.GetRushingAverage());
				rushing[rushing.Count - 1].stat[4].text = string.Format("Long\n{0}", gameManager.Offensive_Player[i].info.playerStatistics.rushingLong);
			}

			if (gameManager.Offensive_Player[i].info.playerStatistics.receivingCatches > 0)
			{
				if (!ReceivingSection.activeSelf)
				{
					ReceivingSection.SetActive(true);
					showReceiving = true;
				}

				receiving.Add(new Player());
				receiving[receiving.Count - 1].infoRow = Instantiate(_Receiving.infoRow);
				receiving[receiving.Count - 1].infoRow.SetActive(true);
				receiving[receiving.Count - 1].infoRow.transform.SetParent(ReceivingSection.transform);
				receiving[receiving.Count - 1].infoRow.transform.localEulerAngles = Vector3.zero;
				receiving[receiving.Count - 1].infoRow.transform.localPosition = Vector3.zero;
				receiving[receiving.Count - 1].infoRow.transform.localScale = Vector3.one;
				receiving[receiving.Count - 1].statRow = Instantiate(_Receiving.statRow);
				receiving[receiving.Count - 1].statRow.SetActive(true);
				receiving[receiving.Count - 1].statRow.transform.SetParent(ReceivingSection.transform);
				receiving[receiving.Count - 1].statRow.transform.localEulerAngles = Vector3.zero;
				receiving[receiving.Count - 1].statRow.transform.localPosition = Vector3.zero;
				receiving[receiving.Count - 1].statRow.transform.localScale = Vector3.one;

				receiving[receiving.Count - 1].info = receiving[receiving.Count - 1].infoRow.transform.GetComponentsInChildren<TextMeshProUGUI>();
				receiving[receiving.Count - 1].info[0].text = gameManager.Offensive_Player[i].info.name;
				receiving[receiving.Count - 1].info[1].text = string.Format("{0} #{1}", GetPositionText(true, gameManager.Offensive_Player[i].info.posIndex), gameManager.Offensive_Player[i].info.jerseyNumber);

				receiving[receiving.Count - 1].stat = receiving[receiving.Count - 1].statRow.transform.GetComponentsInChildren<TextMeshProUGUI>();
				receiving[receiving.Count - 1].stat[0].text = string.Format("Catches\n{0}", gameManager.Offensive_Player[i].info.playerStatistics.receivingCatches);
				receiving[receiving.Count - 1].stat[1].text = string.Format("Yards\n{0}", gameManager.Offensive_Player[i].info.playerStatistics.GetReceivingYards());
				receiving[receiving.Count - 1].stat[2].text = string.Format("Touchdowns\n{0}", gameManager.Offensive_Player[i].info.playerStatistics.receivingTouchdowns);
				receiving[receiving.Count - 1].stat[3].text = string.Format("Average\n{0:0.0}", gameManager.Offensive_Player[i].info.playerStatistics.GetReceivingAverage());
				receiving[receiving.Count - 1].stat[4].text = string.Format("Long\n{0}", gameManager.Offensive_Player[i].info.playerStatistics.receivingLong);
			}

			// The defense section is switched on while its rows are filled; ShowOffense hides it
			// again until ShowDefense runs.
			if (gameManager.Defensive_Player[i].info.playerStatistics.HasDefensiveStats())
			{
				// Unlike the offense sections, this checks the flag, not activeSelf;
				// DefenseSection is turned on for the first defender with stats and stays on until
				// ShowOffense runs.
				if (!showDefense)
				{
					DefenseSection.SetActive(true);
					showDefense = true;
				}

				defense.Add(new Player());
				defense[defense.Count - 1].infoRow = Instantiate(_Defense.infoRow);
				defense[defense.Count - 1].infoRow.SetActive(true);
				defense[defense.Count - 1].infoRow.transform.SetParent(DefenseSection.transform);
				defense[defense.Count - 1].infoRow.transform.localEulerAngles = Vector3.zero;
				defense[defense.Count - 1].infoRow.transform.localPosition = Vector3.zero;
				defense[defense.Count - 1].infoRow.transform.localScale = Vector3.one;
				defense[defense.Count - 1].statRow = Instantiate(_Defense.statRow);
				defense[defense.Count - 1].statRow.SetActive(true);
				defense[defense.Count - 1].statRow.transform.SetParent(DefenseSection.transform);
				defense[defense.Count - 1].statRow.transform.localEulerAngles = Vector3.zero;
				defense[defense.Count - 1].statRow.transform.localPosition = Vector3.zero;
				defense[defense.Count - 1].statRow.transform.localScale = Vector3.one;

				defense[defense.Count - 1].info = defense[defense.Count - 1].infoRow.transform.GetComponentsInChildren<TextMeshProUGUI>();
				defense[defense.Count - 1].info[0].text = gameManager.Defensive_Player[i].info.name;
				// Defensive position codes come from the defense branch of GetPositionText;
				// defense rows use three stat labels.
				defense[defense.Count - 1].info[1].text = string.Format("{0} #{1}", GetPositionText(false, gameManager.Defensive_Player[i].info.posIndex), gameManager.Defensive_Player[i].info.jerseyNumber);

				defense[defense.Count - 1].stat = defense[defense.Count - 1].statRow.transform.GetComponentsInChildren<TextMeshProUGUI>();
				defense[defense.Count - 1].stat[0].text = string.Format("Tackles\n{0}", gameManager.Defensive_Player[i].info.playerStatistics.tackles);
				defense[defense.Count - 1].stat[1].text = string.Format("Sacks\n{0}", gameManager.Defensive_Player[i].info.playerStatistics.sacks);
				defense[defense.Count - 1].stat[2].text = string.Format("Interceptions\n{0}", gameManager.Defensive_Player[i].info.playerStatistics.interceptions);
			}
		}

		// The screen therefore opens on the offense tab, with its panel highlighted.
		ShowOffense();
	}

	/// <summary>
	/// Tab switch that leaves the show flags untouched, so switching back restores the sections
	/// that have rows. The inactive panels get one colour and the chosen panel another, and the
	/// scroll view returns to the top (normalized position 1).
	/// </summary>
	public void ShowTeam()
	{
		PassingSection.SetActive(false);
		RushingSection.SetActive(false);
		ReceivingSection.SetActive(false);
		OffensePanel.color = UtilityManager_2m.instance.HexToColor("4A4A4AFF");

		DefenseSection.SetActive(false);
		DefensePanel.color = UtilityManager_2m.instance.HexToColor("4A4A4AFF");

		TeamSection.SetActive(true);
		TeamPanel.color = UtilityManager_2m.instance.HexToColor("186318FF");

		scroll.verticalNormalizedPosition = 1;
	}

	/// <summary>
	/// Offense sections follow their show flags, so a section with no rows stays hidden on this
	/// tab.
	/// </summary>
	public void ShowOffense()
	{
		TeamSection.SetActive(false);
		TeamPanel.color = UtilityManager_2m.instance.HexToColor("4A4A4AFF");

		DefenseSection.SetActive(false);
		DefensePanel.color = UtilityManager_2m.instance.HexToColor("4A4A4AFF");

		PassingSection.SetActive(showPassing);
		RushingSection.SetActive(showRushing);
		ReceivingSection.SetActive(showReceiving);
		OffensePanel.color = UtilityManager_2m.instance.HexToColor("186318FF");

		scroll.verticalNormalizedPosition = 1;
	}

	/// <summary>
	/// DefenseSection follows showDefense, so it stays hidden when no defender recorded stats.
	/// </summary>
	public void ShowDefense()
	{
		TeamSection.SetActive(false);
		TeamPanel.color = UtilityManager_2m.instance.HexToColor("4A4A4AFF");

		PassingSection.SetActive(false);
		RushingSection.SetActive(false);
		ReceivingSection.SetActive(false);

		OffensePanel.color = UtilityManager_2m.instance.HexToColor("4A4A4AFF");
		DefenseSection.SetActive(showDefense);
		DefensePanel.color = UtilityManager_2m.instance.HexToColor("186318FF");

		scroll.verticalNormalizedPosition = 1;
	}

	/// <summary>
	/// Offense indices 0 to 6 and defense indices 0 to 4 map to short position codes; any other
	/// index on either side falls through to "NA", for example defense index 2 gives "LB" and
	/// defense index 5 gives "NA".
	/// </summary>
	private string GetPositionText(bool offense, int posIndex)
	{
		if (offense)
		{
			switch (posIndex)
			{
				case 0:
					return "QB";
				case 1:
					return "WR";
				case 2:
					return "RB";
				case 3:
					return "TE";
				case 4:
					return "C";
				case 5:
					return "G";
				case 6:
					return "T";
				default:
					break;
			}
		}
		else
		{
			switch (posIndex)
			{
				case 0:
					return "DT";
				case 1:
					return "DE";
				case 2:
					return "LB";
				case 3:
					return "CB";
				case 4:
					return "S";
				default:
					break;
			}
		}

		return "NA";
	}
}
