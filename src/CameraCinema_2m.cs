/*
 * Keeps the TV camera aimed at the football by turning it toward the ball at the end of every
 * frame for as long as the object exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraCinema_2m : MonoBehaviour
{
    public Transform football;
    public Transform tvCam;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(TVCamHandler());
    }

    IEnumerator TVCamHandler()
    {
        while (true)
        {
            tvCam.LookAt(football);
            yield return Yielders.EndOfFrame;
        }
    }
}
