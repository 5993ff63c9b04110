/*
 * Copies a render texture's pixels into a new texture and puts it on the skinned mesh through a
 * cloned jersey material. This happens once after start and again on each Space key press.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Combine_2m : MonoBehaviour
{
    public SkinnedMeshRenderer skinMeshRenderer;
    public Material JerseyMat;
    public RenderTexture RenderTex;
    public Texture2D JerseyTex;

    private int res;

    // Use this for initialization
    void Start ()
    {
        res = 512;
        StartCoroutine (AssignJersey());
	}

    void Update ()
    {
        if (Input.GetKeyDown (KeyCode.Space))
        {
            StartCoroutine (AssignJersey());
        }
    }

    /// <summary>
    /// After waiting one frame, ReadPixels copies from the active RenderTexture and Apply uploads
    /// the result. The material is cloned before the texture is set.
    /// </summary>
    IEnumerator AssignJersey ()
    {
        yield return null;

        RenderTexture.active = RenderTex;

        JerseyTex = new Texture2D (RenderTex.width, RenderTex.height, TextureFormat.RGB24, false);
        JerseyTex.ReadPixels (new Rect (0, 0, RenderTex.width, RenderTex.height), 0, 0);
        JerseyTex.Apply ();

        JerseyMat = new Material (JerseyMat);
        JerseyMat.mainTexture = JerseyTex;
        skinMeshRenderer.material = JerseyMat;
    }
}
