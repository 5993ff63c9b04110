/*
 * Tracks the football through a play: who holds it, whether it is in flight, how far forward it
 * has gone and whether it sits in an end zone. ChangeBallerOwner either parents the ball to a
 * player's hand or releases it to physics, updates statistics and may end the play through the
 * game manager. A throw goes through ChangeBallInAir(true) and ChangeLandingPosition, while
 * RotateBall animates the flight until a catch or a layer 11 collision clears ballInAir. While an
 * offensive player holds the ball, EventChecker polls each frame for a touchdown or a new runner,
 * and PlaceBall resets the per-play flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BallManager_2m : MonoBehaviour
{
    public GameManager_2m gameManager;
    PlayerControls_2m playerControls;
    public GameObject ballOwner;
    PlayerInfo_2m ballOwnerInfo;
    public CapsuleCollider ballCollider;
    Rigidbody rb;
    public AudioSource audioSource;
    public Transform ballChild;

    public Collider EndzoneN;
    public Collider EndzoneS;
    /// <summary>
    /// These two flags are set by the end zone triggers only while the ball is live, and are
    /// cleared on exit.
    /// </summary>
    bool isTouchdown;
    bool isSafety;

    bool ballInAir;
    /// <summary>
    /// Stays true from a throw until PlaceBall, and decides between receiving and rushing
    /// statistics.
    /// </summary>
    bool wasThrown;

    /// <summary>
    /// Becomes true at most once per play, on a catch after a throw or when the holder crosses the
    /// line, and after that EventChecker skips its line check.
    /// </summary>
    bool haveRunner;

    Vector3 landingPosition;
    /// <summary>
    /// PlaceBall sets this to -200, so the first GetForwardProgress after it returns the real z.
    /// </summary>
    float lastBallPos;

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        // The Inspector value of audioSource is replaced by the component on this object.
        audioSource = GetComponent<AudioSource>();
        playerControls = gameManager.GetComponent<PlayerControls_2m>();
    }

    public GameObject GetBallOwner()
    {
        return ballOwner;
    }

    public PlayerInfo_2m GetBallOwnerInfo()
    {
        return ballOwnerInfo;
    }

    public bool GetIsTouchdown()
    {
        return isTouchdown;
    }

    public bool GetIsSafety()
    {
        return isSafety;
    }

    public bool GetBallInAir()
    {
        return ballInAir;
    }

    public bool GetWasThrown()
    {
        return wasThrown;
    }

    //*********** Check if there's an runner
    public bool HaveRunner()
    {
        return haveRunner;
    }

    public Vector3 GetLandingPosition()
    {
        return landingPosition;
    }

    public float GetForwardProgress()
    {
        // Returns the larger of the current z and the stored one, e.g. stored 10 and z 8 gives 10.
        return transform.position.z > lastBallPos ? transform.position.z : lastBallPos;
    }

    public void SetForwardProgress()
    {
        lastBallPos = transform.position.z;
    }

    public void PlaceBall(Vector3 pos)
    {
        lastBallPos = -200;

        // rb is assigned in Start, so the check covers a PlaceBall call made before Start runs.
        if (rb != null)
            rb.isKinematic = true;
        pos.y = 0.1f;
        transform.position = pos;
        transform.eulerAngles = Vector3.zero;

        wasThrown = false;
        haveRunner = false;
    }

    public void ChangeBallerOwner(PlayerInfo_2m playerInfo)
    {
        if (playerInfo != null)
        {
            // A catch counts only while the ball is in flight, and an offensive catcher adds a
            // reception plus a completion for Offensive_Player[0].
            if (ballInAir)
            {
                //Caught by the receiver
                if (playerInfo.GetOffense())
                {
                    playerInfo.playerStatistics.receivingCatches++;
                    gameManager.Offensive_Player[0].info.playerStatistics.passCompletions++;
                }

                ballInAir = false;
            }


            ballOwner = playerInfo.gameObject;

            ballOwnerInfo = playerInfo;
            // Trigger and kinematic mode let the ball ride in the hand without physics pushing it;
            // the release branch below reverses both.
            ballCollider.isTrigger = true;
            rb.isKinematic = true;
            transform.parent = playerInfo.rightHand;
            transform.localPosition = Vector3.zero;
            playerInfo.ChangeCarryingBall(true);

            if (playerInfo.GetOffense())
            {
                // Control switches to whichever offensive player now holds the ball.
                playerControls.Player = gameManager.Offensive_Player[playerInfo.GetIndex()];
                if (ballOwnerInfo.GetOutOfBounds())
                {
                    gameManager.EndPlay(0);
                }
                else
                {
                    // The watcher runs until the holder loses the ball or the play stops being
                    // live.
                    StartCoroutine(EventChecker());
                }

                // A thrown ball caught by the offense makes the catcher a runner at once, so
                // EventChecker never counts a rushing attempt for it.
                if (wasThrown)
                {
                    haveRunner = true;
                    playerControls.ShowMoveSet(true);
                }
            }
            else
            {
                if (playerInfo.GetOutOfBounds())
                {
                    gameManager.EndPlay(0);
                }
                else
                {
                    // A defender gaining an in-bounds ball ends the play as an interception
                    // charged to Offensive_Player[0] and credited to the defender.
                    gameManager.Offensive_Player[0].info.playerStatistics.passInterceptions++;
                    playerInfo.playerStatistics.interceptions++;
                    // An interception beyond z 45.72 also sets the ChokeArtist achievement, once.
                    if (transform.position.z > 45.72f)
                    {
                        if (!gameManager.achieved.ChokeArtist)
                        {
                            gameManager.achieved.ChokeArtist = true;
                        }
                    }
                    gameManager.EndPlay(4);
                }
            }
        }
        else
        {
            // ballOwner and ballOwnerInfo are set and cleared together, so this check also guards
            // ballOwnerInfo.
            if (ballOwner != null)
            {
                ballOwnerInfo.ChangeCarryingBall(false);
            }

            ballCollider.isTrigger = false;
            rb.isKinematic = false;
            transform.parent = null;
            ballOwner = null;
            ballOwnerInfo = null;
        }
        audioSource.PlayOneShot(SoundManager_2m.instance.ballCatch);
    }

    /// <summary>
    /// Polls once per frame: a holder in bounds past z 45.72 scores, and ends the play with code 3.
    /// </summary>
    IEnumerator EventChecker()
    {
        while (ballOwner != null && gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.BALL_LIVE)
        {
            // Past that z while out of bounds, nothing happens here and the loop keeps polling.
            if (transform.position.z > 45.72f)
            {
                if (!ballOwnerInfo.GetOutOfBounds())
                {
                    Debug.Log("Touchdown");
                    if (wasThrown)
                    {
                        ballOwnerInfo.playerStatistics.receivingTouchdowns++;
                        gameManager.Offensive_Player[0].info.playerStatistics.passTouchdowns++;
                    }
                    else
                    {
                        ballOwnerInfo.playerStatistics.rushingTouchdowns++;
                    }
                    gameManager.EndPlay(3);
                    break;
                }
            }
            else
            {
                if (!haveRunner)
                {
                    // Before any runner exists, crossing GetYard() plus 0.1 in z turns the holder
                    // into a runner, with a rushing attempt when the ball was not thrown.
                    if (transform.position.z > gameManager.GetYard() + 0.1f)
                    {
                        if (!wasThrown)
                        {
                            ballOwnerInfo.playerStatistics.rushingAttempts++;
                            gameManager.drive.rushAttempts++;
                        }
                        haveRunner = true;
                        playerControls.ShowQBActionSet(false);
                        ballOwnerInfo.ChangePassMode(false);
                        playerControls.ShowMoveSet(true);
                    }
                }
            }
            yield return null;
        }
    }

    public void ChangeBallInAir(bool inAir)
    {
        // The ball is released before the flag is set, so the in-air state begins with no owner.
        if(inAir)
        {
            wasThrown = true;
            ChangeBallerOwner(null);
        }
        
        ballInAir = inAir;
    }

    public void RotateBall(bool isTouch)
    {
        StartCoroutine(RotatingBall(isTouch));
    }
    /// <summary>
    /// Aims the ball at the landing point, then blends its pitch from the start angle to level at
    /// the midpoint and on to the mirrored angle, measured by the flat distance left.
    /// </summary>
    IEnumerator RotatingBall(bool isTouch)
    {
        Vector3 templand = landingPosition;
        Vector3 tempPos = transform.position;

        templand.y = tempPos.y;
        transform.LookAt(templand);

        Vector3 rotation = transform.eulerAngles;

        // A touch throw uses steeper pitches, -45 to 45 against -15 to 15.
        rotation.x = isTouch ? -45 : -15;

        transform.eulerAngles = rotation;

        float totalDistance = Vector3.Distance(tempPos, templand);
        float midWay = totalDistance / 2f;
        float curDistance = totalDistance;

        Vector3 curRotation = rotation;
        Vector3 midWayRot = new Vector3(0, rotation.y, 0);
        Vector3 finalRot = isTouch ? new Vector3(45, rotation.y, 0) : new Vector3(15, rotation.y, 0);
        float percentage = 0;

        float torque = 0;
        // Waiting one frame lets the flight start before distances are sampled.
        yield return null;
        while (ballInAir)
        {
            templand = landingPosition;
            tempPos = ballChild.position;

            templand.y = 0;
            tempPos.y = 0;

            curDistance = Vector3.Distance(tempPos, templand);

            // With total 20 and midWay 10, a remaining distance of 15 gives a percentage of 0.5,
            // halfway from the start pitch to level.
            if (curDistance >= midWay)
            {
                percentage = Mathf.Abs((curDistance - totalDistance) / midWay);
                curRotation = Vector3.Lerp(rotation, midWayRot, percentage);
            }
            else
            {
                percentage = Mathf.Abs((curDistance - midWay) / (totalDistance - midWay));
                curRotation = Vector3.Lerp(midWayRot, finalRot, percentage);
            }

            transform.eulerAngles = curRotation;

            // The angle applied each frame grows by 25 times deltaTime, so the spin speeds up
            // until it wraps back to 0 at 360.
            torque += 2500*0.01f * Time.deltaTime;
            if(torque >= 360)
            {
                torque = 0;
            }

            ballChild.Rotate(Vector3.right, torque);
            yield return null;
        }
        // Once a catch or a ground hit clears ballInAir, the child returns to its resting
        // orientation.
        ballChild.localEulerAngles = new Vector3(0, 90, 0);
    }

    public void ChangeLandingPosition(Vector3 pos)
    {
        landingPosition = pos;
        CheckNearest();
    }

    /// <summary>
    /// Sends the offensive player from indices 1 to 5 and the defender from 4 to 10 who is nearest
    /// the landing point after the ball.
    /// </summary>
    void CheckNearest()
    {
        int offensNearest = 0;
        // Only players within 100 units count, and if none qualify, index 0 is chosen by default.
        float shorter = 100;

        int defensNearest = 0;
        float shorter2 = 100;


        float temp;
        for (int i = 0; i < 11; i++)
        {
            if (i > 0 && i < 6)
            {
                temp = Vector3.Distance(gameManager.Offensive_Player[i].player.transform.position, landingPosition);
                if (temp < shorter)
                {
                    offensNearest = i;
                    shorter = temp;
                }
            }

            if (i > 3)
            {
                temp = Vector3.Distance(gameManager.Defensive_Player[i].player.transform.position, landingPosition);
                if (temp < shorter2)
                {
                    defensNearest = i;
                    shorter2 = temp;
                }
            }
        }

        gameManager.Offensive_Player[offensNearest].info.GoForBallStarter();
        gameManager.Defensive_Player[defensNearest].info.GoForBallStarter();


    }

    private void OnTriggerEnter(Collider other)
    {
        // Triggers count only during a live ball, but exits always clear the flags, so a stale
        // flag cannot outlast a trigger exit.
        if (gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.BALL_LIVE)
        {
            if (other == EndzoneN)
            {
                // A ball parented to a player has that player's root, whose tag is checked here.
                if (transform.root.tag == "Player")
                {
                    Debug.Log("Touchdown");
                }
                isTouchdown = true;
            }
            else if (other == EndzoneS)
            {
                isSafety = true;
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other == EndzoneN)
        {

            isTouchdown = false;
        }
        else if (other == EndzoneS)
        {
            isSafety = false;
        }
    }

    private void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.layer == 11)
        {
            // Only a loose ball in flight ends the play as incomplete, with code 0; clearing
            // ballInAir also stops RotatingBall.
            if(ballInAir && gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.BALL_LIVE)
            {
                audioSource.PlayOneShot(SoundManager_2m.instance.ballImpact);
                ChangeBallInAir(false);

                Debug.Log("Incomplete pass");
                gameManager.EndPlay(0);
            }
        }
    }


}
