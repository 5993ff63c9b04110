// Stands in for UnityEngine's coroutines: Coroutine, YieldInstruction, WaitForSeconds (game time), WaitForEndOfFrame and
// WaitForFixedUpdate. `yield return null` waits for the next frame's update, `yield return StartCoroutine(...)` for the
// inner coroutine to end. EngineHost resumes them at the matching point of each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Fixed, EndOfFrame, Inner }

        internal static List<Coroutine> running = new List<Coroutine>();

        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        readonly List<Coroutine> waiters = new List<Coroutine>();
        internal bool done;
        internal Wait wait;
        double wakeTime;
        int yieldFrame;
        bool yieldedAtEnd;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal bool Ready(Wait phase)
        {
            if (done || wait != phase) return false;
            if (phase == Wait.EndOfFrame) return !yieldedAtEnd || EngineHost.frame > yieldFrame;
            return EngineHost.frame > yieldFrame && Time.now + 1e-6 >= wakeTime;
        }

        // Runs to the next yield and notes what it waits for.
        internal void Step()
        {
            while (!done)
            {
                bool more;
                try { more = routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; }
                if (done) return;
                if (!more) { Finish(); return; }
                object y = routine.Current;
                yieldFrame = EngineHost.frame;
                yieldedAtEnd = EngineHost.atEndOfFrame;
                wakeTime = 0;
                if (y is Coroutine inner)
                {
                    if (inner.done) continue;
                    wait = Wait.Inner;
                    inner.waiters.Add(this);
                }
                else if (y is WaitForSeconds w) { wait = Wait.Frame; wakeTime = Time.now + w.seconds; }
                else if (y is WaitForFixedUpdate) wait = Wait.Fixed;
                else if (y is WaitForEndOfFrame) wait = Wait.EndOfFrame;
                else wait = Wait.Frame;
                return;
            }
        }

        void Finish()
        {
            Stop();
            foreach (Coroutine w in waiters) if (!w.done) w.Step();
        }

        internal void Stop()
        {
            done = true;
            running.Remove(this);
        }

        // Resumes every coroutine waiting for this point of the frame.
        internal static void Resume(Wait phase)
        {
            foreach (Coroutine co in running.ToArray()) if (co.Ready(phase)) co.Step();
        }
    }
}
