/*
 * Runs a football drive against a CPU defense. Awake caches scene components, creates the two
 * field lines and records every player's position relative to the football. Initialize sets the
 * clock, score, timeouts and field position, then calls SetupPlay, which places the ball,
 * refreshes the down and field-position text, redraws the lines and picks a random defense. Each
 * finished play arrives through EndPlay, which moves the ball, advances the down, updates drive
 * statistics and achievement flags, and starts EndingPlay to either set up the next snap or tear
 * the game down. The game clock and play clock are coroutines gated by the runClock and
 * runPlayClock flags, and every write to playStatus raises PlayStatusChanged. Distances are meters
 * along z: 9.144 m is 10 yards and 45.72 m is 50 yards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Vectrosity;

public class GameManager_2m : MonoBehaviour
{
    /// <summary>
    /// Raised with the new value on every assignment to playStatus, repeats included. Values used
    /// here are 0 (set at game end, on a turnover on downs and in multiplayer setup), 1, 2 and 3
    /// (play just ended).
    /// </summary>
    public delegate void OnPlayStatusChanged(int status);
    public event OnPlayStatusChanged PlayStatusChanged;

    /// <summary>
    /// The ball's transform is also the frame for formation offsets. Players are stored relative to
    /// it in Awake and restored relative to it in Initialize.
    /// </summary>
    public Transform football;
    BallManager_2m ballManager;
    PlayerControls_2m playerControls;
    Overlay_2m overlay;
    MainMenu_2m mainMenu;
    AdManager_2m adManager;

    public Camera gameCamera;
    AudioListener audioListener;
    AudioSource audioSource;
    /// <summary>
    /// Awake hands this camera to Vectrosity, which draws the scrimmage and first-down lines with
    /// it.
    /// </summary>
    public Camera routeCamera;

    /// <summary>
    /// Reset to 0 by Initialize and not read anywhere else in this class.
    /// </summary>
    public int routeDepth;

    /// <summary>
    /// Inspector-filled bundle for one player. Only player and info are used in this class.
    /// </summary>
    [System.Serializable]
    public class Player
    {
        public GameObject player;
        public Rigidbody rb;
        public CapsuleCollider collider;
        public PlayerInfo_2m info;

        public void StartPlay()
        {
           
        }
    }
    /// <summary>
    /// Each player's position in the football's local space, captured once in Awake. Index i
    /// matches Offensive_Player[i] and Defensive_Player[i].
    /// </summary>
    Vector3[] offInitPos = new Vector3[11];
    Vector3[] defInitPos = new Vector3[11];
    /// <summary>
    /// Both arrays need 11 assigned entries, since Awake and Initialize loop over 0 to 10 and
    /// dereference player and info without checks. Offense index 0 gets the passing yards in
    /// UpdateStats and is the player every rusher is assigned against in the defenses.
    /// </summary>
    public Player[] Offensive_Player = new Player[11];
    public Player[] Defensive_Player = new Player[11];

    [System.Serializable]
    public class UI_Items
    {
        public Canvas canvas;
        public Image infoPanel;
        public TextMeshProUGUI downInfo;
        public TextMeshProUGUI ballAtTitle;
        public TextMeshProUGUI ballAtInfo;
        public TextMeshProUGUI clock;
        /// <summary>
        /// At least three images are needed. Initialize fills the first GetTimeouts() of them, and
        /// CallTimeout empties them from the highest index down.
        /// </summary>
        public Image[] timeouts;
        public TextMeshProUGUI userName, userScore, oppName, oppScore;
        public GameObject tips;
        public TextMeshProUGUI tipText;
    }
    public UI_Items ui = new UI_Items();
    bool activeGame;
    bool multiplayer;
    /// <summary>
    /// Game clock in whole seconds. ClockRunning can leave it at -1, which EndingPlay clamps to 0.
    /// </summary>
    int time;
    int minutes, seconds;
    int homeScore;
    int awayScore;
    int timeouts;
    /// <summary>
    /// Ball spot along z in meters, negative on the offense's own half. UpdateStats and
    /// CheckFirstDown cap related values at 45.72 (50 yards).
    /// </summary>
    float yard;
    float firstDownYard;
    /// <summary>
    /// Display text for the distance to the first down: a yard count, "Inches" or "Goal".
    /// </summary>
    string yardsToGo;
    /// <summary>
    /// Stays 1 to 4 while plays continue. CheckFirstDown can push it to 5, which makes EndPlay end
    /// the game.
    /// </summary>
    int down;
    bool runClock;
    Coroutine clockRunning;
    int playClock;
    bool runPlayClock;
    /// <summary>
    /// Only two states are named. playStatus also takes 0 and 3, which are passed as raw ints.
    /// </summary>
    public enum PlayStatus { PRESNAP = 1, BALL_LIVE = 2 }
    int _playStatus;
    int playStatus
    {
        get {
            return _playStatus;
        }
        set {
            _playStatus = value;
            PlayStatusChanged(value);
        }
    }
    public bool hidePlayerIcons;

    /// <summary>
    /// Per-drive counters, replaced with a fresh instance in Initialize. yards is in meters and
    /// time counts the seconds the game clock ran.
    /// </summary>
    public class Drive
    {
        public int plays;
        public float yards;
        public int time;
        public int firstDowns;
        public int thirdConversions;
        public int thirdAttempts;
        public int fourthConversions;
        public int fourthAttempts;
        public int passAttempts;
        public int rushAttempts;
    }
    public Drive drive = new Drive();

    /// <summary>
    /// Flags are set in EndPlay and UpdateStats and recreated in Initialize. Nothing in this class
    /// sets one back to false during a game.
    /// </summary>
    public class Achieved
    {
        public bool QuickStrike;
        public bool BombsAway;
        public bool Methodical;
        public bool StayOnTheField;
        public bool Balanced;
        public bool ThrowOutThePlaybook;
        public bool NoRoads;
        public bool NailBiter;
        public bool ChokeArtist;
        public bool Epic;
    }
    public Achieved achieved = new Achieved();

    public Texture2D arrowStart, arrowEnd;
    public Material arrowMaterial;
    public Material losMat, firstDownMat;
    VectorLine losLine, firstDownLine;
    void Awake()
    {
        ballManager = football.GetComponent<BallManager_2m>();
        playerControls = GetComponent<PlayerControls_2m>();
        // GameObject.Find needs objects named exactly Camera_Overlay, MainMenu and AdManager in
        // the scene. If one is absent, the chained GetComponent call throws.
        overlay = GameObject.Find("Camera_Overlay").GetComponent<Overlay_2m>();
        mainMenu = GameObject.Find("MainMenu").GetComponent<MainMenu_2m>();
        adManager = GameObject.Find("AdManager").GetComponent<AdManager_2m>();
        audioListener = GetComponent<AudioListener>();
        audioSource = GetComponent<AudioSource>();

        // Registers an end cap named Arrow with Vectrosity. The two field lines created below do
        // not use it.
        VectorLine.SetEndCap("Arrow", EndCap.Back, arrowMaterial, -.75f, new Texture2D[] { arrowStart });
        VectorLine.SetCamera(routeCamera, true);
        // Line width scales with screen width; a 1920-pixel-wide screen gives 11.52.
        float size = Screen.width * .006f;
        // Two placeholder points per line. UpdateLOSLine and UpdateFirstDownLine pass the real
        // endpoints through Resize before drawing.
        Vector3[] linePoints = new Vector3[2];
        losLine = new VectorLine("los", linePoints, Color.blue, losMat, size, LineType.Continuous);
        firstDownLine = new VectorLine("firstDown", linePoints, Color.red, firstDownMat, size, LineType.Continuous);

        // Difficulty is set to EASY on every Awake, so DP_Random picks from the first four
        // defenses unless the setting is changed later.
        GameSettings_2m.ChangeDifficulty((int)GameSettings_2m.Difficulty.EASY);
        for (int i = 0; i < 11; i++)
        {
            // InverseTransformPoint stores the formation relative to the ball, so Initialize can
            // rebuild it around wherever SetupPlay puts the ball.
            offInitPos[i] = football.InverseTransformPoint(Offensive_Player[i].player.transform.position);
            Offensive_Player[i].info.ChangeIndex(i);
            Offensive_Player[i].info.ChangeOffense(true);
            defInitPos[i] = football.InverseTransformPoint(Defensive_Player[i].player.transform.position);
            Defensive_Player[i].info.ChangeIndex(i);
            Defensive_Player[i].info.ChangeOffense(false);
        }
        // The saved icon setting is applied only if one was stored; otherwise the inspector value
        // of hidePlayerIcons stays.
        if (ES2.Exists("hidePlayerIcons"))
        {
            hidePlayerIcons = ES2.Load<bool>("hidePlayerIcons");
            mainMenu.ui.playerIcons.fillCenter = hidePlayerIcons;
        }
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    public void Initialize()
    {
        GameSettings_2m.ChangeDriveSuccess(false);
        multiplayer = false;
        time = GameSettings_2m.GetTime();
        ui.clock.text = ClockText();
        ui.tipText.text = GameTips_2m.GetGameTip();
        timeouts = GameSettings_2m.GetTimeouts();
        // Exactly three slots are drawn. With 2 timeouts, images 0 and 1 are filled and image 2 is
        // empty; any value above 3 fills all three.
        for(int i = 0; i < 3; i++)
        {
            if(i < timeouts)
            {
                ui.timeouts[i].fillCenter = true;
            }
            else
            {
                ui.timeouts[i].fillCenter = false;
            }
        }

        yard = GameSettings_2m.GetStartingYard();
        
        // Random.Range with ints excludes the maximum, so the opponent has 14, 21, 28 or 35 and
        // the user trails by 4 or 5. A touchdown's six points then puts the user ahead by 1 or 2.
        homeScore = Random.Range(2, 6) * 7;
        awayScore = homeScore - Random.Range(4, 6);
        // awayScore is the user's score and homeScore the opponent's, as the text fields they feed
        // show.
        ui.userScore.text = awayScore.ToString();
        ui.oppScore.text = homeScore.ToString();
        Debug.Log("The score is " + awayScore + " to " + homeScore);

        firstDownYard = yard + 9.144f;// 10 yards in meters
        yardsToGo = CalculateYardsToGo();

        runClock = false;
        playClock = 40;
        runPlayClock = false;
        down = 1;
        routeDepth = 0;

        drive = new Drive();
        // Assigning playStatus invokes PlayStatusChanged directly, so a handler must be subscribed
        // before Initialize runs.
        playStatus = (int)PlayStatus.PRESNAP;

        TeamManager_2m.instance.PrepareCpuDefense();
        TeamManager_2m.instance.PrepareOffense();

        gameCamera.enabled = true;
        ui.canvas.enabled = true;
        audioListener.enabled = true;
        SoundManager_2m.instance.StartCrowdNoise();
        activeGame = true;
        // SetupPlay has to run before the loop below. It places the ball first, and the players
        // are then positioned from their stored offsets around that new ball position.
        SetupPlay();

        for(int i = 0; i < 11; i++)
        {
            Offensive_Player[i].info.NewGame();
            Defensive_Player[i].info.NewGame();
            Offensive_Player[i].player.transform.position = football.TransformPoint(offInitPos[i]);
            Defensive_Player[i].player.transform.position = football.TransformPoint(defInitPos[i]);
        }
        playerControls.Initialize();

        achieved = new Achieved();
        CheckAchievements();
    }

    void CheckAchievements()
    {
    }

    /// <summary>
    /// Sets clock and field state only: two minutes (2:00), no timeouts, and the ball at -27.432 m.
    /// SetupPlay would show that spot as the own 20 (27.432 × 1.09361 ≈ 30, and 50 − 30 = 20). It
    /// does not enable the camera, canvas or audio and does not start a play.
    /// </summary>
    public void InitializeMultiplayer()
    {
        time = 120;
        timeouts = 0;
        yard = -27.432f;
        awayScore = 0;
        homeScore = 0;
        multiplayer = true;
        firstDownYard = yard + 9.144f;// 10 yards in meters
        yardsToGo = CalculateYardsToGo();

        runClock = false;
        playClock = 40;
        runPlayClock = false;
        down = 1;
        playStatus = 0;
    }

    public bool GetActiveGame() { return activeGame; }
    public bool GetMultiplayer() { return multiplayer; }
    public int GetTime() { return time; }
    public int GetHomeScore() { return homeScore; }
    public int GetAwayScore() { return awayScore; }
    public int GetTimeouts() { return timeouts; }
    public float GetYard() { return yard; }
    public float GetFirstDownYard() { return firstDownYard; }
    public int GetDown() { return down; }
    public string GetYardsToGo() { return yardsToGo; }
    public int GetPlayClock() { return playClock; }
    public int GetPlayStatus() { return playStatus; }

    void SetupPlay()
    {
        // The ball goes at x 0 and height 1 on the current yard line.
        Vector3 initPos = Vector3.zero;
        initPos.x = 0;
        initPos.y = 1;
        initPos.z = yard;
        ballManager.PlaceBall(initPos);

        yardsToGo = CalculateYardsToGo();
        // down is 1 to 4 here. Any other value leaves the previous down text in place.
        switch (down)
        {
            case 1:
                ui.downInfo.text = string.Format("1st & {0}", yardsToGo);
                break;
            case 2:
                ui.downInfo.text = string.Format("2nd & {0}", yardsToGo);
                break;
            case 3:
                ui.downInfo.text = string.Format("3rd & {0}", yardsToGo);
                break;
            case 4:
                ui.downInfo.text = string.Format("4th & {0}", yardsToGo);
                break;
        }

        // Converts meters to yards and counts from midfield. Yard -27.432 gives 30, so the ball is
        // at the 20; yard 45 gives 49.21, rounded to 49, so the 1.
        float ballAt = Mathf.Abs(yard * 1.09361f);
        ballAt = 50 - Mathf.RoundToInt(ballAt);
        // A ball within about half a yard of a goal line rounds to 0 and is shown as the 1. For
        // example, yard 45.5 gives 49.76, which rounds to 50. The sign of yard picks the own or
        // opponent side.
        if(ballAt == 0)
        {
            ui.ballAtTitle.text = (yard < 0) ? "Inside Own" : "Inside Opponent";
            ui.ballAtInfo.text = "1";
        }
        else
        {
            ui.ballAtInfo.text = ballAt.ToString();
            // A yard near 0 gives 50, shown as "At The" 50 with no side.
            if (ballAt == 50)
            {
                ui.ballAtTitle.text = "At The";
            }
            else
            {
                ui.ballAtTitle.text = (yard < 0) ? "At Own" : "At Opponent";
            }
        }

        // Both lines are redrawn at the new spots. The note on UpdateFirstDownLine explains why
        // both calls are needed.
        UpdateLOSLine(true);
        UpdateFirstDownLine(true);
        // Going back to PRESNAP raises PlayStatusChanged. Because the status is not BALL_LIVE,
        // both clocks are left as they are.
        ChangePlayStatus((int)PlayStatus.PRESNAP);
        // A new defense is drawn before every snap.
        DP_Random();
    }

    /// <summary>
    /// Result codes: 0, 1 and 2 are ordinary plays, 3 is a touchdown, 4 an interception and 5 a
    /// safety. ClockRunning passes -1 when time expires before a snap; that matches no case, but it
    /// still counts a play and ends the game because time is not above 0.
    /// </summary>
    public void EndPlay(int result)
    {
        drive.plays++;
        switch (result)
        {
            // Case 0 leaves yard unchanged, so the down advances from the same spot. In single
            // player it also stops the clock.
            case 0:
                CheckFirstDown();
                if (runClock && !multiplayer)
                {
                    RunClock(false);
                }
                break;
            case 1:
                // UpdateStats must run before yard is overwritten, because it measures the gain as
                // forward progress minus the old yard.
                UpdateStats(result);
                yard = ballManager.GetForwardProgress();
                CheckFirstDown();
                // Case 1 keeps the game clock running and starts it if it was stopped. Case 2
                // below stops it in single player instead.
                if(!runClock)
                {
                    RunClock(true);
                }
                break;
            case 2:
                UpdateStats(result);
                yard = ballManager.GetForwardProgress();
                CheckFirstDown();
                if (runClock && !multiplayer)
                {
                    RunClock(false);
                }
                break;
            case 3://Touchdown
                // CheckFirstDown is not called for a touchdown, so the third or fourth down
                // conversion and the first down are counted here directly.
                if(down == 3)
                {
                    drive.thirdAttempts++;
                    drive.thirdConversions++;
                }
                else if(down == 4)
                {
                    drive.fourthAttempts++;
                    drive.fourthConversions++;
                }

                drive.firstDowns++;
                // drive.plays was already incremented at the top, so 1 means the score came on the
                // drive's first play.
                if (drive.plays == 1 && !achieved.QuickStrike) { achieved.QuickStrike = true; }
                if (drive.plays >= 12 && !achieved.Methodical) { achieved.Methodical = true; }
                // Balanced also holds when both counts are 0.
                if (drive.passAttempts == drive.rushAttempts && !achieved.Balanced) { achieved.Balanced = true; }
                if (drive.passAttempts == 0 && !achieved.ThrowOutThePlaybook) { achieved.ThrowOutThePlaybook = true; }
                if (drive.passAttempts >= 8 && drive.rushAttempts == 0 && !achieved.NoRoads) { achieved.NoRoads = true; }
                // Epic needs the touchdown on fourth down with the clock already at or below 0.
                if (down == 4 && time <= 0 && !achieved.Epic) { achieved.Epic = true; }

                audioSource.PlayOneShot(SoundManager_2m.instance.crowdCheer);
                UpdateStats(result);

                // Only the label shows the six points; awayScore itself keeps the value set in
                // Initialize.
                ui.userScore.text = (awayScore + 6).ToString();

                RunClock(false);
                GameSettings_2m.ChangeDriveSuccess(true);
                break;
            case 4://Interception
                // An interception counts a failed third or fourth down attempt, but it changes
                // neither the stats nor yard.
                if (down == 3)
                {
                    drive.thirdAttempts += 1;
                }
                else if (down == 4)
                {
                    drive.fourthAttempts += 1;
                }
                audioSource.PlayOneShot(SoundManager_2m.instance.crowdCheer);
                RunClock(false);
                Debug.Log("Interception");
                break;
            case 5://Safety
                if (down == 3)
                {
                    drive.thirdAttempts += 1;
                }
                else if (down == 4)
                {
                    drive.fourthAttempts += 1;
                }
                audioSource.PlayOneShot(SoundManager_2m.instance.crowdCheer);
                UpdateStats(result);

                RunClock(false);
                Debug.Log("Safety");
                break;
        }

        // These run after every result, so each flag is set on the play that brings the count to
        // exactly 3 third-down or 2 fourth-down conversions. Once set, the flag stays set.
        if(drive.thirdConversions == 3 && !achieved.StayOnTheField) { achieved.StayOnTheField = true; }
        if(drive.fourthConversions == 2 && !achieved.NailBiter) { achieved.NailBiter = true; }

        // Status 3 marks the play as over. It is not BALL_LIVE, so ChangePlayStatus leaves the
        // clocks alone.
        ChangePlayStatus(3);
        for(int i = 0; i < 11; i++)
        {
            Offensive_Player[i].info.target = null;
            Defensive_Player[i].info.target = null;
        }
        
        // Play goes on only for results below 3, with down at most 4 and time left. A touchdown,
        // interception, safety, expired clock or a fourth-down miss that makes down 5 takes the
        // ending path.
        if(result < 3 && down <= 4 && time > 0)
        {
            // The guard keeps a second PlayClockRunning from starting while one is still active.
            if(!runPlayClock)
            {
                RunPlayClock(true);
            }
            StartCoroutine(EndingPlay(false, result));
        }
        else
        {
            StartCoroutine(EndingPlay(true, result));
        }
    }

    void UpdateStats(int result)
    {
        float prog = 0;
        // Forward progress is clamped to ±45.72 m before the gain is measured. Yard 40 with
        // progress 50 counts 5.72 m, and a spot behind -45.72 counts only the distance to -45.72.
        if(ballManager.GetForwardProgress() > 45.72f)
        {
            prog = (45.72f - yard);
        }
        else if (ballManager.GetForwardProgress() < -45.72f)
        {
            prog = -45.72f - yard;
        }
        else
        {
            prog = ballManager.GetForwardProgress() - yard;
        }

        drive.yards += prog;
        // On a thrown ball the current ball owner is credited as receiver and Offensive_Player[0]
        // as passer, both with the same gain.
        if (ballManager.GetWasThrown())
        {
            ballManager.GetBallOwnerInfo().playerStatistics.receivingYards += prog;
            ballManager.GetBallOwnerInfo().playerStatistics.UpdateReceivingLong(prog);
            Offensive_Player[0].info.playerStatistics.passYards += prog;
            Offensive_Player[0].info.playerStatistics.UpdatePassLong(prog);
            // The gain is converted to yards and rounded. About 54.86 m or more gives 60 and sets
            // BombsAway.
            if(Mathf.RoundToInt(prog * 1.0936133f) >= 60 && !achieved.BombsAway)
            {
                achieved.BombsAway = true;
            }
        }
        else
        {
            // A play that was not thrown and has no runner is treated as a sack of the ball owner.
            // Out of bounds behind the line there is no tackler, and no defender is credited.
            if (!ballManager.HaveRunner())//Sack
            {
                ballManager.GetBallOwnerInfo().playerStatistics.timesSacked++;
                if (ballManager.GetBallOwnerInfo().tackledBy != null)
                    ballManager.GetBallOwnerInfo().tackledBy.playerStatistics.sacks++;
            }
            else
            {
                // Rushing yards go negative when the runner is stopped behind the old yard.
                ballManager.GetBallOwnerInfo().playerStatistics.rushingYards += prog;
                ballManager.GetBallOwnerInfo().playerStatistics.UpdateRushingLong(prog);
            }
        }
    }

    IEnumerator EndingPlay(bool end, int result)
    {
        // Waits one frame before stopping the players.
        yield return null;
        // ClockRunning can leave time at -1. Clamping here means the checks below and the final
        // clock state see 0.
        if (time < 0) time = 0;
        for (int i = 0; i < 11; i++)
        {
            if (end)
            {
                // Routes are reset only when the game is ending; otherwise they are just
                // destroyed.
                Offensive_Player[i].info.ResetRoute(true, false);
            }
            Offensive_Player[i].info.DestroyRoutes();
            Offensive_Player[i].info.StopMovement();
            Defensive_Player[i].info.StopMovement();
        }
        // About three seconds of waits follow (0.5, 0.5, 0.5, then 1.5) across the whistle, the
        // transition and the next setup.
        yield return Yielders.Get(0.5f);
        if (end)
        {
            audioSource.PlayOneShot(SoundManager_2m.instance.whistleMultiple);
        }
        else
        {
            // Results 0 and 2 get the long whistle and every other result the short one. An ending
            // game gets the multiple whistle instead.
            if (result == 0 || result == 2)
            {
                audioSource.PlayOneShot(SoundManager_2m.instance.whistleLong);
            }
            else
            {
                audioSource.PlayOneShot(SoundManager_2m.instance.whistleShort);
            }
        }
        yield return Yielders.Get(0.5f);
        // The ball has no owner from here until the next play assigns one.
        ballManager.ChangeBallerOwner(null);

        audioSource.PlayOneShot(SoundManager_2m.instance.transition1);
        overlay.DoTransition(result, end);
        yield return Yielders.Get(0.5f);
        audioSource.PlayOneShot(SoundManager_2m.instance.transition2);

        yield return Yielders.Get(1.5f);
        // A full collection runs between plays while the transition is playing.
        System.GC.Collect();
        // Time that ran out during the transition ends the game too.
        if (!end && time > 0)
        {
            SetupPlay();
        }
        else
        {
            // Teardown turns off what Initialize turned on: camera, canvas, listener and crowd
            // noise. Setting activeGame to false also ends any running ClockBlink loop.
            playStatus = 0;
            activeGame = false;
            gameCamera.enabled = false;
            ui.canvas.enabled = false;
            audioListener.enabled = false;
            audioSource.Stop();
            SoundManager_2m.instance.StopCrowdNoise();
            adManager.ShowAdEndGame();
            // Both calls are needed to stop both lines, because each one hides the other
            // function's line.
            UpdateFirstDownLine(false);
            UpdateLOSLine(false);
        }
    }

    /// <summary>
    /// Callers check runClock before passing true. The ClockRunning still waiting its second is
    /// stopped first, so only one clock counts at a time.
    /// </summary>
    public void RunClock(bool running)
    {
        runClock = running;
        // StopCoroutine ends the old loop at its wait, so the end-of-time check after its loop
        // does not run for a clock that was switched off.
        if (clockRunning != null) StopCoroutine(clockRunning);
        if (runClock)
        {
            clockRunning = StartCoroutine(ClockRunning());
        }
    }

    IEnumerator ClockRunning()
    {
        // time is decremented before the check, so it can end at -1. In that case the clock text
        // is not redrawn and the drive time is not counted.
        while (runClock)
        {
            time--;
            if (time < 0)
            {
                break;
            }
            drive.time++;
            ui.clock.text = ClockText();
            // ClockBlink starts once when the clock reaches 10 and keeps blinking until activeGame
            // is false, even while the clock is stopped.
            if(time == 10)
            {
                StartCoroutine(ClockBlink());
            }
            yield return Yielders.Get(1f);
        }
        // Time running out before a snap ends the game at once through EndPlay(-1). During a live
        // play, the game instead ends when that play's EndPlay sees time not above 0.
        if(time <= 0 && playStatus == (int)PlayStatus.PRESNAP)
        {
            EndPlay(-1);
        }
    }

    IEnumerator ClockBlink()
    {
        while(activeGame)
        {
            ui.clock.faceColor = Color.red;
            yield return Yielders.Get(0.5f);
            ui.clock.faceColor = Color.white;
            yield return Yielders.Get(0.5f);
        }
        ui.clock.faceColor = Color.white;
    }

    /// <summary>
    /// For example, time 125 gives 2 and 5, shown as 2:05. time is an int, so time / 60 is already
    /// whole. Also refreshes the minutes and seconds fields.
    /// </summary>
    public string ClockText()
    {
        minutes = Mathf.FloorToInt(time / 60);
        seconds = Mathf.FloorToInt(time - minutes * 60);
        return string.Format("{0:0}:{1:00}", minutes, seconds);
    }

    /// <summary>
    /// Passing false only clears the flag; a running PlayClockRunning sees it after its current
    /// one-second wait and exits. Passing true restarts the count at 40 and starts a new coroutine
    /// each time.
    /// </summary>
    public void RunPlayClock(bool running)
    {
        runPlayClock = running;
        if (runPlayClock)
        {
            playClock = 40;
            StartCoroutine(PlayClockRunning());
        }
    }

    IEnumerator PlayClockRunning()
    {
        while (runPlayClock)
        {
            // The play clock counts down from the 40 that RunPlayClock sets, and stops at 0.
            playClock--;
            // Reaching 0 takes 39 one-second waits. The value is read in this class only through
            // GetPlayClock.
            if (playClock == 0)
            {
                break;
            }
            yield return Yielders.Get(1f);
        }
    }

    /// <summary>
    /// Works only in single player, outside a live play, and while the game clock runs; otherwise
    /// the call does nothing.
    /// </summary>
    public void CallTimeout()
    {
        if (multiplayer) return;
        if (GetPlayStatus() == (int)PlayStatus.BALL_LIVE) return;

        if (runClock)
        {
            if (timeouts > 0)
            {
                // Empties the highest filled image. With 3 timeouts, index 2 goes empty and 2
                // remain.
                ui.timeouts[timeouts - 1].fillCenter = false;
                timeouts--;
                RunClock(false);
                Debug.Log("Timeout");
                audioSource.PlayOneShot(SoundManager_2m.instance.whistleLong);
            }
        }
    }

    /// <summary>
    /// Switching to BALL_LIVE stops the play clock and starts the game clock if it is stopped.
    /// Other values only set the status and raise the event.
    /// </summary>
    public void ChangePlayStatus(int status)
    {
        if (status >= 0 || status <= 3)
        {
            playStatus = status;
            if(playStatus == (int)PlayStatus.BALL_LIVE)
            {
                RunPlayClock(false);
                if (!runClock)
                {
                    RunClock(true);
                }
            }
        }
        Debug.Log("Playstatus: " + playStatus);
    }

    void CheckFirstDown()
    {
        // The ball must pass the marker strictly; stopping exactly on firstDownYard counts as
        // short.
        if (yard > firstDownYard)//1st down
        {
            switch (down)
            {
                case 3:
                    drive.thirdAttempts++;
                    drive.thirdConversions++;
                    break;
                case 4:
                    drive.fourthAttempts++;
                    drive.fourthConversions++;
                    break;
            }

            drive.firstDowns++;
            down = 1;
            // For example, yard 40 gives 49.144, which is capped to 45.72, so CalculateYardsToGo
            // shows Goal.
            firstDownYard = yard + 9.144f;
            if(firstDownYard > 45.72f)
            {
                firstDownYard = 45.72f;
            }
        }
        else//Increment down
        {
            switch (down)
            {
                case 3:
                    drive.thirdAttempts++;
                    break;
                case 4:
                    drive.fourthAttempts++;
                    break;
            }

            down++;
            if (down > 4)
            {
                // A fourth-down miss makes down 5 and sets status 0. EndPlay then overwrites the
                // status with 3 and ends the game because down is above 4.
                playStatus = 0;
                return;
            }
        }
    }

    string CalculateYardsToGo()
    {
        // Exact equality with 45.72 works because CheckFirstDown assigns that same constant when
        // it caps.
        if (firstDownYard == 45.72f)
        {
            return "Goal";
        }
        else
        {
            float distance = Mathf.Abs(firstDownYard - yard);
            // For example, 9.144 m gives 10. Anything under about 0.457 m rounds to 0 and reads
            // Inches.
            int yds = Mathf.RoundToInt(distance * 1.09361f);
            if (yds == 0)
            {
                return "Inches";
            }
            else
            {
                return yds.ToString();
            }
        }
    }


    /// <summary>
    /// Showing places only the first-down line but switches the scrimmage line on; hiding stops the
    /// scrimmage line, not this one. UpdateLOSLine does the mirror image, so SetupPlay and
    /// EndingPlay each call both.
    /// </summary>
    void UpdateFirstDownLine(bool show)
    {
        if (show)
        {
            if (!losLine.active)
            {
                losLine.active = true;
            }
            // Endpoints at ±24.384 m span 48.768 m, which is 53 1/3 yards, 5 cm above the ground.
            Vector3[] linePoints = new Vector3[]
            {
                new Vector3(-24.384f, .05f, firstDownYard),
                new Vector3(24.384f, .05f, firstDownYard),
            };
            firstDownLine.Resize(linePoints);
            firstDownLine.depth = -1;
            firstDownLine.Draw3DAuto();
        }
        else
        {
            losLine.StopDrawing3DAuto();
            losLine.active = false;
        }
    }

    void UpdateLOSLine(bool show)
    {
        if (show)
        {
            if(!firstDownLine.active)
            {
                firstDownLine.active = true;
            }
            // Same span as the first-down line, placed on the current yard.
            Vector3[] linePoints = new Vector3[]
            {
                new Vector3(-24.384f, .05f, yard),
                new Vector3(24.384f, .05f, yard),
            };
            losLine.Resize(linePoints);
            losLine.depth = -1;
            losLine.Draw3DAuto();
        }
        else
        {
            firstDownLine.StopDrawing3DAuto();
            firstDownLine.active = false;
        }
    }

    #region Defenses
    void DP_Random()
    {
        int playRange = 4;
        // Random.Range with ints excludes playRange, so EASY picks from cases 0-3, NORMAL and HARD
        // from 0-7, and LEGACY from all ten. A difficulty not listed here keeps 4.
        switch (GameSettings_2m.GetDifficulty())
        {
            case (int)GameSettings_2m.Difficulty.EASY:
                playRange = 4;
                break;
            case (int)GameSettings_2m.Difficulty.NORMAL://DEFAULT
                playRange = 8;
                break;
            case (int)GameSettings_2m.Difficulty.HARD:
                playRange = 8;
                break;
            case (int)GameSettings_2m.Difficulty.LEGACY:
                playRange = 10;
                break;
        }
        int defPlay = Random.Range(0, playRange);
        switch (defPlay)
        {
            case 0:
                DP_Cover2_Man();
                break;
            case 1:
                DP_SSBlitz_Man();
                break;
            case 2:
                DP_Cover2_Zone();
                break;
            case 3:
                DP_Tampa2_Zone();
                break;
            case 4:
                DP_MLB_Blitz();
                break;
            case 5:
                DP_OLB_Blitz();
                break;
            case 6:
                DP_LB_Blitz();
                break;
            case 7:
                DP_CB3_Blitz();
                break;
            case 8:
                DP_Cover3_Zone();
                break;
            case 9:
                DP_Cover4_Zone();
                break;
        }
    }

    /// <summary>
    /// In every defense below, players 0-3 get the (true, Offensive_Player[0]) assignment; the
    /// plays differ only in players 4-10.
    /// </summary>
    void DP_Cover2_Man()
    {
        Defensive_Player[0].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[1].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[2].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[3].info.AI_DefensiveAssignment(true, Offensive_Player[0]);//DL

        Defensive_Player[4].info.AI_DefensiveAssignment(false, Offensive_Player[4]);//RB
        Defensive_Player[5].info.AI_DefensiveAssignment(false, Offensive_Player[5]);//TE
        Defensive_Player[6].info.AI_DefensiveAssignment(false, Offensive_Player[1]);//WR1
        Defensive_Player[7].info.AI_DefensiveAssignment(false, Offensive_Player[2]);//WR2
        Defensive_Player[8].info.AI_DefensiveAssignment(false, Offensive_Player[3]);//WR3
        
        Defensive_Player[9].info.AI_DefensiveAssignment(1, 2, true);
        Defensive_Player[10].info.AI_DefensiveAssignment(0, 2, true);
    }

    void DP_SSBlitz_Man()
    {
        Defensive_Player[0].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[1].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[2].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[3].info.AI_DefensiveAssignment(true, Offensive_Player[0]);//DL

        Defensive_Player[4].info.AI_DefensiveAssignment(false, Offensive_Player[4]);//RB
        Defensive_Player[5].info.AI_DefensiveAssignment(false, Offensive_Player[5]);//TE
        Defensive_Player[6].info.AI_DefensiveAssignment(false, Offensive_Player[1]);//WR1
        Defensive_Player[7].info.AI_DefensiveAssignment(false, Offensive_Player[2]);//WR2
        Defensive_Player[8].info.AI_DefensiveAssignment(false, Offensive_Player[3]);//WR3

        // Differs from DP_Cover2_Man in player 9, who joins the front four's assignment, and in
        // player 10, who gets (0, 1, true) instead of (0, 2, true).
        Defensive_Player[9].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[10].info.AI_DefensiveAssignment(0, 1, true);
    }
    

    void DP_Cover2_Zone()
    {
        Defensive_Player[0].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[1].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[2].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[3].info.AI_DefensiveAssignment(true, Offensive_Player[0]);//DL

        // Same front four and players 9 and 10 as DP_Cover2_Man, but players 4-8 use the (int,
        // int, bool) form with second argument 5 and first arguments 2, 3, 4, 0, 1.
        Defensive_Player[4].info.AI_DefensiveAssignment(2, 5, false);
        Defensive_Player[5].info.AI_DefensiveAssignment(3, 5, false);
        Defensive_Player[6].info.AI_DefensiveAssignment(4, 5, false);
        Defensive_Player[7].info.AI_DefensiveAssignment(0, 5, false);
        Defensive_Player[8].info.AI_DefensiveAssignment(1, 5, false);

        Defensive_Player[9].info.AI_DefensiveAssignment(1, 2, true);
        Defensive_Player[10].info.AI_DefensiveAssignment(0, 2, true);
    }

    void DP_Tampa2_Zone()
    {
        Defensive_Player[0].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[1].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[2].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[3].info.AI_DefensiveAssignment(true, Offensive_Player[0]);//DL

        Defensive_Player[4].info.AI_DefensiveAssignment(1, 3, true);
        Defensive_Player[5].info.AI_DefensiveAssignment(2, 4, false);
        Defensive_Player[6].info.AI_DefensiveAssignment(3, 4, false);
        Defensive_Player[7].info.AI_DefensiveAssignment(0, 4, false);
        Defensive_Player[8].info.AI_DefensiveAssignment(1, 4, false);

        Defensive_Player[9].info.AI_DefensiveAssignment(2, 3, true);
        Defensive_Player[10].info.AI_DefensiveAssignment(0, 3, true);
    }

    //______________BLITZES______________

    void DP_MLB_Blitz()
    {
        Defensive_Player[0].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[1].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[2].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[3].info.AI_DefensiveAssignment(true, Offensive_Player[0]);//DL
        // Player 4 joins the front four, so five players take (true, Offensive_Player[0]). Player
        // 5 covers offensive player 4 and player 9 covers offensive player 5.
        Defensive_Player[4].info.AI_DefensiveAssignment(true, Offensive_Player[0]);

        Defensive_Player[5].info.AI_DefensiveAssignment(false, Offensive_Player[4]);//RB
        Defensive_Player[6].info.AI_DefensiveAssignment(false, Offensive_Player[1]);//WR1
        Defensive_Player[7].info.AI_DefensiveAssignment(false, Offensive_Player[2]);//WR2
        Defensive_Player[8].info.AI_DefensiveAssignment(false, Offensive_Player[3]);//WR3
        Defensive_Player[9].info.AI_DefensiveAssignment(false, Offensive_Player[5]);//TE

        Defensive_Player[10].info.AI_DefensiveAssignment(0, 1, true);
    }

    void DP_OLB_Blitz()
    {
        Defensive_Player[0].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[1].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[2].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[3].info.AI_DefensiveAssignment(true, Offensive_Player[0]);//DL

        Defensive_Player[4].info.AI_DefensiveAssignment(false, Offensive_Player[4]);//RB
        // Same as DP_MLB_Blitz except that player 5 joins the front four and player 4 covers
        // offensive player 4.
        Defensive_Player[5].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[6].info.AI_DefensiveAssignment(false, Offensive_Player[1]);//WR1
        Defensive_Player[7].info.AI_DefensiveAssignment(false, Offensive_Player[2]);//WR2
        Defensive_Player[8].info.AI_DefensiveAssignment(false, Offensive_Player[3]);//WR3
        Defensive_Player[9].info.AI_DefensiveAssignment(false, Offensive_Player[5]);//TE

        Defensive_Player[10].info.AI_DefensiveAssignment(0, 1, true);
    }

    void DP_LB_Blitz()
    {
        Defensive_Player[0].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[1].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[2].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[3].info.AI_DefensiveAssignment(true, Offensive_Player[0]);//DL

        // Six players take (true, Offensive_Player[0]) and the other five each match one of
        // offensive players 1 to 5, so no (int, int, bool) assignment is used.
        Defensive_Player[4].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[5].info.AI_DefensiveAssignment(true, Offensive_Player[0]);//LB

        Defensive_Player[6].info.AI_DefensiveAssignment(false, Offensive_Player[1]);//WR1
        Defensive_Player[7].info.AI_DefensiveAssignment(false, Offensive_Player[2]);//WR2
        Defensive_Player[8].info.AI_DefensiveAssignment(false, Offensive_Player[3]);//WR3
        Defensive_Player[9].info.AI_DefensiveAssignment(false, Offensive_Player[4]);//RB
        Defensive_Player[10].info.AI_DefensiveAssignment(false, Offensive_Player[5]);//TE
    }

    void DP_CB3_Blitz()
    {
        Defensive_Player[0].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[1].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[2].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[3].info.AI_DefensiveAssignment(true, Offensive_Player[0]);//DL

        Defensive_Player[4].info.AI_DefensiveAssignment(false, Offensive_Player[4]);//RB
        Defensive_Player[5].info.AI_DefensiveAssignment(false, Offensive_Player[5]);//TE
        Defensive_Player[6].info.AI_DefensiveAssignment(false, Offensive_Player[1]);//WR1
        Defensive_Player[7].info.AI_DefensiveAssignment(false, Offensive_Player[2]);//WR2
        // Player 8 joins the front four, and player 10 takes offensive player 3 in his place.
        Defensive_Player[8].info.AI_DefensiveAssignment(true, Offensive_Player[0]);

        Defensive_Player[9].info.AI_DefensiveAssignment(0, 1, true);
        Defensive_Player[10].info.AI_DefensiveAssignment(false, Offensive_Player[3]);//WR3
    }

    void DP_Cover3_Zone()
    {
        Defensive_Player[0].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[1].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[2].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[3].info.AI_DefensiveAssignment(true, Offensive_Player[0]);//DL

        // After the front four, every player uses the (int, int, bool) form, with second arguments
        // 4 or 3.
        Defensive_Player[4].info.AI_DefensiveAssignment(1, 4, false);
        Defensive_Player[5].info.AI_DefensiveAssignment(2, 4, false);
        Defensive_Player[6].info.AI_DefensiveAssignment(2, 3, true);
        Defensive_Player[7].info.AI_DefensiveAssignment(0, 3, true);

        Defensive_Player[8].info.AI_DefensiveAssignment(0, 4, false);
        Defensive_Player[9].info.AI_DefensiveAssignment(3, 4, false);
        Defensive_Player[10].info.AI_DefensiveAssignment(1, 3, true);
    }

    void DP_Cover4_Zone()
    {
        Defensive_Player[0].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[1].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[2].info.AI_DefensiveAssignment(true, Offensive_Player[0]);
        Defensive_Player[3].info.AI_DefensiveAssignment(true, Offensive_Player[0]);//DL

        // Same shape as DP_Cover3_Zone, with different arguments for players 4-10.
        Defensive_Player[4].info.AI_DefensiveAssignment(1, 3, false);
        Defensive_Player[5].info.AI_DefensiveAssignment(2, 3, false);
        Defensive_Player[6].info.AI_DefensiveAssignment(3, 4, true);
        Defensive_Player[7].info.AI_DefensiveAssignment(0, 4, true);

        Defensive_Player[8].info.AI_DefensiveAssignment(0, 3, false);
        Defensive_Player[9].info.AI_DefensiveAssignment(3, 4, true);
        Defensive_Player[10].info.AI_DefensiveAssignment(1, 4, true);
    }
    #endregion
}
