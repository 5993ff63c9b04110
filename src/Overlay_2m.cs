/*
 * Shows an end-of-play banner and a fade on an overlay camera. DoTransition picks the banner text
 * from a play result code and from the game manager's down and clock, then starts DoingTransition.
 * That coroutine shows the text, fades a burst overlay in, hides the text, and keeps the overlay
 * up while the game is active and the play status is 3.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Overlay_2m : MonoBehaviour
{
    public GameManager_2m gameManager;

    Camera cam;
    Animation anim;

    public TMPro.TextMeshPro transition;
    public Renderer transitionRenderer;
    public Renderer burstFade;

    string[] downText = { "<color=#fbff00>1st Down</color>", "<color=#ffc900>2nd Down</color>", "<color=#ff8200>3rd Down</color>", "<color=#ff3b00>4th Down</color>" };
    string turnoverOnDowns = "<color=#ff0b00>Turnover on Downs";
    string interception = "<color=#ff0b00>Interception";
    string safety = "<color=#ff0b00>Safety";
    string endOfGame = "<color=#ff0b00>End of Game";
    string touchdown = "<color=#fbff00>Touchdown";



    void Start()
    {
        cam = GetComponent<Camera>();
        anim = GetComponentInChildren<Animation>();
    }

    /// <summary>
    /// With time left, codes 0 to 2 show the current down, so GetDown must return 1 to 4. With time
    /// out, those codes fall through to End of Game. Any other unmatched code keeps the previous
    /// text.
    /// </summary>
    public void DoTransition(int result, bool end)
    {
        if (result >= 0 && result <= 2 && gameManager.GetTime() > 0)
        {
            if (!end)
                transition.text = downText[gameManager.GetDown() - 1];
            else
                transition.text = turnoverOnDowns;
        }
        else if (result == 3)
        {
            transition.text = touchdown;
        }
        else if (result == 4)
        {
            transition.text = interception;
        }
        else if (result == 5)
        {
            transition.text = safety;
        }
        else if (gameManager.GetTime() <= 0)
        {
            transition.text = endOfGame;
        }

        StartCoroutine(DoingTransition());
    }

    IEnumerator DoingTransition()
    {
        transitionRenderer.enabled = true;
        anim.Play("EndPlayTransition1");

        // The animation starts one frame before the camera is enabled.
        yield return null;

        cam.enabled = true;

        Color newColor = new Color(1.0f, 1.0f, 1.0f, 0);

        burstFade.material.color = newColor;

        yield return Yielders.Get(1.0f);

        burstFade.enabled = true;

        // Alpha rises by the frame time on each frame, so the fade from clear to opaque takes
        // about one second.
        while (newColor.a < 1)
        {
            newColor.a += Time.deltaTime;
            burstFade.material.color = newColor;

            yield return null;
        }

        transitionRenderer.enabled = false;

        while (gameManager.GetActiveGame() && gameManager.GetPlayStatus() == 3)
        {
            yield return null;
        }

        burstFade.enabled = false;
        cam.enabled = false;



    }
}
