// Stands in for UnityEngine.Input (GetKeyDown, touchCount, GetTouch), Touch, TouchPhase and KeyCode. The host feeds it:
// SetTouches (the touches stay until set again) and PressKey (GetKeyDown is true during the next frame only).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { Space = 32 }

    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static Touch[] touches = new Touch[0];
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        public static void SetTouches(params Touch[] touches) { Input.touches = touches; }
        public static void PressKey(KeyCode key) { pressed.Add(key); }

        // Called by EngineHost: at the start of each frame, and by Reset.
        internal static void NextFrame() { down = pressed; pressed = new HashSet<KeyCode>(); }
        internal static void Clear() { touches = new Touch[0]; pressed.Clear(); down.Clear(); }
    }
}
