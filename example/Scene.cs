// The host's part of Unity's scene loading: builds every object the game's scripts find by name or
// reference, fills their inspector fields as the scene's serializer would, wires the UI events the
// scene wires, then lets the engine run Awake/OnEnable and the first frame.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Pathfinding.RVO;
using RootMotion.FinalIK;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the whole scene in code. Build must run before anything reads Named or the scene's
/// objects, because it resets the engine and empties Named first. The static places map is shared
/// state: Menu sets it, Stats swaps it for its own call and then restores it, and the general Fill
/// pass in Build still sees Menu's map.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Layer indices, used as bit masks through 1 &lt;&lt; layer: ground is 1 &lt;&lt; 11 = 2048
    /// and players are 1 &lt;&lt; 9 = 512. Box puts every ground collider on 11, and Player puts
    /// each player on 9.
    /// </summary>
    public const int PlayerLayer = 9, GroundLayer = 11;
    /// <summary>
    /// The game scripts' assembly. Fill, Group and Make use it to tell game types, which resolve to
    /// scene instances or are recursed into, from engine types, which are created fresh.
    /// </summary>
    static readonly Assembly game = typeof(GameManager_2m).Assembly;

    // The 11 slots of each side: offense QB, WR x3, RB, TE, C, LG, LT, RG, RT; defense DT x2, DE x2,
    // LB x2, CB x3, S x2. posIndex is the position type PlayerInfo_2m reads (offense QB 0, WR 1, RB 2,
    // TE 3, C 4, G 5, T 6; defense DT 0, DE 1, LB 2, CB 3, S 4). Spots are metres from the ball.
    static readonly string[] oSlot = { "QB", "WR1", "WR2", "WR3", "RB", "TE", "C", "LG", "LT", "RG", "RT" };
    /// <summary>
    /// These arrays are parallel and indexed by slot 0..10: Build reads oSlot[i], oName[i],
    /// oNumber[i], oPos[i], oX[i] and oZ[i] together. Each array must keep exactly 11 entries in
    /// matching order.
    /// </summary>
    static readonly string[] dSlot = { "DT1", "DT2", "DE1", "DE2", "LB1", "LB2", "CB1", "CB2", "CB3", "S1", "S2" };
    static readonly string[] oName = { "Mason", "Reyes", "Carter", "Lowell", "Hayes", "Brandt", "Okafor", "Novak", "Strand", "Pryor", "Whitfield" };
    static readonly string[] dName = { "Sorensen", "Abbott", "Kimura", "Delgado", "Voss", "Fairley", "Quinn", "Marsh", "Tate", "Holloway", "Reddick" };
    /// <summary>
    /// Jersey parity picks isWhite in Player: QB 12 is even, so true; WR1 11 is odd, so false.
    /// </summary>
    static readonly int[] oNumber = { 12, 11, 84, 17, 28, 88, 62, 66, 71, 64, 76 }, dNumber = { 94, 97, 91, 75, 54, 52, 24, 21, 31, 33, 29 };
    /// <summary>
    /// Each value indexes a row of the matching ratings table. For the RB, slot 4 has oPos 2, so it
    /// gets oRate[2] = {.7, .7, .6, .6, .3}. dPos values run 0..4, one for each of dRate's five
    /// rows.
    /// </summary>
    static readonly int[] oPos = { 0, 1, 1, 1, 2, 3, 4, 5, 6, 5, 6 }, dPos = { 0, 0, 1, 1, 2, 2, 3, 3, 3, 4, 4 };
    /// <summary>
    /// x runs across the field and z along it. The ball starts at the origin, so these are world
    /// positions: the QB stands at (0, -3.6), and every offensive z is negative.
    /// </summary>
    static readonly float[] oX = { 0, -18, 18, -11, 0, 5.2f, 0, -1.6f, -3.2f, 1.6f, 3.2f }, oZ = { -3.6f, -0.9f, -0.9f, -1.5f, -6.5f, -1, -0.8f, -0.9f, -1, -0.9f, -1 };
    /// <summary>
    /// Every defensive z is positive, on the far side of the ball: tackles and ends at 1.2 m,
    /// linebackers at 4.6, corners at 6 and safeties at 13.
    /// </summary>
    static readonly float[] dX = { -0.9f, 0.9f, -4, 4, -3, 3, -18, 18, -11, -8, 8 }, dZ = { 1.2f, 1.2f, 1.2f, 1.2f, 4.6f, 4.6f, 6, 6, 6, 13, 13 };
    // Ratings per position type: speed, acceleration, strength, catching, throw power.
    static readonly float[][] oRate = { new[] { .55f, .55f, .5f, .5f, .75f }, new[] { .75f, .7f, .45f, .75f, .3f }, new[] { .7f, .7f, .6f, .6f, .3f },
        new[] { .6f, .6f, .65f, .65f, .3f }, new[] { .45f, .45f, .75f, .3f, .3f }, new[] { .45f, .45f, .75f, .3f, .3f }, new[] { .45f, .45f, .75f, .3f, .3f } };
    /// <summary>
    /// Five rows, one for each defensive position type 0..4 that dPos uses.
    /// </summary>
    static readonly float[][] dRate = { new[] { .45f, .5f, .75f, .3f, .3f }, new[] { .5f, .5f, .7f, .3f, .3f }, new[] { .6f, .6f, .65f, .45f, .3f },
        new[] { .75f, .7f, .5f, .55f, .3f }, new[] { .7f, .65f, .55f, .55f, .3f } };
    /// <summary>
    /// Menu builds one hidden panel per entry, with windows[i] matching panels[i]. The lowercase
    /// name keys places, so a menu group field with that name gets its UI under the panel's
    /// Rotator.
    /// </summary>
    static readonly string[] panels = { "Welcome", "Play", "Team", "Achievements", "Statistics", "Leaderboards", "Settings" };

    /// <summary>
    /// Objects the scene's buttons reference that no script field holds (windows, sort dropdowns), by name.
    /// </summary>
    public static readonly Dictionary<string, GameObject> Named = new Dictionary<string, GameObject>();

    // Where the filler puts the objects of a nested inspector group (by field name); others get a child of their own.
    static Dictionary<string, Transform> places;

    public static void Build(string saveFolder)
    {
        // Clearing Named here means no object from an earlier build is still reachable by name.
        EngineHost.Reset();
        Named.Clear();
        // This is set before any script component is added, so scripts starting up in this scene
        // read the save folder.
        Application.persistentDataPath = saveFolder;
        // Objects are added between BeginScene and EndScene. The scripts' Awake/OnEnable wait
        // until EndScene, so fields can be wired after AddComponent.
        EngineHost.BeginScene();

        // Several managers share one object. References to them are resolved by type through Find,
        // so which object they sit on does not matter.
        GameObject util = new GameObject("UtilityManager");
        util.AddComponent<UtilityManager_2m>();
        util.AddComponent<UniformManager_2m>();
        util.AddComponent<AccountManager_2m>();
        TeamConfig_2m teamConfig = util.AddComponent<TeamConfig_2m>();
        util.AddComponent<StatsLifetime_2m>();
        util.AddComponent<TeamManager_2m>();
        util.AddComponent<SoundManager_2m>();

        // The field: grass and endzones, and the out-of-bounds ground just below them, all ground (layer 11).
        BoxCollider field = Box("Field", new Vector3(0, -0.5f, 0), new Vector3(48.768f, 1, 91.44f));
        // Each endzone's centre is at z = ±(91.44 / 2 + 9.144 / 2) = ±50.292, flush with the
        // field's ends. Boxes 1 m tall centred at y -0.5 have their top at y 0.
        BoxCollider north = Box("EndzoneN", new Vector3(0, -0.5f, 50.292f), new Vector3(48.768f, 1, 9.144f));
        BoxCollider south = Box("EndzoneS", new Vector3(0, -0.5f, -50.292f), new Vector3(48.768f, 1, 9.144f));
        // Its top is at y -0.01, just under the field, so a downward ray over the field hits the
        // grass first. Past the sidelines it hits this box.
        BoxCollider outside = Box("OutOfBounds", new Vector3(0, -0.51f, 0), new Vector3(200, 1, 200));

        GameObject ball = new GameObject("Football");
        ball.transform.position = new Vector3(0, 0.1f, 0);
        Rigidbody ballBody = ball.AddComponent<Rigidbody>();
        // Starting kinematic means gravity and collisions leave the ball where the scripts put it.
        ballBody.isKinematic = true;
        ball.AddComponent<AudioSource>();
        BallManager_2m ballManager = ball.AddComponent<BallManager_2m>();
        Transform ballChild = Child("Ball", ball.transform, Vector3.zero);
        ballChild.localEulerAngles = new Vector3(0, 90, 0);
        ballManager.ballCollider = ballChild.gameObject.AddComponent<CapsuleCollider>();
        ballManager.ballCollider.radius = 0.15f;
        // With height equal to twice the radius, the capsule is a 0.3 m sphere.
        ballManager.ballCollider.height = 0.3f;
        ballManager.ballChild = ballChild;
        // The endzone colliders are also the ground that controls.objects lists.
        ballManager.EndzoneN = north;
        ballManager.EndzoneS = south;

        // The game camera rides on the guide that PlayerControls_2m moves; Camera_Game holds the match scripts.
        Transform guide = new GameObject("CameraGuide").transform;
        // The camera starts 13 m up and 45 m behind the ball on the offense's side, pitched 30
        // degrees down by its child.
        guide.position = new Vector3(0, 13, -45);
        Transform camGame = Child("Camera_Game", guide, Vector3.zero);
        camGame.localEulerAngles = new Vector3(30, 0, 0);
        Camera gameCamera = camGame.gameObject.AddComponent<Camera>();
        // Host's Visible counts texts that have no canvas or camera above them only while this
        // camera is enabled, so field texts stay unseen in the menu.
        gameCamera.enabled = false;
        // At startup only the menu object's AudioListener is enabled.
        camGame.gameObject.AddComponent<AudioListener>().enabled = false;
        camGame.gameObject.AddComponent<AudioSource>();
        GameManager_2m gm = camGame.gameObject.AddComponent<GameManager_2m>();
        PlayerControls_2m controls = camGame.gameObject.AddComponent<PlayerControls_2m>();
        gm.football = ball.transform;
        gm.gameCamera = gameCamera;
        gm.routeCamera = Child("Camera_Route", camGame, Vector3.zero).gameObject.AddComponent<Camera>();
        gm.ui.canvas = Child("GameUI", camGame, Vector3.zero).gameObject.AddComponent<Canvas>();
        // The match HUD is hidden until the scripts enable its canvas.
        gm.ui.canvas.enabled = false;
        // The three entries start null, and Fill's array pass creates an object for each one,
        // keeping the length 3.
        gm.ui.timeouts = new Image[3];
        // Setting these before Fill means Fill finds them non-null and leaves them.
        gm.ui.userName = Text("userName", gm.ui.canvas.transform, "You").GetComponent<TextMeshProUGUI>();
        gm.ui.oppName = Text("oppName", gm.ui.canvas.transform, "CPU").GetComponent<TextMeshProUGUI>();
        for (int i = 0; i < 11; i++)
        {
            // Writes into GameManager_2m's existing arrays. Group excludes GameManager_2m.Player,
            // so Fill never rebuilds these slots.
            gm.Offensive_Player[i] = Slot(Player(oSlot[i], oName[i], true, oPos[i], oNumber[i], oRate[oPos[i]], new Vector3(oX[i], 0, oZ[i]), gm, ballManager));
            gm.Defensive_Player[i] = Slot(Player(dSlot[i], dName[i], false, dPos[i], dNumber[i], dRate[dPos[i]], new Vector3(dX[i], 0, dZ[i]), gm, ballManager));
        }
        // z -300 is past the 200 m OutOfBounds box, which spans -100..100, so the preview stands
        // on no ground collider.
        teamConfig.previewPlayer = Player("PreviewPlayer", oName[0], true, 0, oNumber[0], oRate[0], new Vector3(0, 0, -300), gm, ballManager);
        teamConfig.previewPlayer.preview = true;

        controls.cameraGuide = guide;
        controls.gameCamera = gameCamera;
        controls.football = ballBody;
        // Live-play and ground rays test layer 11 only, and pre-play and player rays test layer 9
        // only.
        controls.livePlay_layerMask = controls.ground_layerMask = 1 << GroundLayer;
        controls.prePlay_layerMask = controls.player_layerMask = 1 << PlayerLayer;
        // Built by hand: OutOfBounds is in outOfBounds alone, not in ground.
        controls.objects = new PlayerControls_2m.Objects { ground = new Collider[] { field, north, south }, outOfBounds = new Collider[] { outside }, endzoneNorth = north, endzoneSouth = south };
        // Two null entries each, which Fill's array pass turns into GameObjects named passButton0,
        // passButton1 and so on.
        controls.ui.passButton = new GameObject[2];
        controls.ui.runButton = new GameObject[2];

        GameObject overlayObject = new GameObject("Camera_Overlay");
        controls.overlayCamera = overlayObject.AddComponent<Camera>();
        controls.overlayCamera.enabled = false;
        Overlay_2m overlay = overlayObject.AddComponent<Overlay_2m>();
        Transform transition = Child("Transition", overlayObject.transform, Vector3.zero);
        overlay.transition = transition.gameObject.AddComponent<TextMeshPro>();
        overlay.transitionRenderer = transition.gameObject.AddComponent<MeshRenderer>();
        // With the renderer off, Host's Visible skips the transition text until the scripts switch
        // it on.
        overlay.transitionRenderer.enabled = false;
        transition.gameObject.AddComponent<Animation>();
        overlay.burstFade = Child("BurstFade", overlayObject.transform, Vector3.zero).gameObject.AddComponent<MeshRenderer>();
        overlay.burstFade.enabled = false;
        controls.audibleTMP = Child("Audible", overlayObject.transform, Vector3.zero).gameObject.AddComponent<TextMeshPro>();
        controls.audibleTMP.gameObject.SetActive(false);

        new GameObject("AdManager").AddComponent<AdManager_2m>();
        // Menu and Stats fill themselves with their own places maps, which is why the general pass
        // skips them.
        MainMenu_2m menu = Menu();
        StatsGame_2m stats = Stats();

        GameObject cinema = new GameObject("Camera_Cinema");
        cinema.transform.position = new Vector3(30, 10, 0);
        // Unlike the cameras Make creates, this one is left enabled.
        cinema.AddComponent<Camera>();
        CameraCinema_2m cinemaCam = cinema.AddComponent<CameraCinema_2m>();
        cinemaCam.football = ball.transform;
        cinemaCam.tvCam = cinema.transform;
        new GameObject("JerseyCombine").AddComponent<Combine_2m>();

        // The rest of the inspector fields: every script's references and nested groups.
        foreach (MonoBehaviour script in Object.FindObjectsOfType<MonoBehaviour>())
            if (script.GetType().Assembly == game && !(script is PlayerInfo_2m || script is MainMenu_2m || script is StatsGame_2m))
                Fill(script, script.transform);
        // volumeGrass only exists after Menu's Fill, which creates it active, so it is turned off
        // afterwards.
        menu.volumeGrass.SetActive(false);

        EngineHost.EndScene();
        // One frame runs the scripts' first Update on the finished scene.
        EngineHost.Frame();
    }

    static BoxCollider Box(string name, Vector3 center, Vector3 size)
    {
        GameObject go = new GameObject(name);
        // Every ground box is on layer 11, so the 1 << GroundLayer masks in Build and Player reach
        // them.
        go.layer = GroundLayer;
        go.transform.position = center;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        return box;
    }

    static Transform Child(string name, Transform parent, Vector3 localPosition)
    {
        Transform t = new GameObject(name).transform;
        // Passing false keeps local values, so localPosition is relative to the parent.
        t.SetParent(parent, false);
        t.localPosition = localPosition;
        return t;
    }

    static Transform Path(Transform parent, string path)
    {
        // Always creates a new chain and never looks up existing children:
        // "Armature/Hips/Spine/Spine1/Spine2" makes five nested objects and returns the deepest.
        foreach (string name in path.Split('/'))
            parent = Child(name, parent, Vector3.zero);
        return parent;
    }

    static GameObject Text(string name, Transform parent, string text)
    {
        Transform t = Child(name, parent, Vector3.zero);
        // Callers take the text component through GetComponent on the returned object.
        t.gameObject.AddComponent<RectTransform>();
        t.gameObject.AddComponent<TextMeshProUGUI>().text = text;
        return t.gameObject;
    }

    static T Part<T>(string name, Transform parent, float x, float y) where T : Component
    {
        // The offset is local to the parent: (x, y, 0).
        return Child(name, parent, new Vector3(x, y, 0)).gameObject.AddComponent<T>();
    }

    static GameManager_2m.Player Slot(PlayerInfo_2m info)
    {
        // Reuses the Rigidbody that Player stored in info.rb. The collider is the root's body
        // capsule, the only CapsuleCollider on that object.
        return new GameManager_2m.Player { player = info.gameObject, rb = info.rb, collider = info.GetComponent<CapsuleCollider>(), info = info };
    }

    // A player with the rig PlayerInfo_2m finds: body parts with their detection scripts, IK, RVO, LOD, Animator.
    static PlayerInfo_2m Player(string slot, string name, bool offense, int pos, int number, float[] rate, Vector3 at, GameManager_2m gm, BallManager_2m ball)
    {
        GameObject go = new GameObject(slot);
        go.tag = "Player";
        go.layer = PlayerLayer;
        go.transform.position = at;
        Rigidbody rb = go.AddComponent<Rigidbody>();
        rb.useGravity = false;
        // Players start with physics off: no gravity, kinematic, and every axis frozen.
        rb.isKinematic = true;
        rb.constraints = RigidbodyConstraints.FreezeAll;
        CapsuleCollider body = go.AddComponent<CapsuleCollider>();
        body.radius = 0.4f;
        body.height = 1.8f;
        // Centred at 0.9 with a height of 1.8, the capsule's bottom sits at the feet (y 0) and its
        // top at 1.8 m.
        body.center = new Vector3(0, 0.9f, 0);
        go.AddComponent<AudioSource>();
        go.AddComponent<LODSwitcher>();
        PlayerInfo_2m p = go.AddComponent<PlayerInfo_2m>();
        p.rb = rb;
        p.gameManager = gm;
        p.ballManager = ball;
        p.controller = go.AddComponent<RVOController>();
        p.lookAtIK = go.AddComponent<LookAtIK>();
        p.limbikArmR = go.AddComponent<LimbIK>();
        p.limbikArmL = go.AddComponent<LimbIK>();
        p.rotLimitArmR = go.AddComponent<RotationLimitSpline>();
        p.rotLimitArmL = go.AddComponent<RotationLimitSpline>();
        Transform master = Child("player_master", go.transform, Vector3.zero);
        // The Animator sits on player_master, not on the root, and FallPose finds it with
        // GetComponentInChildren.
        p.anim = master.gameObject.AddComponent<Animator>();
        p.skinMesh = Child("Body", master, Vector3.zero).gameObject.AddComponent<SkinnedMeshRenderer>();
        Transform spine = Path(master, "Armature/Hips/Spine/Spine1/Spine2");
        p.leftHand = Child("LeftHand", Path(spine, "LeftShoulder/LeftArm"), new Vector3(-0.3f, 1.2f, 0.3f));
        p.rightHand = Child("RightHand", Path(spine, "RightShoulder/RightArm"), new Vector3(0.3f, 1.2f, 0.3f));
        // Each hand gets a 0.4 m cube collider at the end of its arm chain.
        p.leftHand.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.4f;
        p.rightHand.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.4f;
        // Elbows, knees and feet hang directly under player_master, outside the Armature chain.
        // The knees start at y 0.5, the height FallPose also uses for standing.
        p.leftElbow = Part<DownDetection_2m>("LeftElbow", master, -0.3f, 1.0f);
        p.rightElbow = Part<DownDetection_2m>("RightElbow", master, 0.3f, 1.0f);
        p.leftKnee = Part<DownDetection_2m>("LeftKnee", master, -0.15f, 0.5f);
        p.rightKnee = Part<DownDetection_2m>("RightKnee", master, 0.15f, 0.5f);
        p.leftFoot = Part<FootDetection_2m>("LeftFoot", master, -0.15f, 0.03f);
        p.rightFoot = Part<FootDetection_2m>("RightFoot", master, 0.15f, 0.03f);
        // Every elbow, knee and foot detector tests only layer 11.
        p.leftElbow.ground_layerMask = p.rightElbow.ground_layerMask = p.leftKnee.ground_layerMask = p.rightKnee.ground_layerMask = 1 << GroundLayer;
        p.leftFoot.ground_layerMask = p.rightFoot.ground_layerMask = 1 << GroundLayer;
        go.AddComponent<FallPose>().knees = new[] { p.leftKnee.transform, p.rightKnee.transform };
        // 2.3 m up is above the 1.8 m capsule. The icon starts inactive.
        p.icon = Child("Icon", go.transform, new Vector3(0, 2.3f, 0)).gameObject.AddComponent<TextMeshPro>();
        p.icon.gameObject.SetActive(false);
        p.offense = offense;
        p.posIndex = pos;
        p.name = name;
        p.jerseyNumber = number;
        // For example, number 62 gives true and 71 gives false.
        p.isWhite = number % 2 == 0;
        // The ratings are read in the table's column order: speed, acceleration, strength,
        // catching, throw power.
        p.speed = rate[0];
        p.acceleration = rate[1];
        p.strength = rate[2];
        p.catching = rate[3];
        p.throwPower = rate[4];
        return p;
    }

    // The main menu: the panels paged by the arrows, the windows it opens, and the UI its groups fill.
    static MainMenu_2m Menu()
    {
        GameObject go = new GameObject("MainMenu");
        Canvas canvas = go.AddComponent<Canvas>();
        go.AddComponent<AudioSource>();
        // This object holds the only AudioListener enabled at startup.
        go.AddComponent<AudioListener>();
        MainMenu_2m menu = go.AddComponent<MainMenu_2m>();
        // The menu's own canvas and its ui group share one Canvas. Because the group holds it,
        // Fill puts the group's UI under this object.
        menu.menuCanvas = menu.ui.canvas = canvas;
        menu.menuCam = new GameObject("Camera_Menu").AddComponent<Camera>();
        menu.ui.windows = new MainMenu_2m.UI.Windows[panels.Length];
        // places is the same dictionary as groups, so each route added below also steers Menu's
        // Fill.
        Dictionary<string, Transform> groups = places = new Dictionary<string, Transform>();
        for (int i = 0; i < panels.Length; i++)
        {
            Transform main = Child(panels[i], go.transform, Vector3.zero);
            Transform rotator = Child("Rotator", main, Vector3.zero);
            Text("Title", rotator, panels[i].ToUpper());
            main.gameObject.SetActive(false);
            menu.ui.windows[i] = new MainMenu_2m.UI.Windows { main = main.gameObject, rotator = rotator.gameObject };
            groups[panels[i].ToLower()] = rotator;
        }
        // A menu group field named customize gets its UI inside the hidden PlayerWindow.
        groups["customize"] = Window("PlayerWindow", go.transform);
        menu.notificationWindow = Window("NotificationWindow", go.transform).gameObject;
        menu.notification = Text("Notification", menu.notificationWindow.transform, "").GetComponent<TextMeshProUGUI>();
        // The sub-windows slide in and out and stay active, built closed as CloseSubWindow leaves them;
        // the team editor is the team one.
        foreach (string sub in new[] { "TeamWindow", "DefenseWindow" })
        {
            RectTransform t = Child(sub, go.transform, Vector3.zero).gameObject.AddComponent<RectTransform>();
            t.localScale = new Vector3(0.3f, 0.3f, 1f);
            // Scaled to 0.3 and pushed 510 units sideways: TeamWindow to the left and
            // DefenseWindow to the right.
            t.offsetMin = t.offsetMax = new Vector2(sub == "TeamWindow" ? -510 : 510, 0);
            Named[sub] = t.gameObject;
        }
        // This assignment runs after the panel loop's groups["team"], so it replaces it.
        groups["team"] = Named["TeamWindow"].transform; // rather than the Team panel
        GameObject announcement = Text("Announcement", go.transform, "");
        announcement.SetActive(false);
        menu._announcement = announcement;

        // Fill only creates what is still null, so the windows and texts built above are kept.
        Fill(menu, go.transform);
        // These lines run after Fill because the fields they touch exist only once Fill has made
        // them.
        menu.ui.connect.text = "Connect Account";
        menu.ui.connected.text = "Connected";
        menu.ui.connected.gameObject.SetActive(false);
        menu.ui.username.gameObject.SetActive(false);
        menu.ui.backPanel.SetActive(false);
        menu.ui.autoSignIn.fillCenter = menu.ui.fieldQuality.fillCenter = menu.ui.playerIcons.fillCenter = false;
        Text("Text", menu.leaderboards.Connect.transform, "Connect an account to see the leaderboards");
        menu.leaderboards.Main.SetActive(false);
        // Host's Set changes a dropdown through its value, which fires onValueChanged. It calls
        // onEndEdit itself for input fields, so these listeners see both.
        menu.customize.skin.options = Options("Black", "White");
        menu.customize.name.onEndEdit.AddListener(s => menu.ChangePlayerName(menu.customize.name));
        menu.customize.number.onValueChanged.AddListener(v => menu.ChangePlayerNumber(menu.customize.number));
        menu.customize.skin.onValueChanged.AddListener(v => menu.ChangePlayerSkin(menu.customize.skin));
        menu.team.name.onEndEdit.AddListener(s => menu.ChangeTeamName(menu.team.name));
        menu.team.showName.onValueChanged.AddListener(v => menu.ShowTeamName(menu.team.showName));
        Transform main2 = menu.leaderboards.Main.transform;
        // Each sort dropdown goes under leaderboards.Main and into Named, so "@TeamSort" resolves
        // from the host.
        Sort("TeamSort", main2, menu.LoadLeaderboardTeamSingle, "Easy", "Medium", "Hard", "Extreme");
        Sort("PassingSort", main2, menu.LoadLeaderboardPassingSingle, "Completions", "Attempts", "Yards", "Average", "Touchdowns", "Interceptions", "Long");
        Sort("RushingSort", main2, menu.LoadLeaderboardRushingSingle, "Attempts", "Yards", "Average", "Touchdowns", "Long");
        Sort("ReceivingSort", main2, menu.LoadLeaderboardReceivingSingle, "Catches", "Yards", "Average", "Touchdowns", "Long");
        return menu;
    }

    static Transform Hidden(string name, Transform parent)
    {
        Transform t = Child(name, parent, Vector3.zero);
        t.gameObject.SetActive(false);
        return t;
    }

    static Transform Window(string name, Transform parent)
    {
        // Hidden at build and reachable by name through Named.
        Transform t = Hidden(name, parent);
        Named[name] = t.gameObject;
        return t;
    }

    static List<Dropdown.OptionData> Options(params string[] texts)
    {
        List<Dropdown.OptionData> list = new List<Dropdown.OptionData>();
        foreach (string text in texts)
            list.Add(new Dropdown.OptionData(text));
        return list;
    }

    // A leaderboard's sort dropdown: picking an entry loads the board sorted by it.
    static void Sort(string name, Transform parent, Action<Dropdown> load, params string[] entries)
    {
        Dropdown dropdown = Child(name, parent, Vector3.zero).gameObject.AddComponent<Dropdown>();
        dropdown.options = Options(entries);
        Named[name] = dropdown.gameObject;
        // The closure passes the dropdown itself, so load reads the picked entry from it.
        dropdown.onValueChanged.AddListener(v => load(dropdown));
    }

    // The end-of-drive stats screen, hidden until StatsGame_2m.ShowStats.
    static StatsGame_2m Stats()
    {
        GameObject go = new GameObject("Stats");
        Canvas canvas = go.AddComponent<Canvas>();
        // The stats screen starts fully off: canvas, listener and camera.
        canvas.enabled = false;
        go.AddComponent<AudioListener>().enabled = false;
        StatsGame_2m stats = go.AddComponent<StatsGame_2m>();
        stats.canvas = canvas;
        stats.statsCamera = new GameObject("Camera_Stats").AddComponent<Camera>();
        stats.statsCamera.enabled = false;
        stats.TeamSection = Child("TeamSection", go.transform, Vector3.zero).gameObject;
        // Only TeamSection starts active; the other four are hidden.
        stats.PassingSection = Hidden("PassingSection", go.transform).gameObject;
        stats.RushingSection = Hidden("RushingSection", go.transform).gameObject;
        stats.ReceivingSection = Hidden("ReceivingSection", go.transform).gameObject;
        stats.DefenseSection = Hidden("DefenseSection", go.transform).gameObject;
        stats.stepsUpdate = Child("StepsUpdate", go.transform, Vector3.zero).gameObject.AddComponent<RectTransform>();
        stats.points = Text("Points", stats.stepsUpdate, "").GetComponent<TextMeshProUGUI>();
        stats.watchAd = Child("WatchAd", go.transform, Vector3.zero).gameObject.AddComponent<Button>();
        stats.watchAd.gameObject.SetActive(false);
        // The Menu's map is saved and put back after this Fill, so the general pass in Build
        // routes groups through it again.
        Dictionary<string, Transform> keep = places;
        // Only a group field named team goes under TeamSection; any other group gets a child of
        // its own.
        places = new Dictionary<string, Transform> { { "team", stats.TeamSection.transform } };
        Fill(stats, go.transform);
        places = keep;
        return stats;
    }

    // Fills what the scene's serializer would: null object references get an object of their own (the
    // scene's single instance for the game's scripts), nested [Serializable] groups and their arrays are
    // created and filled. Runtime-only fields are left alone.
    // Fields the scripts set while running (owner, rows' texts, the edited or controlled player).
    static readonly HashSet<string> runtime = new HashSet<string> { "ballOwner", "info", "stat", "player", "previewPlayer", "JerseyTex" };

    static void Fill(object owner, Transform parent)
    {
        // The fixed parent is wrapped in a delegate, so both overloads share one body.
        Fill(owner, () => parent);
    }

    // parent gives the object new children go under; it is only made when something needs it.
    static void Fill(object owner, Func<Transform> parent)
    {
        // Climbs the base classes while they are in the game's assembly and stops at the engine's.
        // DeclaredOnly visits each level's fields once.
        for (Type type = owner.GetType(); type != null && type.Assembly == game; type = type.BaseType)
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // The skip applies at every depth, so any field called player or info inside a
                // nested group is also left alone.
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || runtime.Contains(f.Name))
                    continue;
                // e is null unless the field is an array.
                Type t = f.FieldType, e = t.GetElementType();
                object value = f.GetValue(owner);
                if (typeof(Object).IsAssignableFrom(t))
                {
                    // The cast makes the null test use UnityEngine.Object's equality operator
                    // rather than plain reference equality.
                    if ((Object)value == null)
                        f.SetValue(owner, Make(t, f.Name, parent()));
                }
                else if (t.IsArray && typeof(Object).IsAssignableFrom(e))
                {
                    Array array = (Array)value;
                    // A null or empty array becomes four slots. A sized one keeps its length, as
                    // timeouts keeps 3. Slots are named by field and index, such as timeouts0.
                    if (array == null || array.Length == 0)
                        array = Array.CreateInstance(e, 4);
                    for (int i = 0; i < array.Length; i++)
                        if ((Object)array.GetValue(i) == null)
                            array.SetValue(Make(e, f.Name + i, parent()), i);
                    f.SetValue(owner, array);
                }
                else if (Group(t))
                {
                    // A missing group is created before its fields are filled.
                    if (value == null)
                        value = Activator.CreateInstance(t);
                    // A group holding its canvas keeps its UI under that canvas.
                    FieldInfo c = t.GetField("canvas");
                    Canvas canvas = c == null ? null : (Canvas)c.GetValue(value);
                    Transform container = canvas != null ? canvas.transform : null;
                    string name = f.Name;
                    // The container is made on first use and then reused through the closure's
                    // assignment. Place checks places for the field name before making a child.
                    Fill(value, () => container != null ? container : (container = Place(name, parent())));
                    f.SetValue(owner, value);
                }
                else if (t.IsArray && Group(e) && value != null)
                {
                    Array array = (Array)value;
                    for (int i = 0; i < array.Length; i++)
                    {
                        object item = array.GetValue(i) ?? Activator.CreateInstance(e);
                        Fill(item, parent);
                        array.SetValue(item, i);
                    }
                }
            }
    }

    static bool Group(Type t)
    {
        // Only the game's own [Serializable] non-Object classes count, and GameManager_2m.Player
        // is kept out so the slots built in Build are not touched.
        return t.Assembly == game && t.IsDefined(typeof(SerializableAttribute), false) && t != typeof(GameManager_2m.Player) && !typeof(Object).IsAssignableFrom(t);
    }

    static Transform Place(string name, Transform parent)
    {
        Transform t;
        // With no route for the name, or no places map at all, the group gets a fresh child of the
        // parent.
        return places != null && places.TryGetValue(name, out t) ? t : Child(name, parent, Vector3.zero);
    }

    static Object Make(Type t, string name, Transform parent)
    {
        // A game type resolves to the scene's existing instance. If none exists yet, Find returns
        // null and the field stays null.
        if (t.Assembly == game)
            return Find(t);
        // Asset types are created bare and placed in no hierarchy.
        if (t == typeof(Texture2D))
            return new Texture2D(64, 64);
        if (t == typeof(RenderTexture))
            return new RenderTexture(64, 64, 24);
        if (t == typeof(Material))
            return new Material();
        if (t == typeof(Sprite))
            return Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), Vector2.zero);
        if (t == typeof(Mesh))
            return new Mesh();
        if (t == typeof(AudioClip))
            return new AudioClip();
        Transform at = Child(name, parent, Vector3.zero);
        GameObject go = at.gameObject;
        // infoRow gets 3 texts and a platform icon, and statRow gets 7 texts.
        if (name == "infoRow" || name == "statRow")
            Row(at, name == "infoRow" ? 3 : 7);
        if (name == "purchaseBtn")
            Text("Text", at, "");
        if (name == "color_source")
        {
            Child("Swatch", at, Vector3.zero).gameObject.AddComponent<RawImage>();
            Child("Buy", at, Vector3.zero);
            Child("Selected", at, Vector3.zero);
            go.SetActive(false);
        }
        // GameObject and Transform fields get the new child itself, with no component added.
        if (t == typeof(GameObject))
            return go;
        if (t == typeof(Transform))
            return at;
        // Renderer and Collider cannot be added as such, so MeshRenderer and BoxCollider are used
        // instead.
        Component made = go.AddComponent(t == typeof(Renderer) ? typeof(MeshRenderer) : t == typeof(Collider) ? typeof(BoxCollider) : t);
        if (made is Camera)
            ((Camera)made).enabled = false; // the scripts switch their cameras on when they use them
        return made;
    }

    /// <summary>
    /// The scene's first active instance of a component type.
    /// </summary>
    public static Component Find(Type t)
    {
        // IsInstanceOfType also matches subclasses: asking for Collider returns the first collider
        // of any kind. It returns null when nothing matches.
        return Array.Find(Object.FindObjectsOfType<Component>(), c => t.IsInstanceOfType(c));
    }

    // A template row of the stats and leaderboard tables: enough texts, the platform icon, hidden.
    static void Row(Transform row, int texts)
    {
        // Texts are named Text0, Text1 and so on, in order.
        for (int i = 0; i < texts; i++)
            Text("Text" + i, row, "");
        if (texts == 3)
            Child("PlatformIcon", row, Vector3.zero).gameObject.AddComponent<Image>();
        // The template starts inactive.
        row.gameObject.SetActive(false);
    }
}

// Stands in for the players' fall animation clips: while the Animator's "Falling" flag is set, the
// knees rest on the ground, as the clip would put them.
public class FallPose : MonoBehaviour
{
    /// <summary>
    /// Set by Player to the left and right knee detectors.
    /// </summary>
    public Transform[] knees;
    Animator anim;

    void Start()
    {
        // The root has no Animator, so this finds player_master's.
        anim = GetComponentInChildren<Animator>();
    }

    /// <summary>
    /// LateUpdate runs after the Animator has updated, so the height written here holds for the
    /// rest of the frame.
    /// </summary>
    void LateUpdate()
    {
        foreach (Transform knee in knees)
        {
            Vector3 p = knee.localPosition;
            // Falling puts the knees 0.05 m up, just above the field's top at y 0; otherwise they
            // go back to 0.5, the height Player builds them at.
            p.y = anim.GetBool("Falling") ? 0.05f : 0.5f;
            knee.localPosition = p;
        }
    }
}
