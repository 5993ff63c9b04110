// Stands in for UnityEngine.Object: name, fake null (a destroyed object equals null and is false), Instantiate (a deep
// copy of a GameObject tree, references inside the tree remapped to the copies), Destroy (at once) and FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public string name
        {
            get { return this is Component c && c.gameObject != null ? c.gameObject.name : objectName; }
            set { if (this is Component c && c.gameObject != null) c.gameObject.name = value; else objectName = value; }
        }

        static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static implicit operator bool(Object o) { return Alive(o); }
        public static bool operator ==(Object a, Object b) { return Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true; }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && !Alive(this); }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object obj)
        {
            if (!Alive(obj)) return;
            // The object and its callbacks go at once here; Unity's Destroy waits until after the
            // current update loop, so there the object stays usable until then.
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c) c.gameObject.DestroyComponent(c);
            else obj.destroyed = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }

        // Objects on active GameObjects, in creation order.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in GameObject.all)
            {
                if (!go.activeInHierarchy) continue;
                if (go is T g) found.Add(g);
                foreach (Component c in go.components) if (c is T t) found.Add(t);
            }
            return found.ToArray();
        }

        // The scripts copy GameObjects only.
        public static T Instantiate<T>(T original) where T : Object
        {
            // Anything other than a GameObject throws InvalidCastException at this cast, while
            // Unity, given a component, copies that component's whole object and returns the
            // matching component.
            var go = (GameObject)(Object)original;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject clone = Shell(go, null, map, pairs);
            clone.name = go.name + "(Clone)";
            clone.transform.localPosition = go.transform.position;
            clone.transform.localRotation = go.transform.rotation;
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            foreach (var (from, to) in pairs) if (to is MonoBehaviour b) b.Introduce();
            return (T)(Object)clone;
        }

        // The copy's objects and components, without their fields yet.
        static GameObject Shell(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name) { layer = src.layer, tag = src.tag };
            go.activeSelfField = src.activeSelf;
            map[src] = go;
            foreach (Component c in src.components)
            {
                Component copy = c is Transform ? go.AddTransform(c.GetType()) : go.Attach(c.GetType());
                map[c] = copy;
                pairs.Add((c, copy));
            }
            Transform t = go.transform;
            t.localPosition = src.transform.localPosition;
            t.localRotation = src.transform.localRotation;
            t.localScale = src.transform.localScale;
            if (parent != null) { t.parentField = parent; parent.children.Add(t); }
            foreach (Transform child in src.transform.children.ToArray()) Shell(child.gameObject, t, map, pairs);
            return go;
        }

        // The engine's own bookkeeping (hierarchy, lifecycle state) is not copied.
        static readonly Type[] Bookkeeping = { typeof(Object), typeof(Component), typeof(MonoBehaviour), typeof(Transform) };

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (Array.IndexOf(Bookkeeping, t) >= 0) continue;
                // Every instance field is copied here, private ones too; Unity copies only
                // serialized fields (public ones or those marked SerializeField), so in Unity the
                // others keep their initial values.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(from);
                    // Delegates and other runtime state are not serialized: the copy keeps what its constructor gave.
                    if (v is Delegate || IsRuntime(v)) continue;
                    f.SetValue(to, Copy(v, map));
                }
            }
        }

        static bool IsRuntime(object v)
        {
            return v != null && !(v is string || v is IList || v.GetType().IsValueType) && v.GetType().Namespace?.StartsWith("System") == true;
        }

        // Objects of the copied tree map to their copies, other engine objects stay shared; arrays, lists and plain
        // class instances are copied deeply, as Unity's serializer would.
        static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v is Delegate || v.GetType().IsValueType) return v;
            object done;
            if (map.TryGetValue(v, out done)) return done;
            if (v is Object) return v;
            Type type = v.GetType();
            if (v is Array a)
            {
                Array arr = Array.CreateInstance(type.GetElementType(), a.Length);
                map[v] = arr;
                for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), map), i);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                map[v] = list;
                foreach (object item in (IList)v) list.Add(Copy(item, map));
                return list;
            }
            if (IsRuntime(v)) return v;
            object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            map[v] = copy;
            CopyFields(v, copy, map);
            return copy;
        }
    }
}
