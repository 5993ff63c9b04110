using UnityEngine;

public class HandDetection_2m : MonoBehaviour {
    private GameManager_2m gameManager;
    private PlayerInfo_2m playerInfo;
    private BallManager_2m ballMananger;
    private Collider ballCollider;

    private bool canCatch;
    
    // Use this for initialization
	void Start () {
        // Relies on objects named exactly Camera_Game and Football existing when Start runs.
        gameManager = GameObject.Find("Camera_Game").GetComponent<GameManager_2m>();
        playerInfo = transform.root.GetComponent<PlayerInfo_2m>();
        ballMananger = GameObject.Find("Football").GetComponent<BallManager_2m>();
        ballCollider = ballMananger.GetComponentInChildren<CapsuleCollider>();

        // A kinematically frozen, gravity-free Rigidbody lets this hand receive OnCollisionEnter
        // without being moved by physics.
        gameObject.AddComponent<Rigidbody>();
        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
        GetComponent<Rigidbody>().useGravity = false;
    }

    //used for when the pass is being thrown
    public void ChangeCanCatch(bool enable) {
        canCatch = enable;
    }

    void OnCollisionEnter(Collision other) {
        if (other.collider == ballCollider) {
            // Offense always catches an airborne ball; defense only intercepts when canCatch was
            // enabled for this pass.
            if (playerInfo.GetOffense()) {       //if offense
                if (ballMananger.GetBallInAir())
                    ballMananger.ChangeBallerOwner(playerInfo); //catch ball if ball is in air
            }
            else {                              //if defense
                if (canCatch) {
                    if (ballMananger.GetBallInAir())
                        ballMananger.ChangeBallerOwner(playerInfo); //intercept a pass if ball is in air
                }
                else
                    playerInfo.ChangeGoingForBall(false); //if defender can't catch, then stop going for ball
            }
        }
    }
}
