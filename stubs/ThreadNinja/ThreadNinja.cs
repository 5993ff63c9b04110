// Stands in for Thread Ninja (CielaSpike): StartCoroutineAsync runs the coroutine on the frame loop, as StartCoroutine does.
using System.Collections;
using UnityEngine;

namespace CielaSpike
{
    public static class ThreadNinjaMonoBehaviourExtensions
    {
        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine)
        {
            return behaviour.StartCoroutine(routine);
        }
    }
}
