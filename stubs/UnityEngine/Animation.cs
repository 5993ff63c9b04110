// Stands in for UnityEngine's Animator, Animation and AnimationEvent: nothing animates; an Animator keeps the
// parameters set on it so they can be read back.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // Kept outside the instance's fields, so a copy made by Instantiate starts with its own empty set.
        static readonly ConditionalWeakTable<Animator, Dictionary<string, object>> all = new ConditionalWeakTable<Animator, Dictionary<string, object>>();
        Dictionary<string, object> Values { get { return all.GetValue(this, a => new Dictionary<string, object>()); } }

        public void SetBool(string name, bool value) { Values[name] = value; }
        public bool GetBool(string name) { object v; return Values.TryGetValue(name, out v) && (bool)v; }
        public void SetFloat(string name, float value) { Values[name] = value; }
        public void SetInteger(string name, int value) { Values[name] = value; }
        public void SetTrigger(string name) { Values[name] = true; }
        public void SetLayerWeight(int layerIndex, float weight) { }
    }

    public class Animation : Behaviour
    {
        public bool Play(string animation) { return true; }
    }

    public class AnimationEvent { }
}
