/*
 * Plays crowd ambience on two audio sources, starting both silent and fading them up together in a
 * coroutine to a volume of 0.1; the other clips are held for other code, reached through the
 * static instance.
 */
using UnityEngine;
using System.Collections;

public class SoundManager_2m : MonoBehaviour {

    public AudioClip passBullet, passTouch, hitHard1;
    public AudioClip[] hit_grunt;
    public AudioClip[] blocking;
    public AudioClip ballCatch, ballImpact;

    public AudioClip whistleShort, whistleLong, whistleMultiple;
    public AudioClip transition1, transition2;
    public AudioClip[] chalk;

    public AudioClip crowdCheer;

    //Crowd Noises
    public AudioSource crowdNorth, crowdSouth;

    public static SoundManager_2m instance = null;

    void Start () {
        // The instance is set only here, so it stays null until this component's Start has run.
        instance = this;
    }

    public void StartCrowdNoise() {
        crowdNorth.volume = 0;
        crowdNorth.Play();
        crowdSouth.volume = 0;
        crowdSouth.Play();
        StartCoroutine(FadeInCrowd());
    }

    IEnumerator FadeInCrowd() {
        float vol = 0f;
        while(vol < .1f) {
            // Volume climbs 0.05 per second, so reaching 0.1 takes about two seconds.
            vol += Time.deltaTime * .05f;
            crowdNorth.volume = vol;
            crowdSouth.volume = vol;
            yield return null;
        }
        // The last step can overshoot 0.1, so both sources are set to exactly 0.1 here.
        crowdNorth.volume = .1f;
        crowdSouth.volume = .1f;
    }

    public void StopCrowdNoise() {
        crowdNorth.Stop();
        crowdSouth.Stop();
    }
}
