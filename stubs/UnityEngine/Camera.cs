// Stands in for UnityEngine.Camera and Screen: a pinhole camera at its transform, looking along transform.forward,
// with a vertical field of view over a screen of Screen.width x Screen.height pixels (origin bottom left). Nothing is drawn.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        float TanHalf { get { return MathF.Tan(fieldOfView * MathF.PI / 360f); } }
        float Aspect { get { return (float)Screen.width / Screen.height; } }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 d = new Vector3((2f * position.x / Screen.width - 1f) * TanHalf * Aspect, (2f * position.y / Screen.height - 1f) * TanHalf, 1f);
            return new Ray(transform.position, transform.rotation * d);
        }

        // z is the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((l.x / (l.z * TanHalf * Aspect) + 1f) * Screen.width / 2f, (l.y / (l.z * TanHalf) + 1f) * Screen.height / 2f, l.z);
        }
    }

    // Settable by the host.
    public static class Screen
    {
        public static int width = 1920, height = 1080;
    }
}
