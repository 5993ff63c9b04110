// Stands in for CnControls' CnInputManager: the on-screen joystick axes, fed by the host with SetAxis (a value
// stays until set again; an engine reset clears them), and the touches, handed on to UnityEngine.Input.
using System.Collections.Generic;
using UnityEngine;

namespace CnControls
{
    public static class CnInputManager
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static GameObject marker; // destroyed by EngineHost.Reset, which tells that the axes are stale

        public static void SetAxis(string name, float value)
        {
            if (marker == null)
            {
                axes.Clear();
                marker = new GameObject("~CnInput");
            }
            axes[name] = value;
        }

        public static float GetAxis(string name)
        {
            if (marker == null) axes.Clear();
            float value;
            axes.TryGetValue(name, out value);
            return value;
        }

        public static int TouchCount { get { return Input.touchCount; } }

        public static Touch GetTouch(int index) { return Input.GetTouch(index); }
    }
}
