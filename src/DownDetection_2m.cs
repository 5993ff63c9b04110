/*
 * Raycasts down from this object while its root player holds a live ball, and latches a down flag
 * along with an out-of-bounds flag. Nothing in Update clears either flag, so both stay set until
 * Reset is called.
 */
using UnityEngine;

public class DownDetection_2m : MonoBehaviour
{
    BallManager_2m ballManager;
    GameManager_2m gameManager;
    GameObject player;

    public LayerMask ground_layerMask;
    RaycastHit hit;

    bool down;
    bool outOfBounds;

    Vector3 downwards = new Vector3(0, -1, 0);
    float groundDist = 0.1f;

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

        // The root object is what BallManager_2m stores as the owner, so Update can compare
        // against it.
        player = transform.root.gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        if (gameManager.GetPlayStatus() == (int)GameManager_2m.PlayStatus.BALL_LIVE)
        {
            if (ballManager.GetBallOwner() == player)
            {
                // Any ground hit within 0.1 units marks the carrier down, and a hit on anything
                // except the field or end zone boxes also marks them out of bounds.
                if (Physics.Raycast(transform.position, downwards, out hit, groundDist, ground_layerMask))
                {
                    down = true;
                    if (hit.collider != fieldCollider[0] && hit.collider != fieldCollider[1] && hit.collider != fieldCollider[2])
                    {
                        outOfBounds = true;
                    }
                }
            }
        }
    }

    public void Reset()
    {
        down = false;
        outOfBounds = false;
    }
}
