using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using CnControls;
using TMPro;

public class PlayerControls_2m : MonoBehaviour
{
  /*- Usefull Objects -*/
  public GameManager_2m gameManager;
  public BallManager_2m ballManager;
  public Transform cameraGuide;
  public Camera gameCamera, overlayCamera; 
  public Rigidbody football;   // needed to apply force when passing
  public LayerMask livePlay_layerMask;
  public LayerMask prePlay_layerMask;
  public LayerMask ground_layerMask;
  public LayerMask player_layerMask;

  [System.Serializable]
  public class Effects
  {
    public ParticlePlayground.PlaygroundParticlesC weakPass = new ParticlePlayground.PlaygroundParticlesC();
    public ParticlePlayground.PlaygroundParticlesC bulletPass = new ParticlePlayground.PlaygroundParticlesC();
    public ParticlePlayground.PlaygroundParticlesC touchPass = new ParticlePlayground.PlaygroundParticlesC();
    public ParticlePlayground.PlaygroundParticlesC playerSelect = new ParticlePlayground.PlaygroundParticlesC();
    public ParticlePlayground.PlaygroundParticlesC hitGround = new ParticlePlayground.PlaygroundParticlesC();
  }
  public Effects effect = new Effects();

  [System.Serializable]
  public class Objects
  {
    public Collider[] ground;  // allow the user to select player ground plane
    public Collider[] outOfBounds; // colliders that will cause week long play
    public Collider endzoneNorth;
    public Collider endzoneSouth;
  }
  public Objects objects;

  /*- Interface Items -*/
  [System.Serializable]
  public struct UI_Items
  {
    public BoxCollider joystick;
    public BoxCollider action;
    public BoxCollider timeout;
    public GameObject audibles;
    public GameObject moves;
    public UnityEngine.UI.Image movesRefresh;
    public GameObject[] passButton;
    public GameObject[] runButton;
  }
  public UI_Items ui;

  private bool readInput, tap, doubleTap, ballThrown, touchPass;
  private Vector3 tapPosition, hitPoint; // where user taps screen and the world location of that tap
  private float doubleTapDelay;
  private Vector2 startPosition;
  private float yOffset = 0.08f; // height off the ground for route lines
  private bool drawingRoute;
  private int routeIndex;  // Needed for Multi-Touch Input
  private float t; // needed for input polling
  private bool isPerforming;
  private float maxThrowPower = 27f;

  // Handles all player movement
  private bool running;       // is player running?
  private Vector3 targetVelocity; // direction player is to move towards
  private float moveCooldown; // prevent move spamming
  public GameManager_2m.Player player;  // which player is currently being controlled
  public GameManager_2m.Player Player 
  {
    get 
    { 
      return player;
    }

    set 
    { 
      if (value != null) // always a change
      {
        // Only one player is unfrozen at a time. The previous one is frozen on all axes and loses
        // control before the new one takes over.
        if (player != null)
        {
          // Lock player in place
          player.info.rb.constraints = RigidbodyConstraints.FreezeAll;
          player.info.controlled = false;
        }

        // Ensure compliance with expectations
        value.info.rb.constraints = RigidbodyConstraints.None;
        // Physics may neither rotate the new player nor move it vertically. It can move only
        // across the field plane.
        value.info.rb.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY;
      }

      player = value;
      player.info.controlled = true;
    }
  }

  private GameManager_2m.Player selectedPlayer; // player that is being selected
  private GameManager_2m.Player SelectedPlayer 
  {
    get 
    {
      return selectedPlayer;
    }

    set 
    { 
      // Icons are hidden on deselect only when hidePlayerIcons is set. Otherwise they stay visible
      // after the selection moves on.
      if (selectedPlayer != null && gameManager.hidePlayerIcons) {
        // Hide Icon from previously selected player
        selectedPlayer.info.icon.gameObject.SetActive(false);
      }

      selectedPlayer = value;

      if (selectedPlayer != null) {
        // Show Icon on currently selected player
        selectedPlayer.info.icon.gameObject.SetActive(true);
        // SelectEffect exits at once if the indicator is already emitting. The running one follows
        // the selectedPlayer field, so switching selection never starts a second follower.
        StartCoroutine( SelectEffect() );
      }
    }
  }


  // Audible's
  public TextMeshPro audibleTMP;
  [System.Serializable]
  public class Routes 
  {
    public List <Vector3> wr1points = new List< Vector3>();
    public List <Vector3> wr2points = new List< Vector3>();
    public List <Vector3> wr3points = new List< Vector3>();
    public List <Vector3> te1points = new List< Vector3>();
    public List <Vector3> rb1points = new List< Vector3>();
    public Vector3 wr1pos;
    public Vector3 wr2pos;
    public Vector3 wr3pos;
    public Vector3 te1pos;
    public Vector3 rb1pos;
    public bool isLoaded;
  }

  // Camera Handler
  private Vector3 camPos;
  private Vector3 camRotOrig; // Camera Rotation starting position

  public Routes[] audible = new Routes[4];



  /*- Setup -*/
  void Start ()
  {
    // This is captured once, and every pre-snap restores it.
    camRotOrig = gameCamera.transform.eulerAngles;
  }



  // Subscribe To GameManager's PlayStatus Event
  private void OnEnable() { gameManager.PlayStatusChanged += NewPlayStatus; }
  /// <summary>
  /// Unsubscribing here pairs with OnEnable, so a disabled component receives no status changes.
  /// </summary>
  private void OnDisable() { gameManager.PlayStatusChanged -= NewPlayStatus; }

  // PlayStatus Changer
  /* 
    PlayStatus 0 == PostPlay
    PlayStatus 1 == PrePlay
    PlayStatus 2 == LivePlay
    PlayStatus 3 == TimeOut
  */
  private void NewPlayStatus(int status)
  {
    switch (status)
    {
      case 0: // PostPlay
      break;

      case 1: // PrePlay
        ShowQBActionSet(false);
        ShowMoveSet(false);
        ui.audibles.SetActive(true);
        // Each pre-play returns control to Offensive_Player[0] and freezes whoever was controlled
        // before.
        Player = gameManager.Offensive_Player[0];
      break;

      case 2: // LivePlay
        ui.audibles.SetActive(false);
        ShowQBActionSet(true);
      break;

      case 3: // TimeOut
        ShowQBActionSet(false);
        ShowMoveSet(false);
      break;
    }
  }



  public bool IsDrawingRoute()
  {
    return drawingRoute;
  }

  
  // Initializes the controls after the gameManager has loaded any player data
  public void Initialize()
  {
    doubleTapDelay = 0.2f;
    readInput = false;
    ballThrown = false;
    SelectedPlayer = null;
    ui.moves.SetActive(false);

    // Each coroutine below runs until GetActiveGame turns false, so calling Initialize again
    // during an active game starts second copies of them.
    StartCoroutine( CameraHandler() );

    readInput = true;
    StartCoroutine( PollInput() );
    StartCoroutine( Movement() );
    StartCoroutine( MovePlayer() );
  }



  private IEnumerator CameraHandler()
  {
    while ( gameManager.GetActiveGame() )
    {
      if ( gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.PRESNAP )
      {
        // Always keep camera centered behind the QB
        camPos.x = 0f;
        camPos.y = 13f;
        camPos.z = gameManager.GetYard() - 17.966f;
        cameraGuide.position = camPos; 
        // The pre-snap camera is placed once, and the rotation from Start is restored. This undoes
        // LookAt calls made during earlier plays.
        gameCamera.transform.eulerAngles = camRotOrig;

        // This waits here until the status leaves PRESNAP, so the camera is not re-placed every
        // frame.
        while ( gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.PRESNAP )
        {
          yield return null;
          if ( !gameManager.GetActiveGame() )
            break;
        }
      }

      else if ( gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.BALL_LIVE )
      {
        // Each sub-coroutine returns when its own condition ends. This loop then chooses again on
        // the next frame.
        if ( ballManager.GetBallInAir() || ballManager.HaveRunner() ) // Camera is ball focused
          yield return StartCoroutine( CameraOnBall() );
        else  // Camera is player focused 
          yield return StartCoroutine( CameraOnPlayer() );
      }

      yield return null;
    }
  }


  // Camera follows controlled player
  private IEnumerator CameraOnPlayer()
  {
    while (ballManager.GetBallOwner() != null && ( !ballManager.HaveRunner() && gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.BALL_LIVE) )
    {
      // Always keep camera centered behind the player
      camPos.x = Player.player.transform.position.x;
      camPos.y = 13f;
      camPos.z = Player.player.transform.position.z - 13.716f; // 15 yards behind player;
      cameraGuide.position = camPos; 

      yield return null;
    }
  }


  // Camera follows football throughout trajectory
  private IEnumerator CameraOnBall()
  {
    var startPos = cameraGuide.position;
    float distance = Vector3.Distance(startPos, ballManager.GetLandingPosition());
    float t = 0;
    float yDif = touchPass ? 5f : 3.5f;
    while (ballManager.GetBallInAir() && gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.BALL_LIVE)
    {
      startPos = cameraGuide.position;
      // Touch passes ease in at 0.1 per second (10 s to reach t = 1) and bullet passes at 0.5 (2
      // s). startPos is re-read every frame, so the guide closes a fraction t of the remaining gap
      // each frame rather than following one straight lerp.
      t += touchPass ? Time.deltaTime * 0.1f : Time.deltaTime * 0.5f;
      // Calculate position relative to football
      camPos = football.position;
      camPos.y += yDif;
      camPos.z -= 4f; // behind football
      if (t <= 1f)
        cameraGuide.position = Vector3.Lerp(startPos, camPos, t);
      else
        cameraGuide.position = camPos;
      gameCamera.transform.LookAt(football.transform);

      yield return null;
    }

    // Once player has ball, refocus camera on player
    t = 0f;
    // This phase starts from the camera's own position, not the guide's. It reaches the carrier
    // after 0.5 s, because t grows by 2 per second.
    startPos = gameCamera.transform.position;
    while (ballManager.GetBallOwner() != null && (gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.BALL_LIVE) )
    {
      t += Time.deltaTime * 2f;
      camPos = ballManager.GetBallOwner().transform.position;
      camPos.y += 3f;
      camPos.z -= 4f; // behind ball carrier
      if (t <= 1f)
        cameraGuide.position = Vector3.Lerp(startPos, camPos, t);
      else
        cameraGuide.position = camPos;
      Vector3 lookAtTarget = ballManager.GetBallOwner().transform.position;
      lookAtTarget.y = 1.5f;
      gameCamera.transform.LookAt(lookAtTarget);

      yield return null;
    }
  }




  // Player Movement Input
  private IEnumerator PollInput()
  {
    while (gameManager.GetActiveGame()) 
    {
      // Play hasn't started yet
      if ( gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.PRESNAP )
      {
        // Starts play when QB starts moving
        if ( (CnInputManager.GetAxis("Horizontal") != 0 || CnInputManager.GetAxis("Vertical") != 0) )
        {
          // The status flips to BALL_LIVE one frame after the stick first moves, and only then
          // does the ball go to the controlled player.
          yield return null; // Delay one frame to ensure player movement gets initialized before play starts
          gameManager.ChangePlayStatus((int)GameManager_2m.PlayStatus.BALL_LIVE);
          ballManager.ChangeBallerOwner(Player.info);
        } 

        // Check for player to select 
        for (int i = 0; i < CnInputManager.TouchCount; i++)
        {
          if ( CnInputManager.GetTouch(i).phase == TouchPhase.Began)
          {
            Ray ray;
            RaycastHit hit;
            ray = gameCamera.ScreenPointToRay( CnInputManager.GetTouch(i).position );

            // With nothing selected, the prePlay mask is used. Once a player is selected, only
            // player_layerMask and then ground_layerMask are tested.
            if ( SelectedPlayer == null ) // No selected player. Check prePlay_layerMask to allow selection of second and third receivers
            {
              if ( Physics.Raycast(ray, out hit, 100f, prePlay_layerMask))
              {
                if (TappedPlayer(hit.collider))
                {
                  routeIndex = CnInputManager.GetTouch(i).fingerId;
                  StartCoroutine(DrawRoute( hit.point ));
                }            
              }
            }

            // Already have one player selected. Check for second player selection
            else 
            { 
              if ( Physics.Raycast(ray, out hit, 100f, player_layerMask) )
              {
                // Tapping the selected player again deselects it, and tapping another one switches
                // to it, so a route starts only if something is still selected afterwards.
                TappedPlayer(hit.collider);
              
                // Start drawing route if a player is still selected
                if (SelectedPlayer != null)
                {
                  routeIndex = CnInputManager.GetTouch(i).fingerId;
                  StartCoroutine(DrawRoute( hit.point ));
                }
              }           
              // Player wants to change the position that player moves to
              else if ( Physics.Raycast(ray, out hit, 100f, ground_layerMask) )
              {
                // Send selected player to designated spot on field
                SelectedPlayer.info.MoveToSpot(hit.point);
                // A ground tap consumes the selection after MoveToSpot, so the next tap starts a
                // fresh selection.
                SelectedPlayer = null; 
                StartCoroutine( HitGroundEffect(hit.point) );
              }
            }
          }
        }
      }


      // Play has started. Check for football throw
      else if (gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.BALL_LIVE && Player.info.InPassMode() && !ballManager.HaveRunner() )
      {
        for (int i = 0; i < CnInputManager.TouchCount; i++)
        {
          Ray ray;
          RaycastHit hit;

          if ( CnInputManager.GetTouch(i).phase == TouchPhase.Began)
          {
            // Initial touch, enable pass pending second touch
            tapPosition =  CnInputManager.GetTouch(i).position;
            ray = gameCamera.ScreenPointToRay( tapPosition );

            // Taps on the joystick or action colliders are ignored. A throw starts only while the
            // ball is not in the air and is owned by the controlled player.
            if (Physics.Raycast(ray, out hit, 100f, livePlay_layerMask) && hit.collider != ui.joystick && hit.collider != ui.action
                && ( !ballManager.GetBallInAir() && ballManager.GetBallOwner() == Player.player ) )
            {
              hitPoint = hit.point; // record where the touch happend
              Player.info.StartThrow();
              Player.info.anim.SetTrigger("PassBullet"); // initialize animation
              PassTouch(false); // show bullet pass
              t = 0f;
              // This waits up to doubleTapDelay (0.2 s) for a second Began on the same touch
              // index, which turns the pending bullet pass into a touch pass. If the player starts
              // falling, the wait ends and no throw happens at all.
              while (t < doubleTapDelay && !Player.info.GetFalling() ) // wait for possible second tap
              {
                yield return null;
                t += Time.deltaTime;
                // Touches can end during the wait, so index i is checked against the current count
                // before GetTouch.
                if (i < CnInputManager.TouchCount)
                { 
                  if ( CnInputManager.GetTouch(i).phase == TouchPhase.Began) 
                  {
                    tapPosition = CnInputManager.GetTouch(i).position;
                    ray = gameCamera.ScreenPointToRay( tapPosition );
                    if ( Physics.Raycast(ray, out hit, 100f, livePlay_layerMask) )
                    {
                      hitPoint = hit.point;
                      // This marks the touch pass so ThrowBall picks 45 degrees and the check
                      // after the loop does not throw a second time.
                      doubleTap = true;
                      PassTouch(true); // show touch pass
                      ThrowBall();
                      Debug.Log("Double tapped");
                      break;
                    }
                  }
                }
              }

              // If no second tap, throw standard football
              if (!doubleTap && !Player.info.GetFalling() )
              {
                ThrowBall();
              }
              
            }
          }
        }
      }

      ResetInput();  // reset the input for the next frame
      yield return null;
    }
  }



  public void SetInputStatus(bool status)
  {
    readInput = status;
  }

  public bool GetBallThrown()
  {
    return ballThrown;
  }


  // reset the input for next frame
  private void ResetInput()
  {
    doubleTap = false;
    ballThrown = false;
  }




  // Translates user input directly into player movement
  private IEnumerator Movement()
  {
    bool first = true;
    yield return null; // Delay one frame to ensure player movement gets initialized before play starts
    while ( gameManager.GetActiveGame() )
    {
      if ( gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.BALL_LIVE )
      {
        // Delay one frame before movement begins to avoid null reference error
        if (first)
        {
          first = false;
          // Each time live play begins with the `first` flag set, stick input is skipped for one
          // frame before it is read.
          yield return null;
        }

        // Regulates player input by inital locked velocity while player falls
        if (Player != null) // don't allow movement if pass pending
        {
          // While the player is falling or doing a juke, dive or plow, stick input is dropped and
          // the target velocity is held at zero, so only the move coroutine positions the player.
          if ( !Player.info.GetFalling() && !isPerforming )
          {
            targetVelocity.x = CnInputManager.GetAxis("Horizontal");
            targetVelocity.z = CnInputManager.GetAxis("Vertical");
          }

          else if (targetVelocity != Vector3.zero)
            targetVelocity = Vector3.zero; 
        }
        else if (targetVelocity != Vector3.zero)
          targetVelocity = Vector3.zero;
      }

      else if (targetVelocity != Vector3.zero)
      {
        targetVelocity = Vector3.zero; 
        first = true;
      }

      yield return null;
    }
  }




  // Physically Moves the player on the field. (Enabled in update so player movement can be smooth)
  private IEnumerator MovePlayer()
  {
    // This runs on the physics step, so velocity is applied in step with the rigidbody.
    yield return Yielders.FixedUpdate; // Start once first frame is rendered
    while ( gameManager.GetActiveGame() )
    {
      if (Player != null)
      {
        // Respond to player input and handle player rotation / ball movement
        if (gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.BALL_LIVE && !isPerforming )
        {
          Player.info.MovePlayer(targetVelocity, false);
        }

        else if (gameManager.GetPlayStatus() == 3 ) // TimeOut. Any moves the player was performing become invalid
        {
          // In time-out the controlled player is frozen on every axis, and any leftover velocity
          // is zeroed through MovePlayer.
          if (Player.info.rb.constraints != (RigidbodyConstraints.FreezeAll) )
            Player.info.rb.constraints = (RigidbodyConstraints.FreezeAll);
          
          if (Player.info.rb.velocity != Vector3.zero)
            Player.info.MovePlayer(Vector3.zero, false);
        }
      }

      yield return Yielders.FixedUpdate;
    }
  }



  // Juke moves player horizontally
  public void DoJuke(bool rightJuke)
  {
    if ( Player.info.GetFalling() )
      return;

    if (moveCooldown <= 0f && !isPerforming)
    {
      Debug.Log("Juking");
      // 1.8288 m is 2 yards. The offset is sideways in the frame of info.master and is then made
      // absolute by adding the player's position.
      Vector3 jukeDir = rightJuke ? Vector3.right * 1.8288f : Vector3.left * 1.8288f;
      jukeDir = Player.info.master.TransformDirection(jukeDir);
      jukeDir += Player.player.transform.position;

      StartCoroutine(DoingJuke(rightJuke, jukeDir));
      // The 1 s cooldown starts together with the move, so it overlaps the move's own duration.
      StartCoroutine(DoCooldown(1f));
    }
  }


  // Performs the Juke move
  private IEnumerator DoingJuke(bool rightJuke, Vector3 jukeDir)
  {
    // isPerforming blocks new moves and stick input. Every path out of this coroutine must clear
    // it.
    isPerforming = true;

    // Juke left or right based on which button is pressed
    Player.rb.velocity = Vector3.zero;
    Player.info.anim.SetTrigger(rightJuke ? "JukeRight" : "JukeLeft");
    var start = Player.player.transform.position;
    float percentage = 0f;
    
    // Juke physically moves player until either the player falls or the juke duration ends
    while ( !Player.info.GetFalling() && percentage <= 1f)
    {
      // At 4 per second the juke lasts about 0.25 s. The last step can push percentage past 1, but
      // Vector3.Lerp clamps, so the player ends exactly on jukeDir.
      percentage += Time.deltaTime * 4;
      Player.player.transform.position = Vector3.Lerp(start, jukeDir, percentage);
      yield return null;
    }

    isPerforming = false;
  }




  // Dive moves player two yards downfield in a diving motion
  public void DoDive()
  {
    if ( Player.info.GetFalling() )
      return;

    if (moveCooldown <= 0f && !isPerforming)
    {
      // Dive moves player two yards downfield in a diving motion
      Vector3 diveDir = Vector3.forward * 1.8288f;
      diveDir = Player.info.master.TransformDirection(diveDir);
      diveDir += Player.player.transform.position;

      StartCoroutine(DoingDive(diveDir));
      StartCoroutine(DoCooldown(1f));
    }
  }

  // Performs the Dive move
  private IEnumerator DoingDive(Vector3 diveDir)
  {
    isPerforming = true;

    // Move forward / dive into the ground
    Player.rb.velocity = Vector3.zero;
    Player.info.anim.SetTrigger("Dive");
    var start = Player.player.transform.position;
    float percentage = 0f;
    
    // Dive physically moves player until the player falls or the dive ends
    while ( !Player.info.GetFalling() && percentage <= 1f)
    {
      // At 5 per second the dive lasts about 0.2 s and ends exactly on diveDir.
      percentage += Time.deltaTime * 5;
      Player.player.transform.position = Vector3.Lerp(start, diveDir, percentage);
      yield return null;
    }

    isPerforming = false;
  }




  // Plow makes the player plow through defenders for a short time
  public void DoPlow()
  {
    if ( Player.info.GetFalling() )
      return;

    if (moveCooldown <= 0f && !isPerforming)
    {
      StartCoroutine( DoingPlow() );
      StartCoroutine( DoCooldown(1f) );
    }
  }


  // Player plows for half a second
  private IEnumerator DoingPlow()
  {
    isPerforming = true;

    Player.info.ChangeIsPlowing(true); // Player becomes larger and can plow through defenders
    // Plow lasts 0.5 s, which leaves 0.5 s of the shared 1 s cooldown after it.
    yield return Yielders.Get(0.5f);

    Player.info.ChangeIsPlowing(false);
    isPerforming = false;
  }




  // Cooldown prevents user from spamming moves
  private IEnumerator DoCooldown(float timer)
  {
    // Moves are accepted only while moveCooldown is at or below zero. It is set here and cleared
    // when the wait ends, while the refresh image fills from 0 to 1 and fades from red to white
    // over the same span.
    moveCooldown = timer;

    // Move gets attached to a fill-timer
    LeanTween.value(ui.movesRefresh.gameObject, x => 
    {
      ui.movesRefresh.fillAmount = x;
      ui.movesRefresh.color = Color.Lerp(Color.red, Color.white, x);
    }, 0f, 1f, moveCooldown);

    // Yield for the move cooldown, then reset the cooldown
    yield return Yielders.Get(moveCooldown);
    moveCooldown = 0f;
  }






  // throws the football to where the user tapped
  private void ThrowBall()
  {
    if (gameManager.GetPlayStatus() != (int)GameManager_2m.PlayStatus.BALL_LIVE || Player.info.GetFalling())
      return;

    // STOP PLAYER IN PLACE!!!
    Player.info.MovePlayer(Vector3.zero, false);

    // The aim point is set to a height of 1.3 rather than the tapped ground point. PassTouchEffect
    // writes the same height into hitPoint, so the preview marker and the aim point stay together.
    hitPoint.y = 1.3f;

    // bullet pass by default
    float angle = 15;

    // double tap was successful: touch pass
    if (doubleTap)
    {
      // The 45 degree arc needs about 0.71 times the speed of the 15 degree bullet for the same
      // distance (14.0 vs 19.8 at 20 units), so a touch pass reaches the cap less often.
      angle = 45;
      ballManager.audioSource.PlayOneShot(SoundManager_2m.instance.passTouch);
    }
    else
    {
      ballManager.audioSource.PlayOneShot(SoundManager_2m.instance.passBullet);
    }

    Debug.Log("Ball should be thrown");

    ShowQBActionSet(false); // hide pass / run interface when ball has been passed in possesion of that player only

    // Stats
    Player.info.playerStatistics.passAttempts++;
    gameManager.drive.passAttempts++;

    // ResetInput clears this again at the end of the PollInput iteration that threw.
    ballThrown = true;
    ballManager.ChangeBallInAir(true);
    ballManager.ChangeLandingPosition(hitPoint);
    // The ball stays a trigger until AvoidingContact clears this 0.15 s later, so it collides with
    // nothing right at release.
    ballManager.ballCollider.isTrigger = true;
    ballManager.RotateBall(doubleTap); // Starts the rotation process once the ball leaves the player's hand

    // Based on pass type, the angle will vary
    Vector3 finalVelocity = calcBallisticVelocityVector(football.transform, hitPoint, angle);

    // Cap the speed a ball is thrown to allow the player to run up if needed (ie Tom Brady's passing)
    if (finalVelocity.magnitude > (maxThrowPower * Player.info.throwPower) )
    {
      finalVelocity = finalVelocity.normalized * (maxThrowPower * Player.info.throwPower);
    }

    // Throw football in 
    football.velocity = finalVelocity;
    StartCoroutine( AvoidingContact() );
  }




  // Allow football to make physical  contact
  private IEnumerator AvoidingContact()
  {
    // For this delay the ball passes through other colliders. Shortening it lets the ball hit
    // colliders it overlaps at launch.
    yield return Yielders.Get(0.15f);
    ballManager.ballCollider.isTrigger = false;
  }


  // Ballistic trajectory calculator
  Vector3 calcBallisticVelocityVector(Transform source, Vector3 target, float angle) {
      // Returns the launch velocity that lands the ball from source on target at the given
      // elevation angle in degrees, using the range formula v = sqrt(d * g / sin(2a)). With h = 0
      // and d = 20: at 15 degrees v = sqrt(20 * 9.81 / 0.5) ≈ 19.8, at 45 degrees v = sqrt(196.2)
      // ≈ 14.0. The angle must stay strictly between 0 and 90, because tan(a) and sin(2a) reach
      // zero at those ends.
      Vector3 direction = target - source.position;  // get target direction
      float h = direction.y;  // get height difference
      direction.y = 0;  // retain only the horizontal direction
      float distance = direction.magnitude;  // get horizontal distance
      float a = angle * Mathf.Deg2Rad;  // convert angle to radians
      // Giving the flat vector a vertical part of distance * tan(a) makes its normalized form
      // point up at exactly the elevation angle.
      direction.y = distance * Mathf.Tan(a);  // set direction to the elevation angle
      // A target higher than the source (positive h) lengthens the effective range and a lower one
      // shortens it. At 15 degrees, h = 1 adds 1 / 0.268 ≈ 3.7 to the distance. If the corrected
      // distance goes negative, Mathf.Sqrt returns NaN.
      distance += h / Mathf.Tan(a);  // correct for small height differences

      // calculate velocity
      float velocity = Mathf.Sqrt(distance * Physics.gravity.magnitude / Mathf.Sin(2 * a));
      Debug.Log( string.Format("Throw Power is: {0}", velocity) );
      return velocity * direction.normalized;
  }






  // Return true if tapped Player. If tapped OffensivePlayer, set that player as selected player
  private bool TappedPlayer(Collider collider)
  {
    // Only Offensive_Player[1] to [5] are selectable, so the array needs at least six entries.
    // Index 0 is the player given control at pre-play.
    for (int i = 1; i < 6; i++) // Only receivers, running back and tight end
    {
      if ( collider == gameManager.Offensive_Player[i].collider )
      {
        if (SelectedPlayer == gameManager.Offensive_Player[i] ) // Deselect Player if currently selected
        {
          SelectedPlayer = null;
          Debug.Log("Deselected Player");
          return true;
        }

        SelectedPlayer = gameManager.Offensive_Player[i];
        Debug.Log("Selected Player");
        return true;
      }
    }
    return false;
  }


  // Return true if because collider object is touching ground
  private bool ContactGround(Collider collider)
  {
    // Layer 11 is hard-coded and must match the project's layer settings.
    if (collider.gameObject.layer == 11) // LivePlay layer is 11
    {
      Debug.Log("Contacted Ground");
      return true;
    }
    return false;
  }



  // Draw selected players routes
  private IEnumerator DrawRoute(Vector3 point)
  {
    t = 0f;

    // Wait DoubleTapDelay before initializing route. WHY:: Players double tap to throw touch passes, we don't
    // want to draw route on a double tap
    while (t < doubleTapDelay)
    {
      yield return null;
      t += Time.deltaTime;
      // drawingRoute becomes true only while the finger is still down and has not ended. Lifting
      // it within 0.2 s leaves the tap as a plain selection.
      if (routeIndex < Input.touchCount)
      {
        if ( Input.GetTouch(routeIndex).phase == TouchPhase.Ended )
        {
          drawingRoute = false;
          break;
        }
        drawingRoute = true;
      }
    }


    if (drawingRoute)
    {
      SelectedPlayer.info.ResetRoute(true, false); // Reset player's points
      PointHandler(point); // Initial route position
      bool created = false;
      // CreateRoute runs once, as soon as two points exist. `created` keeps the loop below from
      // building it again.
      if (SelectedPlayer.info.points.Count > 1)
      {
        SelectedPlayer.info.CreateRoute(false);
        created = true;
      }

      while (drawingRoute)
      {
        yield return null;

        if ( Input.GetTouch(routeIndex).phase == TouchPhase.Ended )
        {
          drawingRoute = false;
        }

        else
        {
          Ray ray;
          RaycastHit hit;

          ray = gameCamera.ScreenPointToRay( Input.GetTouch(routeIndex).position );

          // Build the route. Will build while if different from last point and active finger down
          if ( Physics.Raycast(ray, out hit, 100f, ground_layerMask) && PointHandler(hit.point) )
          {
            // Delay creation of route to avoid array index out of bound problems
            if (SelectedPlayer.info.points.Count > 1 && !created) // ensure a route isn't created twice
            {
              SelectedPlayer.info.CreateRoute(false);
              created = true;
            }
            SelectedPlayer.info.DrawRoute();
          }
        }
      }

      // Release Control of selected player
      SelectedPlayer = null;
    }
  }



  // Animation for pass when user taps once or twice. Signifies the accuracy of the pass
  private void PassTouch(bool touch)
  {
    // bullet pass by default
    float angle = (touch == true)? 45 : 15; // If touch pass, use 45 instead of 15 degrees.

    // Based on pass type, the angle will vary
    Vector3 finalVelocity = calcBallisticVelocityVector(football.transform, hitPoint, angle);

    // Pass is out of range for the thrower. Show weak pass effect
    if (finalVelocity.magnitude > (maxThrowPower * Player.info.throwPower) )
    {
      // Reaching here means ThrowBall will clamp this throw as well, since both use the same 15
      // and 45 degree angles and the same cap. Changing one without the other makes the weak-pass
      // preview disagree with the real throw.
      finalVelocity = finalVelocity.normalized * (maxThrowPower * Player.info.throwPower);
      StartCoroutine( PassTouchEffect(effect.weakPass) ); // Show weak pass effect
    }
    
    else
      StartCoroutine( PassTouchEffect(touch ? effect.touchPass : effect.bulletPass) ); // Show corresponding throw
  }




  // Show the pass type to user. Whether it will be a good or bad pass
  private IEnumerator PassTouchEffect(ParticlePlayground.PlaygroundParticlesC pp)
  {
    hitPoint.y = 1.3f;
    pp.sourceTransform.position = hitPoint;
    pp.sourceTransform.LookAt( cameraGuide.position );
    // Emission waits until the pooled particles are ready, then bursts for 0.1 s.
    while (!pp.IsReady() )
    {
      Debug.Log("Not ready");
      yield return null;
    }
    pp.emit = true;
    yield return Yielders.Get(0.1f);
    pp.emit = false;
  }




  // Show indicator under player while he's selected by user
  private IEnumerator SelectEffect()
  {
    if (effect.playerSelect.emit)
      yield break; // is already active

    Vector3 offset = new Vector3(0f, 0.05f, 0f);  // offset object to easily see indicator

    while ( !effect.playerSelect.IsReady() )
      yield return null;  // wait for pool particles to be ready for recycles

    effect.playerSelect.emit = true; // enable effect

    while ( selectedPlayer != null )
    {
      effect.playerSelect.sourceTransform.position = selectedPlayer.player.transform.position + offset; // follow player
      yield return null;
    }

    effect.playerSelect.emit = false; // stop emitting
  }

  

  // Show a small circle particle at user selected location. Indicates player will move there at start of play
  private IEnumerator HitGroundEffect(Vector3 point)
  {
    effect.playerSelect.emit = false; // disable select effect
    yield return null;

    point.y = 0.05f; // hit ground height off of ground
    effect.hitGround.sourceTransform.position = point;
    effect.hitGround.emit = true;
    yield return Yielders.Get(0.25f);

    effect.hitGround.emit = false;
  }



  // Show UX interface to allow player to choose between running or passing the ball
  public void ShowQBActionSet(bool show)
  {
    if (show)
    {
      // Index 1 of each button array is the choice offered to the user, and index 0 is the state
      // shown after choosing. Hiding touches both, so each array needs at least two entries.
      ui.runButton[1].SetActive(true);
    }
    
    else
    {
      for (int i = 0; i < 2; i++)
      {
        ui.passButton[i].SetActive(false);
        ui.runButton[i].SetActive(false);
      }
    }
  }

  // Show UX interface to allow player to perform special moves
  public void ShowMoveSet(bool show)
  {
    if (show)
      ui.moves.SetActive(true);
    else
      ui.moves.SetActive(false);
  }


  // Called when user clicks the run button
  public void SwitchToRun()
  {
    Debug.Log("Switch to run getting called");
    ui.runButton[1].SetActive(false);
    ui.runButton[0].SetActive(true);
    Player.info.ChangePassMode(false);
    StartCoroutine( ModeCooldown(true) );
  }


  // Called when user clicks the pass button
  public void SwitchToPass()
  {
    Debug.Log("Switch to pass getting called");
    ui.passButton[1].SetActive(false);
    ui.passButton[0].SetActive(true);
    Player.info.ChangePassMode(true);
    StartCoroutine( ModeCooldown(false) );
  }


  // Limits how often a user can switch modes so he doesn't spam the screen
  private IEnumerator ModeCooldown(bool showPass)
  {
    // Mode switches are locked for 1.5 s. After that the opposite choice appears, or everything
    // hides if a runner has the ball or play is no longer live.
    yield return Yielders.Get(1.5f);

    if ( ballManager.HaveRunner() || gameManager.GetPlayStatus() != (int)GameManager_2m.PlayStatus.BALL_LIVE ) // Hide the pass / run UX if player Ran or Passed ball or gamemanager is no longer live play status
      ShowQBActionSet(false);
    else if (showPass)
    {
      ui.runButton[0].SetActive(false);
      ui.passButton[1].SetActive(true);
    }
    else
    {
      ui.passButton[0].SetActive(false);
      ui.runButton[1].SetActive(true);
    }
  }




  // Ensures new points are an acceptable distance apart. return true only if acceptable
  private bool PointHandler(Vector3 point)
  {
    point.y = yOffset; // ensure line is drawn slightly off the ground, so renderer is visible

    if (SelectedPlayer.info.points.Count > 0) // already a start position and we are looking for second point
    {
      // check that distance is acceptable.
      if (Vector3.Distance(point, SelectedPlayer.info.points[ SelectedPlayer.info.points.Count - 1 ]) > 0.5f)
      {
        SelectedPlayer.info.points.Add(point); // add another point to route spline to begin being drawn
        SelectedPlayer.info.wayPoints.Add(SelectedPlayer.player.transform.InverseTransformPoint(point)); // store so we can save later
        return true;
      }
    }

    else // player event starting on field, so add button position and initial mouse click location
    {
      // The first call seeds two points, the player's position and the touch, so points at once
      // reaches the count of two that CreateRoute waits for. wayPoints receives only the touch, in
      // the player's local space.
      SelectedPlayer.info.points.Add(SelectedPlayer.player.transform.position); // add player position
      SelectedPlayer.info.points.Add(point); // add routes first point
      SelectedPlayer.info.wayPoints.Add(SelectedPlayer.player.transform.InverseTransformPoint(point)); // store so we can save later
      return true;
    }

    return false;
  }


  // Allow the user to save and set audible's on the fly
  public void SetAudible(int index)
  {
    // index must fall within audible (4 slots, 0 to 3). It also names the save file.
    StartCoroutine(SettingAudible(index));
  }


  // Determine whether saving or loading the audible's
  private IEnumerator SettingAudible(int index)
  {
    for (int i = 0; i < CnInputManager.TouchCount; i++)
    {
      if ( CnInputManager.GetTouch(i).phase == TouchPhase.Began)
      {
        float delay = 0f; // how long button was pressed
        bool loaded = false; // if touch was released early, load instead of saving the routes

        // A touch released within 0.5 s loads the audible, and one held for 0.5 s saves the
        // current routes. Only the first touch in the Began phase is considered.
        while (delay < 0.5f)
        {
          if ( CnInputManager.GetTouch(i).phase == TouchPhase.Ended)
          {
            StartCoroutine( LoadAudible(index) );
            loaded = true;
            break;
          }
          yield return null;
          delay += Time.deltaTime;
        }

        if (!loaded)
          StartCoroutine( SaveAudible(index) );
        break;
      }
    }
  }



  // Save audible routes to allow them to be loaded later
  private IEnumerator SaveAudible(int index)
  {
    // Can't save audible unless all routes are in place
    for (int i = 1; i < 6; i++)
    {
      // All five route players (indices 1 to 5) need a routeObject. If one is missing, a "Missing
      // Routes" message fades in and out over 1.5 s and nothing is saved.
      if (gameManager.Offensive_Player[i].info.routeObject == null)
      {
        overlayCamera.enabled = true;
        audibleTMP.gameObject.SetActive(true);
        audibleTMP.text = "Missing Routes";
        audibleTMP.alpha = 0f;
        LeanTween.value(audibleTMP.gameObject, a => audibleTMP.alpha = a, 0f, 1f, 0.75f);
        yield return Yielders.Get(0.75f);
        LeanTween.value(audibleTMP.gameObject, a => audibleTMP.alpha = a, 1f, 0f, 0.75f);
        yield return Yielders.Get(0.75f);
        audibleTMP.gameObject.SetActive(false);
        overlayCamera.enabled = false;
        yield break; //Can't save audible
      }
    }

    // Record all player's routes
    audible[index].wr1points = gameManager.Offensive_Player[1].info.wayPoints;
    // Target spots are stored relative to the ball manager's transform so they can be restored
    // around wherever that transform is later.
    audible[index].wr1pos = ballManager.transform.InverseTransformPoint( gameManager.Offensive_Player[1].info.targetPosition );

    audible[index].wr2points = gameManager.Offensive_Player[2].info.wayPoints;
    audible[index].wr2pos = ballManager.transform.InverseTransformPoint( gameManager.Offensive_Player[2].info.targetPosition );

    audible[index].wr3points = gameManager.Offensive_Player[3].info.wayPoints;
    audible[index].wr3pos = ballManager.transform.InverseTransformPoint( gameManager.Offensive_Player[3].info.targetPosition );

    audible[index].rb1points = gameManager.Offensive_Player[4].info.wayPoints;
    audible[index].rb1pos = ballManager.transform.InverseTransformPoint( gameManager.Offensive_Player[4].info.targetPosition );

    audible[index].te1points = gameManager.Offensive_Player[5].info.wayPoints;
    audible[index].te1pos = ballManager.transform.InverseTransformPoint( gameManager.Offensive_Player[5].info.targetPosition );

    // These tag names must match the ones read in LoadAudible.
    ES2.Save(audible[index].wr1points, string.Format("Audible{0}.es?tag=wr1points", index) );
    ES2.Save(audible[index].wr1pos, string.Format("Audible{0}.es?tag=wr1pos", index) );
    ES2.Save(audible[index].wr2points, string.Format("Audible{0}.es?tag=wr2points", index) );
    ES2.Save(audible[index].wr2pos, string.Format("Audible{0}.es?tag=wr2pos", index) );
    ES2.Save(audible[index].wr3points, string.Format("Audible{0}.es?tag=wr3points", index) );
    ES2.Save(audible[index].wr3pos, string.Format("Audible{0}.es?tag=wr3pos", index) );
    ES2.Save(audible[index].rb1points, string.Format("Audible{0}.es?tag=rb1points", index) );
    ES2.Save(audible[index].rb1pos, string.Format("Audible{0}.es?tag=rb1pos", index) );
    ES2.Save(audible[index].te1points, string.Format("Audible{0}.es?tag=te1points", index) );
    ES2.Save(audible[index].te1pos, string.Format("Audible{0}.es?tag=te1pos", index) );

    audible[index].isLoaded = true;
    Debug.Log("Audible saved.");

    // Do Fade effect on "Saved" Message
    overlayCamera.enabled = true;
    audibleTMP.gameObject.SetActive(true);
    audibleTMP.text = "Audible Saved";
    audibleTMP.alpha = 0f;
    LeanTween.value(audibleTMP.gameObject, a => audibleTMP.alpha = a, 0f, 1f, 0.75f);
    yield return Yielders.Get(0.75f);
    LeanTween.value(audibleTMP.gameObject, a => audibleTMP.alpha = a, 1f, 0f, 0.75f);
    yield return Yielders.Get(0.75f);
    audibleTMP.gameObject.SetActive(false);
    overlayCamera.enabled = false;
  }

  // Load audible routes from persistent data
  private IEnumerator LoadAudible(int index)
  {
    // If this slot has no save file, a load request saves the current routes instead.
    if ( !ES2.Exists(string.Format("Audible{0}.es", index) ) )
    {
      StartCoroutine( SaveAudible(index) );
      yield break;
    }

    int count = 0;
    // Each role loads independently. A missing tag skips only that player, and the other roles
    // still apply.
    if ( ES2.Exists(string.Format("Audible{0}.es?tag=wr1points", index) ) )
    {
      audible[index].wr1points = ES2.LoadList<Vector3>(string.Format("Audible{0}.es?tag=wr1points", index)  );
      audible[index].wr1pos = ES2.Load<Vector3>(string.Format("Audible{0}.es?tag=wr1pos", index) );

      // Reapply the points
      gameManager.Offensive_Player[1].info.wayPoints = audible[index].wr1points;
      gameManager.Offensive_Player[1].info.points = new List<Vector3>();

      for (int i = 0; i < audible[index].wr1points.Count; i++)
      {
        // Stored wayPoints are in the player's local space, so they are mapped back to world space
        // around the player's current position.
        gameManager.Offensive_Player[1].info.points.Add( gameManager.Offensive_Player[1].player.transform.TransformPoint(audible[index].wr1points[i]) );
      }

      gameManager.Offensive_Player[1].info.CreateRoute(true);
      gameManager.Offensive_Player[1].info.DrawRoute();
      gameManager.Offensive_Player[1].info.MoveToSpot ( ballManager.transform.TransformPoint( audible[index].wr1pos ) );
      count++;
    }

    if ( ES2.Exists(string.Format("Audible{0}.es?tag=wr2points", index) ) )
    {
      audible[index].wr2points = ES2.LoadList<Vector3>(string.Format("Audible{0}.es?tag=wr2points", index)  );
      audible[index].wr2pos = ES2.Load<Vector3>(string.Format("Audible{0}.es?tag=wr2pos", index) );

      // Reapply the points
      gameManager.Offensive_Player[2].info.wayPoints = audible[index].wr2points;
      gameManager.Offensive_Player[2].info.points = new List<Vector3>();

      for (int i = 0; i < audible[index].wr2points.Count; i++)
      {
        gameManager.Offensive_Player[2].info.points.Add( gameManager.Offensive_Player[2].player.transform.TransformPoint(audible[index].wr2points[i]) );
      }

      gameManager.Offensive_Player[2].info.CreateRoute(true);
      gameManager.Offensive_Player[2].info.DrawRoute();
      gameManager.Offensive_Player[2].info.MoveToSpot ( ballManager.transform.TransformPoint( audible[index].wr2pos ) );
      count++;
    }

    if ( ES2.Exists(string.Format("Audible{0}.es?tag=wr3points", index) ) )
    {
      audible[index].wr3points = ES2.LoadList<Vector3>(string.Format("Audible{0}.es?tag=wr3points", index)  );
      audible[index].wr3pos = ES2.Load<Vector3>(string.Format("Audible{0}.es?tag=wr3pos", index) );

      // Reapply the points
      gameManager.Offensive_Player[3].info.wayPoints = audible[index].wr3points;
      gameManager.Offensive_Player[3].info.points = new List<Vector3>();

      for (int i = 0; i < audible[index].wr3points.Count; i++)
      {
        gameManager.Offensive_Player[3].info.points.Add( gameManager.Offensive_Player[3].player.transform.TransformPoint(audible[index].wr3points[i]) );
      }

      gameManager.Offensive_Player[3].info.CreateRoute(true);
      gameManager.Offensive_Player[3].info.DrawRoute();
      gameManager.Offensive_Player[3].info.MoveToSpot ( ballManager.transform.TransformPoint( audible[index].wr3pos ) );
      count++;
    }

    if ( ES2.Exists(string.Format("Audible{0}.es?tag=rb1points", index) ) )
    {
      audible[index].rb1points = ES2.LoadList<Vector3>(string.Format("Audible{0}.es?tag=rb1points", index)  );
      audible[index].rb1pos = ES2.Load<Vector3>(string.Format("Audible{0}.es?tag=rb1pos", index) );

      // Reapply the points
      gameManager.Offensive_Player[4].info.wayPoints = audible[index].rb1points;
      gameManager.Offensive_Player[4].info.points = new List<Vector3>();

      for (int i = 0; i < audible[index].rb1points.Count; i++)
      {
        gameManager.Offensive_Player[4].info.points.Add( gameManager.Offensive_Player[4].player.transform.TransformPoint(audible[index].rb1points[i]) );
      }

      gameManager.Offensive_Player[4].info.CreateRoute(true);
      gameManager.Offensive_Player[4].info.DrawRoute();
      gameManager.Offensive_Player[4].info.MoveToSpot ( ballManager.transform.TransformPoint( audible[index].rb1pos ) );
      count++;
    }

    if ( ES2.Exists(string.Format("Audible{0}.es?tag=te1points", index) ) )
    {
      audible[index].te1points = ES2.LoadList<Vector3>(string.Format("Audible{0}.es?tag=te1points", index)  );
      audible[index].te1pos = ES2.Load<Vector3>(string.Format("Audible{0}.es?tag=te1pos", index) );

      // Reapply the points
      gameManager.Offensive_Player[5].info.wayPoints = audible[index].te1points;
      gameManager.Offensive_Player[5].info.points = new List<Vector3>();

      for (int i = 0; i < audible[index].te1points.Count; i++)
      {
        gameManager.Offensive_Player[5].info.points.Add( gameManager.Offensive_Player[5].player.transform.TransformPoint(audible[index].te1points[i]) );
      }

      gameManager.Offensive_Player[5].info.CreateRoute(true);
      gameManager.Offensive_Player[5].info.DrawRoute();
      gameManager.Offensive_Player[5].info.MoveToSpot ( ballManager.transform.TransformPoint( audible[index].te1pos ) );
      count++;
    }

    // The confirmation shows only when all five roles loaded.
    if (count == 5)
    {
      audible[index].isLoaded = true;
      Debug.Log("Audible loaded.");
      overlayCamera.enabled = true;
      audibleTMP.gameObject.SetActive(true);
      audibleTMP.text = "Audible Loaded";
      audibleTMP.alpha = 0f;
      LeanTween.value(audibleTMP.gameObject, a => audibleTMP.alpha = a, 0f, 1f, 0.75f);
      yield return Yielders.Get(0.75f);
      LeanTween.value(audibleTMP.gameObject, a => audibleTMP.alpha = a, 1f, 0f, 0.75f);
      yield return Yielders.Get(0.75f);
      audibleTMP.gameObject.SetActive(false);
      overlayCamera.enabled = false;
    }
  }



}
