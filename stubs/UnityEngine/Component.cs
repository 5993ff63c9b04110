// Stands in for UnityEngine's Component, Behaviour and MonoBehaviour. A MonoBehaviour's lifecycle methods (Awake,
// OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy) are found by name, private too, and called by
// the engine; an exception in one is logged through Debug.LogException and the engine goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (this is MonoBehaviour b) b.Sync();
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        // Every live MonoBehaviour in creation order, as the frame loop calls them.
        internal static List<MonoBehaviour> all = new List<MonoBehaviour>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal bool pending, awake, on, started;

        // Joins the scene: at once, or at EngineHost.EndScene while a scene is being built.
        internal void Introduce()
        {
            all.Add(this);
            if (EngineHost.loading) { pending = true; EngineHost.pendingScene.Add(this); }
            else Sync();
        }

        // Brings the lifecycle in line with the object's state: Awake once active, OnEnable/OnDisable as it turns on
        // or off; deactivation stops its coroutines.
        internal void Sync()
        {
            if (destroyed || pending) return;
            if (!gameObject.activeInHierarchy)
            {
                StopAllCoroutines();
                if (on) { on = false; Call("OnDisable"); }
                return;
            }
            if (!awake) { awake = true; Call("Awake"); if (destroyed || !gameObject.activeInHierarchy) return; }
            if (enabled && !on) { on = true; Call("OnEnable"); }
            else if (!enabled && on) { on = false; Call("OnDisable"); }
        }

        internal void Shutdown()
        {
            if (destroyed) return;
            StopAllCoroutines();
            if (on) { on = false; Call("OnDisable"); }
            if (awake) Call("OnDestroy");
            all.Remove(this);
        }

        internal void Call(string method)
        {
            MethodInfo m;
            Type type = GetType();
            if (!methods.TryGetValue((type, method), out m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, method)] = m;
            }
            if (m == null) return;
            try { m.Invoke(this, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Coroutine.running.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in Coroutine.running.ToArray()) if (co.owner == this) co.Stop();
        }
    }
}
