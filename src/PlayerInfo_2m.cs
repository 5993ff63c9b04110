/*
 * Drives one football player in a Unity scene and turns its rating multipliers into movement. AI
 * movement goes through an RVO controller, and the controlled player moves through a Rigidbody.
 * The game manager's PlayStatusChanged event calls NewPlayStatus, which runs NewPlay at pre-snap
 * and PlayStarted when the ball goes live. NewPlay places the player relative to the football,
 * resets flags and rolls the catch chance; PlayStarted launches routes or random runs. Coroutines
 * carry each play's behaviour: routes, line and run blocking, and blitz, man or zone defence,
 * which steer with the nested Interceptor search. Blocking and tackling couple two instances
 * through the shared fields blocker, blockJoint, inBlock and falling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using Pathfinding.RVO;
using Vectrosity;
using RootMotion;
using RootMotion.FinalIK;
using CielaSpike;

/// <summary>
/// Start expects gameManager, ballManager, controller, icon, the hand transforms, the body
/// detectors and the IK components to be assigned already; several of them are read without null
/// checks.
/// </summary>
public class PlayerInfo_2m : MonoBehaviour
{
    [Header("---PRESETS---")]
    public bool testing;

    [Space(1.0f)]
    public int index;

    /// <summary>
    /// offense decides the role logic in Start, NewPlay, PlayStarted and GetPosTag; isWhite picks
    /// which mesh set AssignJersey installs.
    /// </summary>
    public bool offense, isWhite;
    /// <summary>
    /// Slot within the side: on offense 0 gets pass mode, 1 to 3 show icons and run routes, and 4
    /// to 6 run AI_Oline; GetPosTag maps offense 0 to 6 and defense 0 to 4 to short tags.
    /// </summary>
    public int posIndex;

    public string name;
    public int jerseyNumber;

    [Header("---MULTIPLIERS---")]
    public float speed = 0.5f;
    private float maxSpeed = 5.5f;

    public float acceleration = 0.5f;
    /// <summary>
    /// With acceleration 0.5 this yields 0.125, which MovePlayer adds to its blend factor per
    /// second of frame time.
    /// </summary>
    private float maxAcceleration = 0.25f;

    public float strength = 0.5f;
    private float maxStrength = 8.0f;

    /// <summary>
    /// The checks run in order, so pass mode halves the speed even during pre-snap. With speed 0.5
    /// this gives 1.375 in pass mode, a fixed 2.0 in pre-snap, 2.8 for a defender once a runner
    /// exists, and 2.75 otherwise. The 0.05 lets a defender of equal rating close on a carrier.
    /// </summary>
    private float PlayerSpeed
    {
        get 
        { 
            if (passMode)
            {
                return maxSpeed * speed / 2.0f;
            }

            if (gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.PRESNAP) 
            { 
                return 2.0f; 
            }

            if (!offense && ballManager.HaveRunner())
            {
                return maxSpeed * speed + 0.05f;
            }

            return maxSpeed * speed;
        }
    }
    private float PlayerSpeedSqr { get { return PlayerSpeed; } }
    private float PlayerAcceleration { get { return maxAcceleration * acceleration; } }
    private float PlayerStrength { get { return maxStrength * strength; } }

    /// <summary>
    /// Reads and writes whichever body currently moves the player: the Rigidbody when controlled,
    /// otherwise the RVO controller. Writing an AI player passes the value to controller.Move as
    /// the requested velocity rather than setting it directly.
    /// </summary>
    public Vector3 PlayerVelocity
    {
        get
        {
            return controlled ? rb.velocity : controller.velocity;
        }
        set
        {
            if (controlled)
            {
                rb.velocity = value;
            }
            else
            {
                controller.Move(value);
            }
        }
    }

    [Header("---METHODS---")]
    public GameManager_2m gameManager;

    public UniformManager_2m uniformManager;

    private PlayerControls_2m playerController;

    public BallManager_2m ballManager;
    private Transform football;

    public Transform master;
    private CapsuleCollider collider;

    public Animator anim;
    public SkinnedMeshRenderer skinMesh;

    private LODSwitcher lodSwitcher;

    public RVOController controller;

    public TextMeshPro icon;

    public Rigidbody rb;

    public AudioSource audioSource;

    /// <summary>
    /// Bone references that Start fills by path under player_master/Armature.
    /// </summary>
    [System.Serializable]
    public class AnimMask
    {
        public Transform upperBody;
        public Transform rightArm;
        public Transform leftArm;
    }
    public AnimMask animMask = new AnimMask();

    public Transform leftHand;
    /// <summary>
    /// The hand detectors are added as components in Start; NewPlay sets their catch permission
    /// from the per-play roll.
    /// </summary>
    private HandDetection_2m leftHandDetect;

    public Transform rightHand;
    private HandDetection_2m rightHandDetect;

    /// <summary>
    /// Update treats any elbow or knee reporting down as the carrier being down; CheckOutOfBounds
    /// also polls these with the feet.
    /// </summary>
    public DownDetection_2m leftElbow, rightElbow;

    public DownDetection_2m leftKnee, rightKnee;

    public FootDetection_2m leftFoot, rightFoot;

    /// <summary>
    /// Start disables the IK components so that their solvers run only when called by hand.
    /// LateUpdate updates the look-at solver, whose post-update runs both arm limb solvers, whose
    /// post-updates apply the rotation limits.
    /// </summary>
    public LookAtIK lookAtIK;
    public LimbIK limbikArmR, limbikArmL;
    public RotationLimitSpline rotLimitArmR, rotLimitArmL;

    [Header("---FLAGS/ATTRIBUTES---")]
    public bool controlled;
    /// <summary>
    /// Read as a fraction and rounded to a percentage for the catch roll in NewPlay.
    /// </summary>
    public float catching;

    public float throwPower;

    /// <summary>
    /// Last velocity written by MovePlayer; OnCollisionEnter hands it by reference to AttemptTackle
    /// as the hit velocity.
    /// </summary>
    private Vector3 velocity;
    private Vector3 curDirection;
    private Vector3 targetVelocity;

    private float lerpFactor;
    private int timesRunning;

    private AnimationEvent[] footEvents = new AnimationEvent[4];

    private bool animReady = false;

    private bool passMode = false;
    private bool blockMode = false;
    private bool carryingBall = false;
    private bool startThrow = false;
    private bool falling = false;

    private bool isPlowing = false;

    /// <summary>
    /// Current route line; lines replaced by ResetRoute are kept in routesToDestroy until
    /// DestroyRoutes frees them together.
    /// </summary>
    public VectorLine route;
    public GameObject routeObject;
    public List<VectorLine> routesToDestroy = new List<VectorLine>();

    public PlayerInfo_2m target;

    /// <summary>
    /// targetPosition alternates between spaces: Start, UpdateTargetPosition and PlayStarted store
    /// it in the football's local space, NewPlay converts it to world space to place the player,
    /// and ChangeTargetPosition sets a world spot during pre-snap.
    /// </summary>
    public Vector3 midPoint, targetPosition;
    /// <summary>
    /// points are the world-space line vertices with the player's own position prepended; wayPoints
    /// are the route targets, converted to world space by RouteToPath at the snap.
    /// </summary>
    public List<Vector3> points = new List<Vector3>(), wayPoints = new List<Vector3>();
    /// <summary>
    /// Untransformed copy of the waypoints saved in RouteToPath so that UpdateRoute can rebuild the
    /// route from the player's next spot.
    /// </summary>
    private List<Vector3> refPoints = new List<Vector3>();

    /// <summary>
    /// MovingToSpot clears pre_isMoving for a frame before setting it again, which ends the loops
    /// of any earlier MovingToSpot still running, since those loops test the flag each frame.
    /// </summary>
    public bool pre_isMoving = false;
    public bool live_isMoving = false;

    /// <summary>
    /// Splits the width 48.768 into 1 to 6 equal lanes and keeps each lane's centre x; quad[n-1]
    /// holds the n centres. With 3 lanes the range is 16.256 and the centres are -16.256, 0 and
    /// 16.256.
    /// </summary>
    private class ZoneQuadrants
    {
        private float fieldWidth = 48.768f;
        private float fieldHeight = 91.44f;

        private Vector3[] quad1 = new Vector3[1];
        private Vector3[] quad2 = new Vector3[2];
        private Vector3[] quad3 = new Vector3[3];
        private Vector3[] quad4 = new Vector3[4];
        private Vector3[] quad5 = new Vector3[5];
        private Vector3[] quad6 = new Vector3[6];

        public List<Vector3[]> quad = new List<Vector3[]>();

        public ZoneQuadrants()
        {
            float start, range;

            //Zero quadrant
            float x = fieldWidth / 2.0f * -1.0f;
            // A single lane is centred on x 0 rather than computed from the width.
            quad1[0] = Vector3.zero;
            quad.Add(quad1);

            //One quadrant
            range = fieldWidth / 2.0f;
            start = x + range / 2.0f;

            // Only x is filled; y and z stay zero and ReturnQuadrant supplies z later.
            quad2[0].x = start;
            quad2[1].x = quad2[0].x + range;

            quad.Add(quad2);

            //Two quadrant
            range = fieldWidth / 3.0f;
            start = x +  range / 2.0f;

            quad3[0].x = start;
            for (int a = 1; a < 3; a++)
            {
                quad3[a].x = quad3[a-1].x + range;
            }
            quad.Add(quad3);

            //Three quadrant
            range = fieldWidth / 4.0f;
            start = x + range / 2.0f;

            quad4[0].x = start;
            for (int a = 1; a < 4; a++)
            {
                quad4[a].x = quad4[a - 1].x + range;
            }
            quad.Add(quad4);

            //Four quadrant
            range = fieldWidth / 5.0f;
            start = x +  range / 2.0f;

            quad5[0].x = start;
            for (int a = 1; a < 5; a++)
            {
                quad5[a].x = quad5[a - 1].x + range;
            }
            quad.Add(quad5);

            //Five quadrant
            range = fieldWidth / 6.0f;
            start = x +  range / 2.0f;

            quad6[0].x = start;
            for (int a = 1; a < 6; a++)
            {
                quad6[a].x = quad6[a - 1].x + range;
            }
            quad.Add(quad6);
        }
    }
    private ZoneQuadrants zoneQ = new ZoneQuadrants();

    private bool goingForBall = false;
    private int defAssignment = 0;
    private bool isFollowing = false, isCoveringDeep = false;

    /// <summary>
    /// Searches forward in time for where a target, projected in a straight line from its cached
    /// velocity, can be met by this player in the same time. The caller advances time in steps of
    /// 0.2; PredictPoint keeps the best candidate and UpdatePoint commits it to lastX and lastZ,
    /// which GetPoint returns. Positions are cached as floats, so PredictPoint reads only its own
    /// fields.
    /// </summary>
    private class Interceptor
    {
        /// <summary>
        /// isRunning is set by the coroutine driving this interceptor; forceStop asks that loop to
        /// end, and LoadTarget clears it so the same instance can be restarted.
        /// </summary>
        public bool isRunning = false;
        public bool forceStop = false;

        private PlayerInfo_2m myInfo;
        private float myPosX, myPosZ;

        private PlayerInfo_2m targetInfo;
        private int tIndex;
        private Vector3 tPos;
        private float tPosX, tPosZ;
        private Vector3 tVel;
        private float tVelX, tVelZ;

        private float predictX, predictZ;
        private float pointX, pointZ;
        private float lastX, lastZ;
        private Vector3 point;

        public float time;
        private float distance;

        private float myTime;
        private float timeDif, closestTime;

        /// <summary>
        /// 100 acts as the starting best gap, so the first step records a point unless its gap
        /// already reaches 100.
        /// </summary>
        private void ResetVariables()
        {
            time = 0.0f;
            distance = 0.0f;

            myTime = 100.0f;
            timeDif = 100.0f;
            closestTime = 100.0f;
        }

        /// <summary>
        /// Snapshots the target's and this player's positions and the target's velocity, then
        /// restarts the search; lastX and lastZ keep the previous committed point until the next
        /// UpdatePoint.
        /// </summary>
        public void LoadTarget(ref PlayerInfo_2m tInfo, PlayerInfo_2m me)
        {
            targetInfo = tInfo;
            tPos = tInfo.transform.position;
            tPosX = tInfo.transform.position.x;
            tPosZ = tInfo.transform.position.z;
            tVel = tInfo.PlayerVelocity;
            tVelX = tInfo.PlayerVelocity.x;
            tVelZ = tInfo.PlayerVelocity.z;

            myInfo = me;
            myPosX = me.transform.position.x;
            myPosZ = me.transform.position.z;

            ResetVariables();
            forceStop = false;
        }

        /// <summary>
        /// Refreshes the cached positions and velocity from the live transforms; only GetPoint
        /// calls this, so the search works on whatever the last GetPoint saw.
        /// </summary>
        public void UpdateTarget()
        {
            tPosX = targetInfo.transform.position.x;
            tPosZ = targetInfo.transform.position.z;
            tVelX = targetInfo.PlayerVelocity.x;
            tVelZ = targetInfo.PlayerVelocity.z;

            myPosX = myInfo.transform.position.x;
            myPosZ = myInfo.transform.position.z;
        }

        /// <summary>
        /// Returns the last committed point with y at 0, and as a side effect refreshes the
        /// snapshot used by later PredictPoint steps.
        /// </summary>
        public Vector3 GetPoint()
        {
            UpdateTarget();
            point.x = lastX;
            point.z = lastZ;
            return point;
        }

        /// <summary>
        /// Commits the best candidate and resets the search counters; callers then set time back
        /// themselves.
        /// </summary>
        public void UpdatePoint()
        {
            lastX = pointX;
            lastZ = pointZ;
            ResetVariables();
        }

        /// <summary>
        /// Returns false while the gap between the target's time and this player's travel time
        /// still shrinks, and true once it stops shrinking. Example: target at z 10 moving 2 per
        /// second, this player at z 0 with speed 4. The gap is |0.5t - 2.5|, zero at t 5 where z is
        /// 20; at t 5.2 the gap grows, so it returns true with the point at z 20.
        /// </summary>
        public bool PredictPoint(float mySpeed)
        {
            predictX = tPosX + (tVelX * time);

            // Projections are clamped to x within ±24.384 and z within ±54.864.
            if (predictX > 24.384f)
            {
                predictX = 24.384f;
            }
            else if (predictX < -24.384f)
            {
                predictX = -24.384f;
            }

            predictZ = tPosZ + (tVelZ * time);
            
            if (predictZ > 54.864f)
            {
                predictZ = 54.864f;
            }
            else if (predictZ < -54.864f)
            {
                predictZ = -54.864f;
            }

            // When both axes sit on a clamp limit the projection is in a corner, so the search
            // ends there.
            if (Mathf.Abs(predictX) == 24.384f && Mathf.Abs(predictZ) == 54.864f)
            {
                pointX = predictX;
                pointZ = predictZ;
                return true;
            }

            // Planar distance over x and z only; travel time assumes straight-line motion at
            // mySpeed.
            distance = Mathf.Sqrt(Mathf.Pow(myPosX - predictX, 2.0f) + Mathf.Pow(myPosZ - predictZ, 2.0f));
            myTime = distance / mySpeed;
            timeDif = Mathf.Abs(time - myTime);

            if (timeDif < closestTime)
            {
                closestTime = timeDif;
                pointX = predictX;
                pointZ = predictZ;
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Shared by FollowingTarget for blitz, man and pursuit; zone coverage builds its own set of
    /// five.
    /// </summary>
    private Interceptor interceptor = new Interceptor();

    private int curWaypoint = 0;
    private float nextWaypointDistance = 0.5f;
    /// <summary>
    /// Marks on offensive players that a defender covers them; D_AI_Zone reads them to avoid
    /// doubling a receiver, and NewPlay clears them.
    /// </summary>
    public bool isFollowedMan = false, isFollowedZone = false;
    public bool canIntercept = false;

    /// <summary>
    /// outOfBounds latches true during a live ball in Update and is cleared only in NewPlay.
    /// </summary>
    private bool inBounds, outOfBounds = false;

    public PlayerInfo_2m tackledBy;

    //Block variables
    private bool inBlock = false;
    /// <summary>
    /// While above zero, AttemptBlocking ignores new attempts from the side that has control.
    /// </summary>
    private float blockingCooldown = 0.0f;
    private PlayerInfo_2m blocker;
    /// <summary>
    /// Created by the side with control and shared with the partner by copying the reference;
    /// destroying it on either side ends both blocking loops.
    /// </summary>
    public FixedJoint blockJoint;

    public bool isLineman = false;

    public PlayerStatistics_2m playerStatistics;

    /// <summary>
    /// Creates the statistics in Awake so they exist before any Start, including tackles credited
    /// by DoFall.
    /// </summary>
    private void Awake()
    {
        playerStatistics = new PlayerStatistics_2m();
    }

    // Use this for initialization
    void Start ()
    {
        // Components are gathered here, so methods that use rb, collider, anim, lodSwitcher or the
        // hand detectors need Start to have run first.
        uniformManager = UtilityManager_2m.instance.GetComponent<UniformManager_2m>();
        playerController = gameManager.GetComponent<PlayerControls_2m>();
        collider = GetComponent<CapsuleCollider>();

        anim = GetComponentInChildren<Animator>();

        football = ballManager.gameObject.transform;
        master = transform.Find("player_master");

        audioSource = GetComponent<AudioSource>();
        audioSource.volume = 8.0f;

        rb = GetComponent<Rigidbody>();
        lodSwitcher = GetComponent<LODSwitcher>();

        // The hand detectors are added at runtime rather than assigned, one per hand.
        leftHandDetect = leftHand.gameObject.AddComponent<HandDetection_2m>();
        rightHandDetect = rightHand.gameObject.AddComponent<HandDetection_2m>();

        // Gives the RVO controller a cap of 6.0, just above the 5.5 maximum from PlayerSpeed at
        // speed 1.0.
        controller.maxSpeed = maxSpeed + 0.5f;

        lookAtIK.Disable();
        limbikArmR.Disable();
        limbikArmL.Disable();
        rotLimitArmR.Disable();
        rotLimitArmL.Disable();

        lookAtIK.solver.OnPostUpdate += PostLookAt;
        limbikArmR.solver.OnPostUpdate += DoLimitsArmR;
        limbikArmL.solver.OnPostUpdate += DoLimitsArmL;

        // Paths must match the rig hierarchy exactly; a missing bone leaves the field null.
        animMask.upperBody = transform.Find("player_master/Armature/Hips/Spine");
        animMask.leftArm = transform.Find("player_master/Armature/Hips/Spine/Spine1/Spine2/LeftShoulder/LeftArm");
        animMask.rightArm = transform.Find("player_master/Armature/Hips/Spine/Spine1/Spine2/RightShoulder/RightArm");

        curWaypoint = 0;
        nextWaypointDistance = 0.5f;

        // Initial spot stored relative to the football, so NewPlay can reposition the player
        // around the ball.
        targetPosition = football.InverseTransformPoint(transform.position);

        // Linemen are offense slots 4 and above and defense slots 0 and 1.
        if (offense)
        {
            if (posIndex >= 4)
            {
                isLineman = true;
            }
        }
        else
        {
            if (posIndex <= 1)
            {
                isLineman = true;
            }
        }

        anim.SetBool("Offense", offense);
        anim.SetInteger("PosID", posIndex);
    }

    /// <summary>
    /// OnEnable can run before Start, so gameManager must already be set; preview instances never
    /// subscribe, and OnDisable mirrors this so the handler is not removed twice.
    /// </summary>
    private void OnEnable()
    {
        if (!preview)
        {
            gameManager.PlayStatusChanged += NewPlayStatus;
        }
    }

    private void OnDisable()
    {
        if (!preview)
        {
            gameManager.PlayStatusChanged -= NewPlayStatus;
        }
    }

    /// <summary>
    /// Fresh statistics for a new game; Awake did the same for the first.
    /// </summary>
    public void NewGame()
    {
        playerStatistics = new PlayerStatistics_2m();
    }

    public void ChangeIndex(int x) { index = x; }
    public int GetIndex() { return index; }

    public void ChangeOffense(bool o) { offense = o; }
    public bool GetOffense() { return offense; }

    public bool GetOutOfBounds() { return outOfBounds; }

    public void ChangeInBounds(bool i) { inBounds = i; }
    public bool GetInBounds() { return inBounds; }

    public void ChangeGoingForBall(bool go) { goingForBall = go; }

    public bool InPassMode() { return passMode; }
    public bool GetFalling() { return falling; }
    public bool GetInBlock() { return inBlock; }
    public float GetSpeed() { return PlayerSpeed;  }
    public float GetAcceleration() { return PlayerAcceleration; }

    public bool GetIsPlowing() { return isPlowing; }
    /// <summary>
    /// Also drives the animator, and AttemptTackle reads the flag to give the carrier a chance to
    /// break the tackle.
    /// </summary>
    public void ChangeIsPlowing(bool x)
    {
        isPlowing = x;
        anim.SetBool("Plowing", isPlowing);
    }    

    public void ChangeDefAssignment(int assign) { defAssignment = assign; }
    public int GetDefAssignment() { return defAssignment; }

    public void StartThrow() { startThrow = true; }

    /// <summary>
    /// A preview instance skips all of Update and the play-status subscription.
    /// </summary>
    public bool preview = false;
    // Update is called once per frame
    void Update ()
    {
        if (preview)
        {
            return;
        }

        // Facing has three cases in priority: in a block, turn toward the blocker; moving and not
        // falling, turn toward the velocity, or reset to local zero in pass mode; standing during
        // pre-snap, reset. RotateTowards allows 15 degrees per frame.
        if (inBlock)
        {
            Quaternion dir = Quaternion.LookRotation((blocker.transform.position - transform.position).normalized);
            master.rotation = Quaternion.RotateTowards(master.rotation, dir, 15.0f);
        }
        else if (PlayerVelocity != Vector3.zero && !falling)
        {
            if (!passMode)
            {
                Quaternion dir = Quaternion.LookRotation(PlayerVelocity.normalized);
                master.rotation = Quaternion.RotateTowards(master.rotation, dir, 15.0f);
            }
            else if (master.localEulerAngles != Vector3.zero)
            {
                master.localEulerAngles = Vector3.zero;
            }
        }
        else if (gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.PRESNAP)
        {
            master.localEulerAngles = Vector3.zero;
        }      

        // End-of-play checks run only during a live ball and only on the ball owner.
        if (gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.BALL_LIVE)
        {
            if (CheckOutOfBounds())
            {
                outOfBounds = true;
            }

            if (ballManager.GetBallOwner() == gameObject)
            {
                // Any down limb or a latched out-of-bounds ends the play. The z check comes before
                // the out-of-bounds check, so a carrier behind z -45.72 ends with result 5 even
                // when out of bounds; otherwise out of bounds gives 2 and down gives 1.
                if (leftElbow.GetDown() || rightElbow.GetDown() || leftKnee.GetDown() || rightKnee.GetDown() || outOfBounds)
                {
                    int result = 1;
                    if (football.position.z < -45.72f)
                    {
                        result = 5;
                    }
                    else if (outOfBounds)
                    {
                        result = 2;
                    }

                    gameManager.EndPlay(result);
                }
            }
        }

        // FreezeAll means the Rigidbody is parked and the RVO controller moves the player, so
        // speed comes from the controller; otherwise the Rigidbody also feeds the directional
        // parameters.
        if (rb.constraints == RigidbodyConstraints.FreezeAll)
        {
            anim.SetFloat("Speed", controller.velocity.magnitude);
        }
        else
        {
            anim.SetFloat("Speed", rb.velocity.magnitude);
            anim.SetFloat("vSpeed", rb.velocity.z);
            anim.SetFloat("hSpeed", rb.velocity.x);
        }
    }

    /// <summary>
    /// Runs after the animator has posed the skeleton, so the look-at chain overrides the pose only
    /// while the player is going for the ball.
    /// </summary>
    private void LateUpdate()
    {
        if (goingForBall)
        {
            lookAtIK.solver.Update();
        }
    }

    private void PostLookAt()
    {
        limbikArmR.solver.Update();
        limbikArmL.solver.Update();
    }

    private void DoLimitsArmR()
    {
        rotLimitArmR.Apply();
    }

    private void DoLimitsArmL()
    {
        rotLimitArmL.Apply();
    }

    /// <summary>
    /// Any of the six detectors reporting out of bounds is enough; the first one found wins.
    /// </summary>
    private bool CheckOutOfBounds()
    {
        if (leftFoot.GetOutOfBounds())
        {
            return true;
        }
        else if (rightFoot.GetOutOfBounds())
        {
            return true;
        }
        else if (leftKnee.GetOutOfBounds())
        {
            return true;
        }
        else if (rightKnee.GetOutOfBounds())
        {
            return true;
        }
        else if (leftElbow.GetOutOfBounds())
        {
            return true;
        }
        else if (rightElbow.GetOutOfBounds())
        {
            return true;
        }
        return false;
    }

    public LODSwitcher GetLODSwitcher()
    {
        return lodSwitcher;
    }

    /// <summary>
    /// Swaps the material and mesh and fills LOD slots 0 to 3, so lodSwitcher.lodMeshes needs at
    /// least four entries and Start must have set lodSwitcher and uniformManager.
    /// </summary>
    public void AssignJersey(Material jersey)
    {
        skinMesh.material = jersey;
        skinMesh.sharedMesh = isWhite ? uniformManager.cosmetic.Player_White_Mesh : uniformManager.cosmetic.Player_Black_Mesh;
        lodSwitcher.lodMeshes[0] = isWhite ? uniformManager.cosmetic.Player_White_Mesh : uniformManager.cosmetic.Player_Black_Mesh;
        lodSwitcher.lodMeshes[1] = isWhite ? uniformManager.cosmetic.Player_White_Mesh_LOD1 : uniformManager.cosmetic.Player_Black_Mesh_LOD1;
        lodSwitcher.lodMeshes[2] = isWhite ? uniformManager.cosmetic.Player_White_Mesh_LOD2 : uniformManager.cosmetic.Player_Black_Mesh_LOD2;
        lodSwitcher.lodMeshes[3] = isWhite ? uniformManager.cosmetic.Player_White_Mesh_LOD3 : uniformManager.cosmetic.Player_Black_Mesh_LOD3;
    }

    /// <summary>
    /// Stores the current spot in the football's local space for NewPlay to restore.
    /// </summary>
    public void UpdateTargetPosition()
    {
        targetPosition = football.InverseTransformPoint(transform.position);
    }

    /// <summary>
    /// Zeroes both movers and freezes the Rigidbody, so Update then reads speed from the
    /// controller.
    /// </summary>
    public void StopMovement()
    {
        controller.Move(Vector3.zero);
        rb.velocity = Vector3.zero;
        rb.constraints = RigidbodyConstraints.FreezeAll;
    }

    /// <summary>
    /// Status values match the game manager's PlayStatus: 1 is pre-snap and runs NewPlay, 2 is live
    /// and runs PlayStarted; other code treats 3 as a dead ball.
    /// </summary>
    private void NewPlayStatus(int status)
    {
        anim.SetInteger("PlayStatus", status);
        switch (status)
        {
            case 0:
                //None
                break;
            case 1:
                //Pre-snap
                NewPlay();
                break;
            case 2:
                //Live-play
                PlayStarted();
                break;
            case 3:
                //Dead-ball
                break;
        }
    }

    /// <summary>
    /// Resets the player for a snap: kinematic body, placement around the ball, cleared flags,
    /// catch roll, detector resets, then role-specific setup.
    /// </summary>
    public void NewPlay()
    {
        if (offense && posIndex >= 1 && posIndex <= 3)
        {
            icon.gameObject.SetActive(!gameManager.hidePlayerIcons);
        }

        rb.isKinematic = true;
        collider.isTrigger = false;
        if (offense)
        {
            if (posIndex >= 1 && posIndex <= 3)
            {
                // Receivers get a wider collider radius of 1.0 before the snap through the game
                // manager's roster entry at index; PlayStarted sets every offensive player back to
                // 0.4.
                gameManager.Offensive_Player[index].collider.radius = 1.0f;
            }

            curWaypoint = 0;
            pre_isMoving = false;
            live_isMoving = false;
        }

        // The first line uses a TextMeshPro size tag for the position tag, and the second line
        // shows the name.
        icon.text = string.Format("<size=6>{0}</size>\n{1}", GetPosTag(), name);

        // Falls back to finding the object named Football if the reference was lost.
        if (football == null)
        {
            football = GameObject.Find("Football").transform;
        }            

        // A zero vector counts as unset, so the current spot relative to the ball is taken
        // instead.
        if (targetPosition == Vector3.zero)
        {
            UpdateTargetPosition();
        }
        // Local spot back to world; z is capped at 52.12 and y is flattened before placement.
        targetPosition = football.TransformPoint(targetPosition);

        if (targetPosition.z > 52.12f)
        {
            targetPosition.z = 52.12f;
        }
        targetPosition.y = 0.0f;
        transform.position = targetPosition;
        outOfBounds = false;

        startThrow = false;
        falling = false;
        isFollowing = false;
        isCoveringDeep = false;
        isFollowedMan = false;
        isFollowedZone = false;
        canIntercept = false;

        // The roll is an integer from 1 to 100, because the integer Random.Range excludes its
        // upper bound. Example: catching 0.7 on NORMAL for offense gives a threshold of 85, an 85
        // percent chance; a defender on EASY gets 50. If the difficulty matches no case, rand
        // stays 0 and the check passes whenever the rounded catching is not negative.
        int difAdd = 0;
        double rand = 0.00;
        switch (GameSettings_2m.GetDifficulty())
        {
            case (int)GameSettings_2m.Difficulty.EASY:
                difAdd = offense ? 30 : -20;
                rand = Random.Range(1, 101);
                break;
            case (int)GameSettings_2m.Difficulty.NORMAL:
                difAdd = offense ? 15 : -15;
                rand = Random.Range(1, 101);
                break;
            case (int)GameSettings_2m.Difficulty.HARD: 
                difAdd = offense ? 0 : -5;
                rand = Random.Range(1, 101);
                break;
            case (int)GameSettings_2m.Difficulty.LEGACY:
                difAdd = offense ? -10 : 0;
                rand = Random.Range(1, 101);
                break;
        }

        if (rand <= (Mathf.RoundToInt(catching * 100.0f) + difAdd))
        {
            leftHandDetect.ChangeCanCatch(true);
            rightHandDetect.ChangeCanCatch(true);
        }
        else
        {
            leftHandDetect.ChangeCanCatch(false);
            rightHandDetect.ChangeCanCatch(false);
        }

        // Clears the down and out-of-bounds states, which would otherwise end the next play at
        // once.
        leftElbow.Reset();
        rightElbow.Reset();

        leftKnee.Reset();
        rightKnee.Reset();

        leftFoot.Reset();
        rightFoot.Reset();

        if (master != null)
        {
            master.localEulerAngles = Vector3.zero;
        }

        // The quarterback slot starts each play in pass mode, which also halves its PlayerSpeed.
        if (posIndex == 0 && offense)
        {
            ChangePassMode(true);
        }

        // Line AI is started here at pre-snap; AI_Oline waits inside for the ball to go live.
        if ((posIndex >= 4 && posIndex <= 6) && offense)
        {
            StartCoroutine(AI_Oline());
        }

        // Rebuilds a drawn route from the saved local waypoints around the new spot.
        if (routeObject != null)
        {
            UpdateRoute();
        }

        anim.SetBool("Falling", false);
        anim.SetTrigger("NewPlay");
    }

    /// <summary>
    /// Receivers with waypoints run their route and others run randomly forward; the body becomes
    /// dynamic, and the spot is stored relative to the ball again for the next NewPlay.
    /// </summary>
    public void PlayStarted()
    {
        if (offense && posIndex >= 1 && posIndex <= 3)
        {
            icon.gameObject.SetActive(false);
        }

        if (offense)
        {
            gameManager.Offensive_Player[index].collider.radius = 0.4f;
            if (posIndex >= 1 && posIndex <= 3)
            {
                if (wayPoints.Count > 0)
                {
                    RouteToPath();
                }
                else
                {
                    StartCoroutine(RunRandom(Vector3.forward));
                }
            }
        }
        rb.isKinematic = false;
        UpdateTargetPosition();
    }

    public void ChangePassMode(bool enable)
    {
        passMode = enable;
        anim.SetBool("PassMode", passMode);
    }

    /// <summary>
    /// Sets the ball's local pose to a throwing grip in pass mode or a carrying grip otherwise.
    /// </summary>
    public void ChangeCarryingBall(bool enable)
    {
        carryingBall = enable;
        if (carryingBall)
        {
            ballManager.transform.localPosition = passMode ? new Vector3(0.037f, 0.165f, 0.103f) : new Vector3(0.03f, 0.07f, 0.13f);
            ballManager.transform.localEulerAngles = passMode ? new Vector3(3.83f, 262.38f, 55.38f) : new Vector3(34.15f, 53.5f, 130.6f);
        }
        anim.SetBool("Carrying", carryingBall);
    }

    /// <summary>
    /// Keeps a pre-snap spot at least 0.6 behind the ball's z, e.g. ball at 10 and spot at 9.8
    /// becomes 9.4.
    /// </summary>
    public void ChangeTargetPosition(Vector3 point)
    {
        point.y = 0.0f;
        if (point.z + 0.6f > football.position.z)
        {
            point.z = (football.position.z - 0.6f);
        }
        targetPosition = point;
    }

    /// <summary>
    /// Line width is 2 percent of screen width, e.g. 38.4 for 1920. ResetRoute first queues the old
    /// line for destruction; the new line starts with a zero-filled array sized to points, and
    /// DrawRoute later resizes it with the real vertices.
    /// </summary>
    public void CreateRoute(bool pointsExist)
    {
        float width = Screen.width * 0.02f;

        ResetRoute(false, pointsExist);

        Vector3[] pointsArray = new Vector3[points.Count];
        route = new VectorLine("route", pointsArray, gameManager.arrowMaterial, width, LineType.Continuous, Joins.Weld);
        route.endCap = "Arrow";
        route.continuousTexture = true;
        route.maxWeldDistance = 30.0f;
        routeObject = route.vectorObject;
        routeObject.transform.parent = transform;
    }

    /// <summary>
    /// CreateRoute's own ResetRoute returns at once because the first ResetRoute cleared
    /// routeObject, so the points built by ConvertPointsToLocal survive into the new line.
    /// </summary>
    private void UpdateRoute()
    {
        if (routeObject == null)
        {
            return;
        }

        ResetRoute(false, false);

        ConvertPointsToLocal(refPoints);

        CreateRoute(false);
        DrawRoute();
    }

    /// <summary>
    /// points become world positions through the current transform with the player's own position
    /// inserted first, while wayPoints keep the untransformed copy. An empty list leaves a single
    /// point, which DrawRoute skips.
    /// </summary>
    public void ConvertPointsToLocal(List<Vector3> list)
    {
        points = new List<Vector3>(list.ToArray());
        wayPoints = new List<Vector3>(list.ToArray());

        for (int a = 0; a < points.Count; a++)
        {
            points[a] = transform.TransformPoint(points[a]);
        }

        points.Insert(0, transform.TransformPoint(Vector3.zero));
    }

    /// <summary>
    /// A line needs at least two vertices; each drawn route takes the game manager's depth counter
    /// and then increments it, so later routes sort above earlier ones.
    /// </summary>
    public void DrawRoute()
    {
        if (routeObject == null)
        {
            return;
        }

        if (points.Count < 2)
        {
            return;
        }

        route.Resize(points.ToArray());

        route.depth = gameManager.routeDepth;
        route.Draw3DAuto();
        routeObject.transform.parent = transform;
        ++gameManager.routeDepth;
    }

    /// <summary>
    /// Hides the line, stops its auto drawing, queues it for DestroyRoutes and drops routeObject;
    /// route still refers to the old line until CreateRoute replaces it.
    /// </summary>
    public void ResetRoute(bool clear, bool pointsExist)
    {
        if (routeObject == null)
        {
            return;
        }

        if (route.active)
        {
            route.active = false;
        }
        
        if (route.isAutoDrawing)
        {
            route.StopDrawing3DAuto();
        }

        routesToDestroy.Add(route);
        routeObject = null;   

        if (!pointsExist)
        {
            points = new List<Vector3>();
        }

        if (clear)
        {
            wayPoints = new List<Vector3>();
        }
    }

    public void DestroyRoutes()
    {
        VectorLine.Destroy(routesToDestroy);
        routesToDestroy = new List<VectorLine>();
    }

    /// <summary>
    /// Detaches an active line so it stays on the field while the player runs it.
    /// </summary>
    public void UnparentRoute()
    {
        if (routeObject == null)
        {
            return;
        }

        if (route.active)
        {
            route.vectorObject.transform.parent = null;
        }
    }

    /// <summary>
    /// The flag prevents a second catch coroutine from starting while one runs.
    /// </summary>
    public void GoForBallStarter()
    {
        if (!goingForBall)
        {
            StartCoroutine(GoForBall());
        }
    }

    /// <summary>
    /// Points the look-at and both arm IK targets at the ball and runs toward the landing spot
    /// while the ball is in the air. Within 9 units the look-at weight rises 2.5 per second; within
    /// 5 units armWeight grows 4 per second and is added to the arm weights each frame, until
    /// armWeight passes 1.
    /// </summary>
    private IEnumerator GoForBall()
    {
        goingForBall = true;

        Vector3 direction = Vector3.zero, eulerRot = Vector3.zero;
        lookAtIK.solver.target = ballManager.gameObject.transform;
        limbikArmL.solver.target = ballManager.gameObject.transform;
        limbikArmR.solver.target = ballManager.gameObject.transform;

        float armWeight = 0.0f;
        while (goingForBall && ballManager.GetBallInAir())
        {
            direction = ballManager.GetLandingPosition() - transform.position;
            MovePlayer(direction, true);

            float distance = Vector3.Distance(transform.position, football.position);
            if (distance < 9.0f)
            {
                lookAtIK.solver.IKPositionWeight += Time.deltaTime * 2.5f;

                if (distance < 5.0f && armWeight <= 1.0f)
                {
                    if (!anim.GetBool("Catching"))
                    {
                        anim.SetBool("Catching", true);
                    }

                    armWeight += Time.deltaTime * 4.0f;

                    limbikArmL.solver.IKPositionWeight += armWeight;
                    limbikArmR.solver.IKPositionWeight += armWeight;
                    anim.SetLayerWeight(3, armWeight);
                }

                // When stopped or within 2 units of the landing spot, the body turns toward the
                // ball on the vertical axis only, at up to 15 degrees per frame.
                if (PlayerVelocity == Vector3.zero || Vector3.Distance(ballManager.GetLandingPosition(), transform.position) < 2.0f)
                {
                    Quaternion rot = Quaternion.LookRotation(ballManager.transform.position - transform.position);
                    rot = Quaternion.RotateTowards(master.rotation, rot, 15.0f);
                    eulerRot = rot.eulerAngles;
                    eulerRot.x = 0.0f;
                    eulerRot.z = 0.0f;
                    master.eulerAngles = eulerRot;
                }
            }

            yield return null;
        }

        // The loop also ends when another caller clears goingForBall or the ball lands; every IK
        // weight and the catch layer then return to zero.
        if (goingForBall)
        {
            goingForBall = false;
        }

        lookAtIK.solver.IKPositionWeight = 0.0f;
        limbikArmL.solver.IKPositionWeight = 0.0f;
        limbikArmR.solver.IKPositionWeight = 0.0f;
        anim.SetBool("Catching", false);
        anim.SetLayerWeight(3, 0.0f);

        if (gameManager.GetPlayStatus() == 3)
        {
            StopMovement();
        }
    }

    public void MoveToSpot(Vector3 point)
    {
        // The spot is kept within 5 m behind the line and within 15 m of the middle. Then its x
        // and z are scaled toward the ball if it is more than 15 m from the ball.
        if (gameManager.GetYard() - point.z > 5.0f)
        {
            point.z = gameManager.GetYard() - 5.0f;
        }

        if (Mathf.Abs(point.x) > 15.0f)
        {
            point.x = point.x >= 0.0f ? 15.0f : -15.0f;
        }

        float distance = Vector3.Distance(football.position, point);
        Debug.Log(distance);
        // Example with the ball at (0, 0, 10) and the spot at (12, 0, -2): the distance is 16.97,
        // the scale is 0.884, and the spot becomes (10.61, 0, -0.61).
        if (distance > 15.0f)
        {
            float scale = 15.0f / distance;
            Debug.Log(scale);
            point.x = football.position.x + (point.x - football.position.x) * scale;
            point.z = football.position.z + (point.z - football.position.z) * scale;
            Debug.Log(point);
        }

        ChangeTargetPosition(point);
        StartCoroutine(MovingToSpot());
    }

    /// <summary>
    /// First searches for a clear lane, then walks to the shifted start, to the shifted target, and
    /// finally to the real target, each leg ending within 0.3. It brakes at the end; any leg stops
    /// when the snap happens or a newer MovingToSpot clears pre_isMoving.
    /// </summary>
    private IEnumerator MovingToSpot()
    {
        pre_isMoving = false;
        yield return null;

        Vector3 direction = targetPosition - transform.position;
        Vector3 tempPos = transform.position, tempTargetPos = targetPosition;
        float distance = Vector3.Distance(transform.position, targetPosition);

        bool isClear = false;
        yield return null;
        pre_isMoving = true;

        // This search does not yield; each blocked cast slides both points back 0.3 in z until the
        // lane is clear or the start is 3 behind the line.
        while (!isClear && gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.PRESNAP)
        {
            direction = tempTargetPos - tempPos;

            RaycastHit hit;
            // A 0.33 sphere one unit above ground, cast along the line between the original points
            // against the player layers.
            if (Physics.SphereCast(tempPos + Vector3.up, 0.33f, direction, out hit, distance, playerController.player_layerMask))
            {
                tempPos.z -= 0.3f;
                tempTargetPos.z -= 0.3f;
            }
            else
            {
                isClear = true;
            }

            if (tempPos.z < gameManager.GetYard() - 3.0f)
            {
                isClear = true;
            }
        }

        while (Vector3.Distance(transform.position, tempPos) > 0.3f && gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.PRESNAP && pre_isMoving)
        {
            direction = tempPos - transform.position;
            MovePlayer(direction, true);
            yield return null;

            DoNotPassLOS();
        }

        while (Vector3.Distance(transform.position, tempTargetPos) > 0.3f && gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.PRESNAP && pre_isMoving)
        {
            direction = tempTargetPos - transform.position;
            MovePlayer(direction, true);
            yield return null;

            DoNotPassLOS();
        }

        while (Vector3.Distance(transform.position, targetPosition) > 0.3f && gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.PRESNAP && pre_isMoving)
        {
            direction = targetPosition - transform.position;
            MovePlayer(direction, true);
            yield return null;

            DoNotPassLOS();
        }

        // Braking phase: requests zero velocity until the controller has stopped, unless a newer
        // call has restarted motion.
        if (pre_isMoving)
        {
            pre_isMoving = false;
            while (gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.PRESNAP && !pre_isMoving && controller.velocity != Vector3.zero)
            {
                MovePlayer(Vector3.zero, true);
                yield return null;

                DoNotPassLOS();
            }
        }
    }

    /// <summary>
    /// Called after each movement frame so pre-snap motion never puts the player within 0.6 of the
    /// line.
    /// </summary>
    private void DoNotPassLOS()
    {
        if (transform.position.z > gameManager.GetYard() - 0.6f)
        {
            Vector3 pos = transform.position;
            pos.z = gameManager.GetYard() - 0.6f;
            transform.position = pos;
        }
    }

    /// <summary>
    /// Blends current velocity toward dir at PlayerSpeed. Moving, the factor is (d + S) / 2S, where
    /// d is the velocity gap and S is PlayerSpeed, so it runs from 0.5 to 1.5 before adding
    /// acceleration. From rest d equals S, the factor reaches 1 and the full speed is set at once.
    /// Stopping, the factor is 1 - |v| / S plus 4 per second of frame time.
    /// </summary>
    public void MovePlayer(Vector3 dir, bool useController)
    {
        targetVelocity = dir.normalized * PlayerSpeed;
        velocity = useController ? controller.velocity : rb.velocity;
        
        // An exact match returns without calling Move or setting the Rigidbody velocity.
        if (velocity == targetVelocity)
        {
            return;
        }

        // A falling player cannot steer; DoFall has already zeroed the velocity.
        if (falling)
        {
            return;
        }

        if (targetVelocity == Vector3.zero)
        {
            lerpFactor = ((Vector3.Distance(velocity, targetVelocity) - PlayerSpeed) / (PlayerSpeed * -1.0f));
            lerpFactor += useController ? (4.0f * Time.deltaTime) : (4.0f * Time.fixedDeltaTime);
        }
        else
        {
            lerpFactor = ((Vector3.Distance(velocity, targetVelocity) - (PlayerSpeed * -1.0f)) / (PlayerSpeed - (PlayerSpeed * -1.0f)));
            lerpFactor += useController ? (PlayerAcceleration * Time.deltaTime) : (PlayerAcceleration * Time.fixedDeltaTime);
        }

        if (lerpFactor >= 1.0f)
        {
            velocity = targetVelocity;
        }
        else
        {
            velocity = Vector3.Lerp(velocity, targetVelocity, lerpFactor);
        }
        
        // If the component along the body's facing exceeds PlayerSpeed, the whole vector is
        // rescaled to PlayerSpeed.
        float forwardSpeed = Vector3.Dot(velocity, master.forward);
        if (forwardSpeed > PlayerSpeed)
        {
            velocity = velocity.normalized * PlayerSpeed;
        }

        // The controller path uses Time.deltaTime for the blend and the Rigidbody path uses
        // Time.fixedDeltaTime.
        if (useController)
        {
            controller.Move(velocity);
        }
        else
        {
            rb.velocity = velocity;
        }
    }

    /// <summary>
    /// Coverage offsets apply only while following. A spot more than 1 past the line is trailed by
    /// 0.5 underneath or led by 2 over the top when no runner exists; deep cover adds another 2
    /// before a throw. Closer spots are held at yard plus 2.592. Example: yard 20, receiver at z
    /// 30, under gives 29.5.
    /// </summary>
    public void MovePlayer(Vector3 spot, bool under, bool na)
    {
        if (isFollowing)
        {
            if (spot.z > gameManager.GetYard() + 1.0f)
            {
                if (!ballManager.HaveRunner() && !isCoveringDeep)
                {
                    if (under)
                    {
                        spot.z -= 0.5f;
                    }
                    else
                    {
                        spot.z += 2.0f;
                    }
                }

                if (isCoveringDeep && !ballManager.GetWasThrown())
                {
                    spot.z += 2.0f;
                }
            }
            else
            {
                spot.z = gameManager.GetYard() + 2.592f;
            }
        }        

        MovePlayer(spot - transform.position, true);
    }

    public void FollowTarget(PlayerInfo_2m t)
    {
        StartCoroutine(FollowingTarget(t));
    }

    /// <summary>
    /// Chases the interceptor's predicted meeting point each frame while the ball is live and the
    /// player is not going for the ball, pausing while blocked. The shared search coroutine starts
    /// only if it is not already running, because LoadTarget alone retargets a running one.
    /// Afterwards it waits out any catch attempt, stops the search and halts the controller.
    /// </summary>
    private IEnumerator FollowingTarget(PlayerInfo_2m t)
    {
        target = t;

        Vector3 targetSpot = Vector3.zero;

        interceptor.LoadTarget(ref t, this);

        if (!interceptor.isRunning)
        {
            this.StartCoroutineAsync(InterceptionPoint_Background());
            targetSpot = interceptor.GetPoint();
        }

        while (gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.BALL_LIVE && !goingForBall)
        {
            // After a catch, the defender and his interceptor switch to chasing the ball owner.
            if (!offense && ballManager.GetBallOwner() != null && ballManager.GetWasThrown() && target != ballManager.GetBallOwnerInfo())
            {
                target = ballManager.GetBallOwnerInfo();
                interceptor.LoadTarget(ref target, this);
            }

            targetSpot = interceptor.GetPoint();
            if (testing)
            {
                Debug.DrawLine(target.transform.position, targetSpot, Color.magenta);
                Debug.DrawLine(transform.position, targetSpot, Color.yellow);
            }

            Vector3 direction = targetSpot - transform.position;
            MovePlayer(direction, true);
            yield return null;

            while (inBlock)
            {
                yield return null;
            }
        }

        while (goingForBall)
        {
            yield return null;
        }

        if (interceptor.isRunning)
        {
            interceptor.forceStop = true;
        }

        live_isMoving = false;
        curWaypoint = 0;
        controller.Move(Vector3.zero);
    }

    /// <summary>
    /// Saves the local copy first, because the in-place conversion below turns wayPoints into world
    /// positions for RunRoute.
    /// </summary>
    public void RouteToPath()
    {
        if (routeObject == null)
        {
            return;
        }

        refPoints = new List<Vector3>(wayPoints.ToArray());

        if (route.active)
        {
            for (int a = 0; a < wayPoints.Count; a++)
            {
                wayPoints[a] = transform.TransformPoint(wayPoints[a]);
            }
        }

        StartCoroutine(RunRoute());
    }

    /// <summary>
    /// Walks the waypoints in order, allowing 1.0 at each middle point and 0.3 at the last. It
    /// stops when they run out, a thrown ball is caught, a runner exists, a catch is attempted or
    /// the play ends.
    /// </summary>
    private IEnumerator RunRoute()
    {
       
        live_isMoving = true;
        curWaypoint = 0;

        Vector3 direction = Vector3.zero;

        UnparentRoute();

        while (live_isMoving && gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.BALL_LIVE && !goingForBall && !ballManager.HaveRunner())
        {
            if (ballManager.GetWasThrown() && ballManager.GetBallOwner() != null)
            {
                break;
            }

            if (curWaypoint >= wayPoints.Count)
            {
                live_isMoving = false;
                break;
            }

            yield return null;
            if ((Vector3.Distance(transform.position, wayPoints[curWaypoint]) > 1.0f && curWaypoint != wayPoints.Count - 1) || (Vector3.Distance(transform.position, wayPoints[curWaypoint]) > 0.3f && curWaypoint == wayPoints.Count - 1))
            {
                direction = wayPoints[curWaypoint] - transform.position;
                MovePlayer(direction, true);
            }
            else
            {
                curWaypoint++;
            }

            while (inBlock)
            {
                yield return null;
            }
        }

        // These run in sequence, so a random run that ends because a runner appeared falls through
        // to run blocking.
        if (gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.BALL_LIVE && ballManager.GetBallOwnerInfo() != this && !ballManager.HaveRunner())
        {
            yield return StartCoroutine(RunRandom(direction.normalized));
        }

        if (gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.BALL_LIVE && ballManager.GetBallOwnerInfo() != this && ballManager.HaveRunner())
        {
            yield return StartCoroutine(AI_RunBlocking());
        }
    }

    /// <summary>
    /// Wanders while the ball is live and no runner exists. Leaving the x band of ±23.8, or passing
    /// z 54.3 or 65 beyond the camera guide, flips that axis back inward; being at or behind the
    /// line pushes z forward. Every 4 seconds any uncorrected axis is rerolled to 0 or a random 0.5
    /// to 1 with a random sign, and MovePlayer normalises the result.
    /// </summary>
    private IEnumerator RunRandom(Vector3 direction)
    {
        float refreshTime = 0.0f;
        bool correctedX = false, correctedZ = false;

        while (gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.BALL_LIVE && !ballManager.HaveRunner())
        {
            correctedX = false;
            correctedZ = false;

            if (transform.position.x < -23.8f)
            {
                direction.x = 1.0f;
                correctedX = true;
            }
            else if (transform.position.x > 23.8f)
            {
                direction.x = -1.0f;
                correctedX = true;
            }

            if (transform.position.z > 54.3f || transform.position.z > playerController.cameraGuide.position.z + 65.0f)
            {
                direction.z = -1.0f;
                correctedZ = true;
                if (testing)
                {
                    Debug.Log("Z is too great");
                }
            }
            else if (transform.position.z <= gameManager.GetYard() && refreshTime >= refreshTime / 2.0f)
            {
                direction.z = 1.0f;
                correctedZ = true;
            }

            if (correctedX)
            {
                // A corrected axis keeps its sign but gets a random strength between 0.5 and 1.
                direction.x *= Random.Range(0.5f, 1.0f);
            }
            else if (refreshTime >= 4.0f)
            {
                direction.x = Random.Range(0, 2) * Random.Range(0.5f, 1.0f);
                if (Random.Range(0, 2) > 0)
                {
                    direction.x *= -1.0f;
                }
                if (testing)
                {
                    Debug.Log("New X: " + direction);
                }
            }

            if (correctedZ)
            {
                direction.z *= Random.Range(0.5f, 1.0f);
            }
            else if (refreshTime >= 4.0f)
            {
                direction.z = Random.Range(0, 2) * Random.Range(0.5f, 1.0f);
                if (Random.Range(0, 2) > 0)
                {
                    direction.z *= -1.0f;
                }
                if (testing)
                {
                    Debug.Log("New Z: " + direction);
                }
            }

            if (refreshTime >= 4.0f)
            {
                refreshTime = 0.0f;
            }

            MovePlayer(direction, true);
            yield return null;

            refreshTime += Time.deltaTime; 
        }

        // Leaves the controller idle when the loop ends for an AI player.
        if (!controlled)
        {
            controller.Move(Vector3.zero);
        }
    }

    /// <summary>
    /// Runs once per play, because falling stays set until NewPlay. It marks forward progress if
    /// the player was carrying, plays a fall animation chosen from the hit's direction in the
    /// body's local frame, zeroes velocity and credits the tackler with a tackle. Example: local
    /// hit (0.5, 0, -2) gives FallBackward.
    /// </summary>
    public void DoFall(ref Vector3 hitVelocity, PlayerInfo_2m tackler)
    {
        if (!falling)
        {
            Vector3 hit = master.InverseTransformDirection(hitVelocity);

            audioSource.PlayOneShot(SoundManager_2m.instance.hit_grunt[Random.Range(0, SoundManager_2m.instance.hit_grunt.Length)]);
            audioSource.volume = 0.5f;

            if (carryingBall)
            {
                ballManager.SetForwardProgress();
                anim.SetBool("Carrying", false);
            }

            // Forward or backward is chosen when the local z is larger than x in size; otherwise
            // right or left by the sign of x.
            if (Mathf.Abs(hit.z) > Mathf.Abs(hit.x))
            {
                if (hit.z > 0.0f)
                {
                    anim.SetTrigger("FallForward");
                }
                else
                {
                    anim.SetTrigger("FallBackward");
                }    
            }
            else
            {
                if (hit.x > 0.0f)
                {
                    anim.SetTrigger("FallRight");
                }
                else
                {
                    anim.SetTrigger("FallLeft");
                }    
            }

            anim.SetBool("Falling", true);
            falling = true;
            PlayerVelocity = Vector3.zero;
            tackledBy = tackler;
            tackler.playerStatistics.tackles += 1;
        }
    }

    /// <summary>
    /// The side with control must win a roll: an integer from me to me + handicap - 1 against the
    /// other player's rounded strength. Example on EASY, strength 0.6 against 0.62: rolls of 63 to
    /// 69 win, 7 in 10. The partner side, reached with hasControl false, enters the block without a
    /// roll. The cooldown starts whether or not the block took hold.
    /// </summary>
    public void AttemptBlocking(PlayerInfo_2m t, bool hasControl)
    {
        if (blockingCooldown > 0.0f && hasControl)
        {
            return;
        }

        blocker = t;

        float myStrength = 0.0f, bStrength = 0.0f;
        if (hasControl)
        {
            int me = Mathf.RoundToInt(strength * 100.0f), handicap = 3;
            switch (GameSettings_2m.GetDifficulty())
            {
                case (int)GameSettings_2m.Difficulty.EASY:
                    handicap = 10;
                    break;
                case (int)GameSettings_2m.Difficulty.NORMAL:
                    handicap = 5;
                    break;
                case (int)GameSettings_2m.Difficulty.HARD:
                    handicap = 3;
                    break;
            }
            int b = Mathf.RoundToInt(t.strength * 100.0f);

            myStrength = Random.Range(me, me + handicap);
            bStrength = b;

            if (myStrength > bStrength)
            {
                inBlock = true;
            }
        }
        else
        {
            inBlock = true;
        }

        if (inBlock)
        {
            anim.SetTrigger("EnterBlock");
            anim.SetBool("InBlock", true);
            StartCoroutine(InBlocking(hasControl));
        }
        StartCoroutine(StartBlockingCooldown());
    }

    /// <summary>
    /// Counts 0.75 seconds down in frame time and ends at exactly zero.
    /// </summary>
    private IEnumerator StartBlockingCooldown()
    {
        blockingCooldown = 0.75f;
        while (blockingCooldown > 0.0f)
        {
            yield return null;
            blockingCooldown -= Time.deltaTime;
        }
        blockingCooldown = 0.0f;
    }

    /// <summary>
    /// The controlling side creates the joint before calling the partner, because the partner
    /// copies blocker.blockJoint when it enters. At random intervals the controlling side pushes,
    /// while the partner rolls from its strength up to strength + handicap - 1 against the
    /// initiator's strength plus a difficulty bonus. Each failed roll widens the range by 2, so a
    /// partner at 60 facing 67 breaks free within a few rounds.
    /// </summary>
    private IEnumerator InBlocking(bool hasControl)
    {
        int myStrength = Mathf.RoundToInt(strength * 100.0f), bStrength = Mathf.RoundToInt(blocker.strength * 100.0f), handicap = 1;
        switch (GameSettings_2m.GetDifficulty())
        {
            case (int)GameSettings_2m.Difficulty.EASY:
                bStrength += 10;
                break;
            case (int)GameSettings_2m.Difficulty.NORMAL:
                bStrength += 5;
                break;
            case (int)GameSettings_2m.Difficulty.HARD:
                bStrength += 3;
                break;
            case (int)GameSettings_2m.Difficulty.LEGACY:
                bStrength += 2;
                break;
        }

        // Frees x and z movement so impulses can move the pair; the end of the block refreezes
        // everything.
        rb.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY;

        if (hasControl)
        {
            blockJoint = gameObject.AddComponent<FixedJoint>();
            blockJoint.connectedBody = blocker.rb;
            blocker.AttemptBlocking(this, false);
        }
        else
        {
            blockJoint = blocker.blockJoint;
        }

        while (inBlock && blockJoint != null && gameManager.GetPlayStatus() != 3)
        {
            float randomWait = Random.Range(0.5f, 1.5f);
            yield return Yielders.Get(randomWait);

            // State can change during the wait, so it is checked again before acting.
            if (!inBlock || blockJoint == null || gameManager.GetPlayStatus() == 3)
            {
                break;
            }

            if (hasControl)
            {
                MoveBlocker(hasControl);
            }
            else
            {
                if (!audioSource.isPlaying)
                {
                    audioSource.PlayOneShot(SoundManager_2m.instance.blocking[Random.Range(0, SoundManager_2m.instance.blocking.Length)]);
                    audioSource.volume = 0.05f;
                }

                double roll1 = Random.Range(myStrength, myStrength + handicap);
                double roll2 = bStrength;

                if (roll1 > roll2)
                {
                    // Destroying the shared joint also ends the controlling side's loop, which
                    // tests the joint for null.
                    Destroy(blockJoint);
                    inBlock = false;
                    break;
                }
                else
                {
                    handicap += 2;
                    MoveBlocker(hasControl);
                }
            }
        }

        audioSource.Stop();
        inBlock = false;
        anim.SetBool("InBlock", false);

        if (blockJoint != null)
        {
            Destroy(blockJoint);
        }
        blocker = null;
        rb.constraints = RigidbodyConstraints.FreezeAll;
        if (hasControl)
        {
            StartCoroutine(StartBlockingCooldown());
        }
    }

    /// <summary>
    /// The controlling side pushes itself along its own facing; the partner pushes the other player
    /// along the partner's facing. The impulse is 0.25 to 0.75 times strength, and if either body
    /// then exceeds 0.5, both are set to exactly 0.5 in their current directions, or stay zero.
    /// </summary>
    private void MoveBlocker(bool hasControl)
    {
        Vector3 blockForward = master.forward;
        float force = Random.Range(0.25f, 0.75f) * strength;

        if (hasControl)
        {
            rb.AddForce(blockForward * force, ForceMode.Impulse);
        }
        else
        {
            blocker.rb.AddForce(blockForward * force, ForceMode.Impulse);
        }

        if (rb.velocity.magnitude > 0.5f || blocker.rb.velocity.magnitude > 0.5f)
        {
            rb.velocity = rb.velocity.normalized * 0.5f;
            blocker.rb.velocity = blocker.rb.velocity.normalized * 0.5f;
        }
    }

    /// <summary>
    /// Picks the nearest of the 11 defenders once, then chases that one for the rest of the live
    /// play and attempts a block inside 1 unit.
    /// </summary>
    private IEnumerator AI_RunBlocking()
    {
        int i = 0;
        int dIndex = -1;
        float nearest = 100.0f, distance = 100.0f;
        Vector3 direction = Vector3.zero;
        Vector3 intPoint = Vector3.zero;

        for (i = 0; i < 11; i++)
        {
            distance = Vector3.Distance(transform.position, gameManager.Defensive_Player[i].player.transform.position);
            if (distance < nearest)
            {
                nearest = distance;
                dIndex = i;
            }
        }

        while (gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.BALL_LIVE)
        {
            direction = gameManager.Defensive_Player[dIndex].player.transform.position - transform.position;
            MovePlayer(direction, true);

            if (Vector3.Distance(gameManager.Defensive_Player[dIndex].player.transform.position, transform.position) < 1.0f)
            {
                AttemptBlocking(gameManager.Defensive_Player[dIndex].info, true);
            }

            if (inBlock)
            {
                while (inBlock && gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.BALL_LIVE)
                {
                    yield return null;
                }
                inBlock = false;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Linemen at indices 6 to 10 hold pocket offsets around offensive player 0; other indices use
    /// a zero offset. After the snap each unblocked frame seeks the nearest defender that is not
    /// blocked and has assignment 0, blocks inside 1 unit, chases otherwise, or returns to the
    /// pocket spot within 0.5 when none qualifies.
    /// </summary>
    private IEnumerator AI_Oline()
    {
        float distance = 100.0f, nearest = 100.0f;
        int dIndex = -1, i = 0;
        Vector3 offset = Vector3.zero;

        bool hasTarget = false;
        switch (index)
        {
            case 6:
                offset.z = 2.75f;
                break;
            case 7:
                offset.z = 2.0f;
                offset.x = -2.0f;
                break;
            case 8:
                offset.z = 0.5f;
                offset.x = -2.75f;
                break;
            case 9:
                offset.z = 2.0f;
                offset.x = 2.0f;
                break;
            case 10:
                offset.z = 0.5f;
                offset.x = 2.75f;
                break;
        }
        
        while (gameManager.GetPlayStatus() != (int)GameManager_2m.PlayStatus.BALL_LIVE)
        {
            yield return null;
        }

        while (gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.BALL_LIVE && !ballManager.HaveRunner())
        {
            dIndex = -1;
            nearest = 100.0f;

            if (!inBlock)
            {
                for (i = 0; i < 11; i++)
                {
                    distance = Vector3.Distance(transform.position, gameManager.Defensive_Player[i].player.transform.position);
                    if (distance < nearest && !gameManager.Defensive_Player[i].info.GetInBlock()
                        && gameManager.Defensive_Player[i].info.GetDefAssignment() == 0)
                    {
                        nearest = distance;
                        dIndex = i;
                    }
                }

                if (nearest < 1.0f && dIndex >= 0)
                {
                    AttemptBlocking(gameManager.Defensive_Player[dIndex].info, true);
                }

                if (!inBlock && dIndex >= 0)
                {
                    target = gameManager.Defensive_Player[dIndex].info;
                    Vector3 targetSpot = gameManager.Defensive_Player[dIndex].info.master.position;
                    if (targetSpot.z < gameManager.GetYard() + 0.5f)
                    {
                        hasTarget = true;
                    }
                    Vector3 direction = targetSpot - transform.position;
                    MovePlayer(direction, true);
                }
                else
                {
                    Vector3 targetSpot = gameManager.Offensive_Player[0].player.transform.position + offset;
                    Vector3 direction = Vector3.zero;
                    if (Vector3.Distance(transform.position, targetSpot) > 0.5f)
                    {
                        direction = targetSpot - transform.position;
                    }
                    else
                    {
                        direction = Vector3.zero;
                    }
                    MovePlayer(direction, true);
                }
            }
            else
            {
                // A block ends only when the joint is gone, which happens when either side
                // destroys it.
                while (blockJoint != null)
                {
                    yield return null;
                }
                inBlock = false;
            }

            yield return null;
        }

        // If the loop ended because a runner appeared, line play turns into run blocking.
        if (gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.BALL_LIVE && ballManager.HaveRunner())
        {
            StartCoroutine(AI_RunBlocking());
        }
    }

    #region Defense Machine
    /// <summary>
    /// Assignment codes are 0 for blitz, 1 for man and 2 for zone; AI_Oline only engages defenders
    /// with code 0.
    /// </summary>
    public void AI_DefensiveAssignment(bool blitz, GameManager_2m.Player p)
    {
        if (blitz)
        {
            defAssignment = 0;
            StartCoroutine(D_AI_Blitz(p));
        }
        else
        {
            defAssignment = 1;
            StartCoroutine(D_AI_Man(p));
        }
    }

    public void AI_DefensiveAssignment(int quad, int quadTotal, bool coverDeep)
    {
        defAssignment = 2;
        StartCoroutine(D_AI_Zone(quad, quadTotal, coverDeep));
    }

    /// <summary>
    /// FollowingTarget returns when the play ends or when this player goes for the ball, and the
    /// loop restarts it for as long as the ball is live.
    /// </summary>
    private IEnumerator D_AI_Blitz(GameManager_2m.Player p)
    {
        while (gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.PRESNAP)
        {
            yield return null;
        }

        while (gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.BALL_LIVE)
        {
            yield return StartCoroutine(FollowingTarget(p.info));
        }

        live_isMoving = false;
        isFollowing = false;
        curWaypoint = 0;
        controller.Move(Vector3.zero);
        rb.velocity = Vector3.zero;
    }

    /// <summary>
    /// Picks trailing or leading coverage at random, except for slot 4, which never trails, and
    /// claims the receiver. Slots 2 and 3 shade over the receiver's x before the snap. When live,
    /// the player shadows with MovePlayer's coverage offsets, waits out catch attempts and turns to
    /// pursuit once a runner exists.
    /// </summary>
    private IEnumerator D_AI_Man(GameManager_2m.Player p)
    {
        Vector3 preSnapPos = new Vector3(0.0f, 0.0f, 0.0f);
        bool under = false;

        if (posIndex != 4 && Random.Range(0, 2) == 1)
        {
            under = true;
        }

        p.info.isFollowedMan = true;

        if (posIndex == 2 || posIndex == 3)
        {
            transform.position = new Vector3(p.player.transform.position.x, 0.0f, transform.position.z);
        }

        while (gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.PRESNAP)
        {
            if (posIndex == 2 || posIndex == 3)
            {
                preSnapPos.x = p.player.transform.position.x;
                Vector3 direction;

                if (Mathf.Abs(preSnapPos.x - transform.position.x) > 0.5f)
                {
                    preSnapPos.z = transform.position.z;
                    direction = preSnapPos - transform.position;
                }
                else
                {
                    direction = Vector3.zero;
                }

                MovePlayer(direction, true);
            }
            yield return null;
        }

        isFollowing = true;
        target = p.info;

        yield return null;

        while (gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.BALL_LIVE)
        {
            MovePlayer(p.player.transform.position, under, false);
            yield return null;

            while (goingForBall)
            {
                yield return null;
            }

            if (ballManager.GetBallOwner() != null && ballManager.HaveRunner())
            {
                yield return StartCoroutine(FollowingTarget(ballManager.GetBallOwnerInfo()));
            }
        }

        if (interceptor.isRunning)
        {
            interceptor.forceStop = true;
            yield return null;
        }

        live_isMoving = false;
        isFollowing = false;
        curWaypoint = 0;
        controller.Move(Vector3.zero);
        rb.velocity = Vector3.zero;
    }

    /// <summary>
    /// Covers the lane from ReturnQuadrant, whose half-width is xRadius, e.g. 8.128 with three
    /// lanes. Before the snap slots 2 and 3 shade over the nearest unclaimed offensive player 1 to
    /// 5 in the lane. When live, one interceptor per player 1 to 5 predicts positions. Deep cover
    /// follows the furthest prediction past the centre; otherwise it follows the nearest one in the
    /// lane not marked isFollowedZone.
    /// </summary>
    private IEnumerator D_AI_Zone(int quad, int quadTotal, bool coverDeep)
    {
        Vector3 center = ReturnQuadrant(quad, quadTotal, coverDeep);
        PlayerInfo_2m t = null;

        float refreshTime = 0.0f;
        float nearest = 100.0f, furthest = -100.0f, distance = 0.0f;
        int oIndex = -1;
        int i = 0;
        Vector3 projSpot = center;
        float xRadius = 48.768f / quadTotal / 2.0f;

        isCoveringDeep = coverDeep;
        bool under = false;
        if (!coverDeep && Random.Range(0, 2) == 1)
        {
            under = true;
        }

        if (posIndex == 2 || posIndex == 3)
        {
            transform.position = new Vector3(center.x, 0.0f, transform.position.z);
        }

        while (gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.PRESNAP)
        {
            if (posIndex == 2 || posIndex == 3)
            {
                projSpot.z = gameManager.GetYard() + 2.75f;
                nearest = 100.0f;
                oIndex = -1;

                for (i = 1; i < 6; i++)
                {
                    distance = Mathf.Abs(center.x - gameManager.Offensive_Player[i].player.transform.position.x);
                    if (distance <= xRadius)
                    {
                        if ((t != null && t == gameManager.Offensive_Player[i].info || t == null && !gameManager.Offensive_Player[i].info.isFollowedMan) 
                            && distance < nearest)
                        {
                            nearest = distance;
                            projSpot.x = gameManager.Offensive_Player[i].player.transform.position.x;
                            oIndex = i;
                        }
                    }
                }

                if (oIndex > 0)
                {
                    gameManager.Offensive_Player[oIndex].info.isFollowedMan = true;
                    t = gameManager.Offensive_Player[oIndex].info;
                }
                else if (t != null)
                {
                    t.isFollowedMan = false;
                    t = null;
                }

                if (Vector3.Distance(transform.position, projSpot) > 0.5f)
                {
                    MovePlayer(projSpot - transform.position, true);
                }
                else
                {
                    MovePlayer(Vector3.zero, true);
                }
            }

            yield return null;
        }

        nearest = 100.0f;
        // oIndex is at least 1 whenever a player was picked, since the scans start at offensive
        // slot 1.
        if (oIndex > 0)
        {
            gameManager.Offensive_Player[oIndex].info.isFollowedMan = false;
        }
        oIndex = -1;
        t = null;

        // Without an active game the coroutine ends before any live coverage starts.
        if (!gameManager.GetActiveGame())
        {
            yield break;
        }

        List<Interceptor> interceptors = new List<Interceptor>();
        for (i = 0; i < 5; i++)
        {
            interceptors.Add(new Interceptor());
        }

        Vector3[] lastSpots = new Vector3[5];

        for (i = 1; i < 6; i++)
        {
            if (!interceptors[i - 1].isRunning)
            {
                interceptors[i - 1].LoadTarget(ref gameManager.Offensive_Player[i].info, this);
                this.StartCoroutineAsync(InterceptionPoint_Background(interceptors[i - 1]));
                lastSpots[i - 1] = interceptors[i - 1].GetPoint();
            }
        }

        while (gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.BALL_LIVE)
        {
            oIndex = -1;
            nearest = 100.0f;
            furthest = -100.0f;

            for (i = 0; i < interceptors.Count; i++)
            {
                Vector3 tempSpot = interceptors[i].GetPoint();

                if (coverDeep && tempSpot.z > center.z)
                {
                    distance = tempSpot.z;
                    if (distance > furthest && Mathf.Abs(center.x - tempSpot.x) <= xRadius)
                    {
                        projSpot = tempSpot;
                        furthest = distance;
                        oIndex = i + 1;
                    }
                }
                else if (!coverDeep)
                {
                    distance = Mathf.Abs(center.x - tempSpot.x);
                    if (distance < nearest && distance <= xRadius && !gameManager.Offensive_Player[i + 1].info.isFollowedZone)
                    {
                        projSpot = tempSpot;
                        nearest = distance;
                        oIndex = i + 1;
                    }
                }
            }

            if (oIndex < 0)
            {
                isFollowing = false;
                if (testing)
                {
                    Debug.Log("No index");
                }

                if (Vector3.Distance(transform.position, center) > 1.0f)
                {
                    MovePlayer(center - transform.position, true);
                }
                else
                {
                    MovePlayer(Vector3.zero, true);
                }
            }
            else
            {
                if (testing)
                {
                    Debug.Log("Following Index: " + oIndex);
                }

                // Releases the mark on the previously followed player when the choice changes.
                if (t != null && t != gameManager.Offensive_Player[oIndex].info)
                {
                    if (coverDeep)
                    {
                        if (t.isFollowedZone)
                        {
                            t.isFollowedZone = false;
                        }
                    }
                    else
                    {
                        if (t.isFollowedMan)
                        {
                            t.isFollowedMan = false;
                        }
                    }
                }

                t = gameManager.Offensive_Player[oIndex].info;
                isFollowing = true;
                if (coverDeep)
                {
                    t.isFollowedZone = true;
                }
                else
                {
                    t.isFollowedMan = true;
                }
                

                MovePlayer(projSpot, under, false);
            }

            yield return null;

            while (goingForBall)
            {
                yield return null;
            }

            // Once a runner exists, all five searches are stopped and the zone turns into pursuit
            // of the carrier.
            if (ballManager.GetBallOwner() != null && ballManager.HaveRunner())
            {
                for (i = 0; i < interceptors.Count; i++)
                {
                    if (interceptors[i].isRunning)
                    {
                        interceptors[i].forceStop = true;
                    }
                }
                yield return StartCoroutine(FollowingTarget(ballManager.GetBallOwnerInfo()));
            }
        }

        for (i = 0; i < interceptors.Count; i++)
        {
            if (interceptors[i].isRunning)
            {
                interceptors[i].forceStop = true;
            }
        }
        yield return null;

        live_isMoving = false;
        isFollowing = false;
        controller.Move(Vector3.zero);
        rb.velocity = Vector3.zero;
    }

    /// <summary>
    /// Returns the lane centre at the line plus 14.63 for deep cover or 5.5 otherwise, capped at z
    /// 43. An out-of-range lane count or index returns the zero vector. Example: quad 1 of 3, not
    /// deep, yard 20 gives (0, 0, 25.5).
    /// </summary>
    private Vector3 ReturnQuadrant(int quad, int quadTotal, bool coverDeep)
    {
        float yOffset = coverDeep ? 14.63f : 5.5f;

        int quadTotalIndex = quadTotal - 1;
        if (quadTotalIndex > zoneQ.quad.Count - 1)
        {
            return Vector3.zero;
        }

        if (quad > zoneQ.quad[quadTotalIndex].Length - 1)
        {
            return Vector3.zero;
        }

        Vector3 trueQuad = zoneQ.quad[quadTotalIndex][quad];
        trueQuad.z = gameManager.GetYard() + yOffset;
        if (trueQuad.z > 43.0f)
        {
            trueQuad.z = 43.0f;
        }
        return trueQuad;
    }

    /// <summary>
    /// The tackler commits once per play, since falling stays set even if the tackle fails. Against
    /// a plowing carrier both roll: the tackler from strength×100 up to +9 and the carrier up to
    /// +10. If the carrier rolls higher, the tackler falls back and its collider becomes a trigger;
    /// otherwise the carrier falls.
    /// </summary>
    public void AttemptTackle(PlayerInfo_2m p, ref Vector3 hitVelocity)
    {
        if (falling)
        {
            return;
        }

        anim.SetTrigger("Tackle");
        falling = true;

        float myStrength = 0.0f, pStrength = 0.0f;

        if (p.GetIsPlowing())
        {
            int me = Random.Range((int)(strength * 100), (int)((strength * 100) + 10));
            int b = Random.Range((int)(p.strength * 100), (int)((p.strength * 100) + 11));

            myStrength = me;
            pStrength = b;

            if (pStrength > myStrength)
            {
                anim.SetTrigger("FallBackward");
                collider.isTrigger = true;
                return;
            }
        }

        p.DoFall(ref hitVelocity, this);
    }
    #endregion

    /// <summary>
    /// Only a defender touching the ball owner on the same layer during a live ball attempts a
    /// tackle, using its own last MovePlayer velocity as the hit.
    /// </summary>
    private void OnCollisionEnter(Collision other)
    {
        if (gameManager.GetPlayStatus() != (int)GameManager_2m.PlayStatus.BALL_LIVE)
        {
            return;
        }

        if (other.gameObject.layer == gameObject.layer && !offense && other.gameObject == ballManager.GetBallOwner())
        {
            AttemptTackle(ballManager.GetBallOwnerInfo(), ref velocity);
        }
    }

    /// <summary>
    /// Slots outside each side's listed range return an empty tag.
    /// </summary>
    private string GetPosTag()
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
            }
        }
        return "";
    }

    /// <summary>
    /// Synchronous form of the interceptor search. A standing target returns its own position;
    /// otherwise time steps by 0.2 until the gap stops shrinking, returning the previous point.
    /// Passing time 100 returns the zero vector.
    /// </summary>
    private Vector3 InterceptionPoint(PlayerInfo_2m t)
    {
        Vector3 tVel = t.controlled ? t.rb.velocity : t.controller.velocity;
        
        if (tVel == Vector3.zero)
        {
            return t.transform.position;
        }

        Vector3 tPos = t.transform.position, prevPoint = t.transform.position, point;
        float distance;

        float myTime = 0.0f, tTime = 0.0f;
        float timeDif = 100.0f, minTimeDif = 100.0f, lastDif = 100.0f;

        float maxParameter = 100.0f, interval = 0.2f;
        while (true)
        {
            point = t.transform.position + (tVel * tTime);

            if (point.x > 24.384f)
            {
                point.x = 24.384f;
            }
            else if (point.x < -24.384f)
            {
                point.x = -24.384f;
            }

            if (point.z > 54.864f)
            {
                point.z = 54.864f;
            }
            else if (point.z < -54.864f)
            {
                point.z = -54.864f;
            }
            
            if (Mathf.Abs(point.x) == 24.384f && Mathf.Abs(point.z) == 54.864f)
            {
                return point;
            }
            
            distance = Vector3.Distance(transform.position, point);
            myTime = distance / PlayerSpeed;
            timeDif = Mathf.Abs(tTime - myTime);

            if(timeDif < lastDif)
            {
                lastDif = timeDif;
                prevPoint = point;
                tTime += interval;

                if (tTime > maxParameter)
                {
                    return Vector3.zero;
                }
            }
            else
            {
                break;
            }
        }

        return prevPoint;
    }

    /// <summary>
    /// Drives the shared interceptor: after each finished search it commits the point, sets time to
    /// -0.2 so the next step starts at 0, and yields a frame. Steps between commits do not yield,
    /// and after time 30 the best point so far is committed. The search reads this player's
    /// PlayerSpeed at every step.
    /// </summary>
    private IEnumerator InterceptionPoint_Background()
    {
        interceptor.isRunning = true;
        while (!interceptor.forceStop)
        {
            if (interceptor.PredictPoint(PlayerSpeed))
            {
                interceptor.UpdatePoint();
                interceptor.time = -0.2f;
                yield return null;
            }

            interceptor.time += 0.2f;

            if (interceptor.time > 30.0f)
            {
                interceptor.UpdatePoint();
                interceptor.time = 0.0f;
                yield return null;
            }
        }
        interceptor.isRunning = false;
    }

    /// <summary>
    /// Same search for one zone interceptor, but passing time 100 ends the coroutine and leaves the
    /// last committed point in place.
    /// </summary>
    private IEnumerator InterceptionPoint_Background(Interceptor _interceptor)
    {
        _interceptor.isRunning = true;
        while (!_interceptor.forceStop)
        {
            if (_interceptor.PredictPoint(PlayerSpeed))
            {
                _interceptor.UpdatePoint();
                _interceptor.time = -0.2f;
                yield return null;
            }

            _interceptor.time += 0.2f;

            if (_interceptor.time > 100.0f)
            {
                break;
            }

            if (_interceptor.time % 20.0f == 0.0f)
            {
                yield return null;
            }
        }
        _interceptor.isRunning = false;
    }
}
