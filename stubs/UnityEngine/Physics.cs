// Stands in for UnityEngine's physics (Physics, Ray, RaycastHit, LayerMask, ForceMode), plainly: each step moves the
// rigidbodies by their velocity, lets the joints hold their connected bodies and raises the collision and trigger
// messages of new overlaps; rays and sphere casts hit colliders as axis-aligned boxes and upright capsules. There is no
// collision response.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    public enum ForceMode { Impulse }

    // A collider's world shape: a box of half extents `half` around `center`, grown by `radius` (a capsule is a
    // vertical segment grown by its radius).
    internal struct Shape
    {
        public Vector3 center, half;
        public float radius;

        static float Out(float d, float h) { return Math.Max(0f, Math.Abs(d) - h); }

        public float Distance(Vector3 p)
        {
            float x = Out(p.x - center.x, half.x), y = Out(p.y - center.y, half.y), z = Out(p.z - center.z, half.z);
            return MathF.Sqrt(x * x + y * y + z * z) - radius;
        }

        public Vector3 Closest(Vector3 p)
        {
            Vector3 q = new Vector3(Math.Clamp(p.x, center.x - half.x, center.x + half.x),
                Math.Clamp(p.y, center.y - half.y, center.y + half.y), Math.Clamp(p.z, center.z - half.z, center.z + half.z));
            return q + (p - q).normalized * radius;
        }

        public static bool Overlap(Shape a, Shape b)
        {
            float x = Out(a.center.x - b.center.x, a.half.x + b.half.x), y = Out(a.center.y - b.center.y, a.half.y + b.half.y),
                z = Out(a.center.z - b.center.z, a.half.z + b.half.z), r = a.radius + b.radius;
            return x * x + y * y + z * z <= r * r;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        // Pairs overlapping after the last step, with whether they met as a trigger.
        static Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>(new PairComparer());

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            return Cast(ray.origin, ray.direction, 0f, out hit, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, 0f, out hit, maxDistance, layerMask);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, radius, out hit, maxDistance, layerMask);
        }

        // Marches along the ray by the distance to each collider; the nearest hit wins. As in Unity, a collider the
        // cast starts in is not hit.
        static bool Cast(Vector3 origin, Vector3 direction, float radius, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = new RaycastHit { distance = maxDistance };
            direction = direction.normalized;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Shape s = c.GetShape();
                if (s.Distance(origin) <= radius) continue;
                float t = 0f;
                for (int i = 0; i < 500 && t <= hit.distance; i++)
                {
                    Vector3 p = origin + direction * t;
                    float d = s.Distance(p) - radius;
                    if (d < 1e-4f)
                    {
                        hit = new RaycastHit { point = s.Closest(p), distance = t, collider = c };
                        break;
                    }
                    t += d;
                }
            }
            return hit.collider != null;
        }

        // Called by EngineHost after FixedUpdate, once a frame.
        public static void Simulate(float dt)
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
                if (!body.isKinematic && body.gameObject.activeInHierarchy) body.Step(dt);
            foreach (Joint joint in Object.FindObjectsOfType<Joint>()) joint.Hold();

            var live = new List<(Collider c, Shape s, Rigidbody b)>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.Live) live.Add((c, c.GetShape(), c.GetComponentInParent<Rigidbody>()));

            var now = new Dictionary<(Collider, Collider), bool>(new PairComparer());
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    var (a, sa, ba) = live[i];
                    var (b, sb, bb) = live[j];
                    if ((ba == null && bb == null) || ReferenceEquals(ba, bb) || !Shape.Overlap(sa, sb)) continue;
                    bool was, trigger = a.isTrigger || b.isTrigger;
                    if (touching.TryGetValue((a, b), out was)) { now[(a, b)] = was; continue; }
                    now[(a, b)] = trigger;
                    if (trigger) { Send(a, ba, "OnTriggerEnter", b); Send(b, bb, "OnTriggerEnter", a); }
                    else { Send(a, ba, "OnCollisionEnter", new Collision(b, bb)); Send(b, bb, "OnCollisionEnter", new Collision(a, ba)); }
                }
            foreach (var pair in touching)
            {
                var (a, b) = pair.Key;
                if (!pair.Value || now.ContainsKey(pair.Key) || a == null || b == null) continue;
                Send(a, a.GetComponentInParent<Rigidbody>(), "OnTriggerExit", b);
                Send(b, b.GetComponentInParent<Rigidbody>(), "OnTriggerExit", a);
            }
            touching = now;
        }

        // The message goes to the collider's object and to its rigidbody's object when that is another one.
        static void Send(Collider c, Rigidbody body, string message, object arg)
        {
            if (c == null) return;
            Dispatch(c.gameObject, message, arg);
            if (body != null && body.gameObject != c.gameObject) Dispatch(body.gameObject, message, arg);
        }

        // Calls the method of that name (private too) on every component of the object; exceptions are logged.
        static void Dispatch(GameObject go, string message, object arg)
        {
            foreach (Component comp in go.GetComponents<Component>())
            {
                MethodInfo m = comp.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, new[] { arg.GetType() }, null);
                if (m == null) continue;
                try { m.Invoke(comp, new[] { arg }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }

        class PairComparer : IEqualityComparer<(Collider, Collider)>
        {
            public bool Equals((Collider, Collider) x, (Collider, Collider) y)
            {
                return ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2)
                    || ReferenceEquals(x.Item1, y.Item2) && ReferenceEquals(x.Item2, y.Item1);
            }

            public int GetHashCode((Collider, Collider) p)
            {
                return RuntimeHelpers.GetHashCode(p.Item1) ^ RuntimeHelpers.GetHashCode(p.Item2);
            }
        }
    }
}
