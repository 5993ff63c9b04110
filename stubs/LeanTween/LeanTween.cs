// Stands in for LeanTween: the tweens the scripts start (moveX/moveY on a RectTransform's anchoredPosition,
// rotateLocal, scale, scaleX, value). A hidden driver object advances them by game time each frame; each lands on its end value.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LTDescr
{
    internal UnityEngine.Object target;
    internal float time, passed;
    internal Action<float> apply; // called with the progress 0..1
}

public class LeanTween : MonoBehaviour
{
    static LeanTween driver;
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    public static LTDescr moveX(RectTransform rt, float to, float time)
    {
        float from = rt.anchoredPosition.x;
        return Add(rt, time, t => rt.anchoredPosition = new Vector2(Lerp(from, to, t), rt.anchoredPosition.y));
    }

    public static LTDescr moveY(RectTransform rt, float to, float time)
    {
        float from = rt.anchoredPosition.y;
        return Add(rt, time, t => rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, Lerp(from, to, t)));
    }

    public static LTDescr rotateLocal(GameObject go, Vector3 to, float time)
    {
        Vector3 from = go.transform.localEulerAngles;
        return Add(go, time, t => go.transform.localEulerAngles = from * (1 - t) + to * t);
    }

    public static LTDescr scale(RectTransform rt, Vector3 to, float time)
    {
        Vector3 from = rt.localScale;
        return Add(rt, time, t => rt.localScale = from * (1 - t) + to * t);
    }

    public static LTDescr scaleX(GameObject go, float to, float time)
    {
        float from = go.transform.localScale.x;
        return Add(go, time, t => { Vector3 s = go.transform.localScale; s.x = Lerp(from, to, t); go.transform.localScale = s; });
    }

    public static LTDescr value(GameObject go, Action<float> callback, float from, float to, float time)
    {
        return Add(go, time, t => callback(Lerp(from, to, t)));
    }

    static float Lerp(float a, float b, float t) { return a * (1 - t) + b * t; } // exactly b at t = 1

    static LTDescr Add(UnityEngine.Object target, float time, Action<float> apply)
    {
        if (driver == null) // first tween, or the engine was reset and destroyed the driver
        {
            tweens.Clear();
            driver = new GameObject("~LeanTween").AddComponent<LeanTween>();
        }
        LTDescr d = new LTDescr { target = target, time = time, apply = apply };
        tweens.Add(d);
        return d;
    }

    void Update()
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (d.target == null) { tweens.Remove(d); continue; } // its object was destroyed
            d.passed += Time.deltaTime;
            float t = d.time > 0 ? Math.Min(d.passed / d.time, 1f) : 1f;
            if (t >= 1) tweens.Remove(d);
            d.apply(t);
        }
    }
}
