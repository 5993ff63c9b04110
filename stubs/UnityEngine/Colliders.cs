// Stands in for UnityEngine's Collider, BoxCollider and CapsuleCollider: a box is taken axis-aligned, a capsule upright
// (a sphere when it is no taller than wide), both scaled by the object's scale and placed at its world position.
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;

        internal bool Live { get { return enabled && gameObject.activeInHierarchy; } }

        internal abstract Shape GetShape();

        protected Vector3 LossyScale()
        {
            Vector3 s = transform.lossyScale;
            return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        internal override Shape GetShape()
        {
            Vector3 s = LossyScale();
            return new Shape { center = transform.TransformPoint(center), half = new Vector3(size.x * s.x, size.y * s.y, size.z * s.z) * 0.5f };
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;

        internal override Shape GetShape()
        {
            Vector3 s = LossyScale();
            float r = radius * Math.Max(s.x, s.z);
            return new Shape { center = transform.TransformPoint(center), half = new Vector3(0, Math.Max(0f, height * s.y * 0.5f - r), 0), radius = r };
        }
    }
}
