// Stands in for UnityEngine.GameObject: a live registry of objects (for Find and FindObjectsOfType), components,
// activation with the OnEnable/OnDisable it causes, layer and tag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool activeSelfField = true;

        public int layer;
        public string tag = "Untagged";
        public Transform transform { get { return (Transform)components[0]; } }

        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
            AddTransform(typeof(Transform));
        }

        public bool activeSelf { get { return activeSelfField; } }
        public bool activeInHierarchy
        {
            get { return activeSelfField && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            activeSelfField = value;
            transform.SyncTree();
        }

        // The first active object of that name.
        public static GameObject Find(string name)
        {
            // Only whole names are compared here, so a slash in the name is matched literally;
            // Unity's Find reads slashes as a path down the hierarchy.
            foreach (GameObject go in all) if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return AddTransform(type);
            Component c = Attach(type);
            if (c is MonoBehaviour b) b.Introduce();
            return c;
        }

        internal Component Attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        // A RectTransform takes the place of the Transform, keeping its values and hierarchy, as in Unity.
        internal Transform AddTransform(Type type)
        {
            var t = (Transform)Activator.CreateInstance(type, true);
            t.gameObject = this;
            if (components.Count == 0) { components.Add(t); return t; }
            Transform old = transform;
            t.localPosition = old.localPosition;
            t.localRotation = old.localRotation;
            t.localScale = old.localScale;
            t.parentField = old.parentField;
            if (t.parentField != null) t.parentField.children[t.parentField.children.IndexOf(old)] = t;
            t.children = old.children;
            foreach (Transform child in t.children) child.parentField = t;
            old.destroyed = true;
            components[0] = t;
            return t;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in components) if (c is T t) found.Add(t);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : default(T);
        }

        // Depth first, on active objects only.
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            if (activeInHierarchy) Collect(transform, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, List<T> found)
        {
            foreach (Component c in t.gameObject.components) if (c is T x) found.Add(x);
            foreach (Transform child in t.children) if (child.gameObject.activeSelf) Collect(child, found);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        internal void DestroyComponent(Component c)
        {
            // Destroying a Transform is skipped without a word here, where Unity logs an error.
            if (c is Transform) return;
            if (c is MonoBehaviour b) b.Shutdown();
            c.destroyed = true;
            components.Remove(c);
        }

        internal void DestroyTree()
        {
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyTree();
            foreach (Component c in components.ToArray()) if (c is MonoBehaviour b) b.Shutdown();
            foreach (Component c in components) c.destroyed = true;
            destroyed = true;
            transform.SetParentRaw(null);
            all.Remove(this);
        }
    }
}
