// Stands in for UnityEngine's Animator, Animation and AnimationEvent: nothing animates; an Animator keeps the
// parameters set on it so they can be read back.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetBool(string name, bool value) { values[name] = value; }
        public bool GetBool(string name) { object v; return values.TryGetValue(name, out v) && (bool)v; }
        public void SetFloat(string name, float value) { values[name] = value; }
        public void SetInteger(string name, int value) { values[name] = value; }
        public void SetTrigger(string name) { values[name] = true; }
        public void SetLayerWeight(int layerIndex, float weight) { }
    }

    public class Animation : Behaviour
    {
        public bool Play(string animation) { return true; }
    }

    public class AnimationEvent { }
}
