// Not part of Unity: the host side of the stand-in engine, what the Unity player does around the scripts. It builds
// scenes (Awake and OnEnable at EndScene, in creation order) and runs frames of Time.fixedDeltaTime: Start (first time),
// FixedUpdate, the physics step, fixed-update coroutines, Update, coroutines, LateUpdate, end-of-frame coroutines.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static bool QuitRequested;

        internal static bool loading, atEndOfFrame;
        internal static int frame;
        internal static List<MonoBehaviour> pendingScene = new List<MonoBehaviour>();

        // Drops every object, coroutine, input and logged exception; time back to 0, Random seeded with 0.
        public static void Reset()
        {
            foreach (GameObject go in GameObject.all)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            GameObject.all.Clear();
            MonoBehaviour.all.Clear();
            Coroutine.running.Clear();
            pendingScene.Clear();
            Exceptions.Clear();
            Input.Clear();
            Random.InitState(0);
            loading = atEndOfFrame = QuitRequested = false;
            frame = 0;
            Time.now = 0;
        }

        public static void BeginScene() { loading = true; }

        public static void EndScene()
        {
            loading = false;
            MonoBehaviour[] joined = pendingScene.ToArray();
            pendingScene.Clear();
            foreach (MonoBehaviour b in joined) b.pending = false;
            foreach (MonoBehaviour b in joined) b.Sync();
        }

        public static void Frame()
        {
            frame++;
            Time.now = frame * (double)Time.fixedDeltaTime;
            atEndOfFrame = false;
            Input.NextFrame();
            Each("Start");
            Each("FixedUpdate");
            try { Physics.Simulate(Time.fixedDeltaTime); }
            catch (Exception e) { Debug.LogException(e); }
            Coroutine.Resume(Coroutine.Wait.Fixed);
            Each("Start");
            Each("Update");
            Coroutine.Resume(Coroutine.Wait.Frame);
            Each("LateUpdate");
            atEndOfFrame = true;
            Coroutine.Resume(Coroutine.Wait.EndOfFrame);
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        public static void RunSeconds(float seconds)
        {
            RunFrames((int)Math.Round(seconds / Time.fixedDeltaTime));
        }

        // Calls that method on every behaviour that is on; Start once each, before its other calls.
        static void Each(string method)
        {
            foreach (MonoBehaviour b in MonoBehaviour.all.ToArray())
            {
                if (!b.on || b.destroyed) continue;
                if (method == "Start") { if (!b.started) { b.started = true; b.Call("Start"); } }
                else if (b.started) b.Call(method);
            }
        }
    }
}
