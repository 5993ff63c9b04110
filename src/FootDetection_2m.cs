/*
 * Tracks a foot's contact with the ground for the ball holder, or for any player while the ball is
 * in flight. Raycasting only happens near the field edges, and away from them the foot simply
 * counts as down. The out-of-bounds flag latches until Reset.
 */
using UnityEngine;

public class FootDetection_2m : MonoBehaviour
{
    BallManager_2m ballManager;
    GameManager_2m gameManager;
    GameObject player;

    public LayerMask ground_layerMask;
    RaycastHit hit;

    bool down;
    bool outOfBounds;

    Vector3 downwards = new Vector3(0, -1, 0);
    float groundDist = 0.05f;

    BoxCollider[] fieldCollider = new BoxCollider[3];


    public bool GetDown()
    {
        return down;
    }

    public bool GetOutOfBounds()
    {
        return outOfBounds;
    }

    // Start is called before the first frame update
    void Start()
    {
        ballManager = GameObject.Find("Football").GetComponent<BallManager_2m>();

        gameManager = GameObject.Find("Camera_Game").GetComponent<GameManager_2m>();


        fieldCollider[0] = GameObject.Find("Field").GetComponent<BoxCollider>();
        fieldCollider[1] = GameObject.Find("EndzoneN").GetComponent<BoxCollider>();
        fieldCollider[2] = GameObject.Find("EndzoneS").GetComponent<BoxCollider>();

        player = transform.root.gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        if (gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.BALL_LIVE)
        {
            if (ballManager.GetBallInAir() || ballManager.GetBallOwner() == player)
            {
                if (NearSideline())
                {
                    // Near an edge, down follows the 0.05 unit ray each frame, while out of bounds
                    // is only ever set here.
                    if (Physics.Raycast(transform.position, downwards, out hit, groundDist, ground_layerMask))
                    {
                        down = true;
                        if (hit.collider != fieldCollider[0] && hit.collider != fieldCollider[1] && hit.collider != fieldCollider[2])
                        {
                            outOfBounds = true;
                        }
                    }
                    else
                    {
                        down = false;
                    }
                }
                else
                {
                    // Away from the edges, e.g. at x 10 and z 0, down is forced true with no
                    // raycast.
                    if (!down)
                    {
                        down = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// True when the player is beyond 23.8 on either side in x or beyond 54.3 in z.
    /// </summary>
    bool NearSideline()
    {
        if (player.transform.position.x < -23.8f || player.transform.position.x > 23.8f 
            || player.transform.position.z < -54.3f || player.transform.position.z > 54.3f)
        {
            return true;
        }
        return false;
    }

    public void Reset()
    {
        down = false;
        outOfBounds = false;
    }
}
