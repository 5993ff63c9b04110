// Stands in for UnityEngine.Rigidbody: each physics step a non-kinematic body falls by gravity (when useGravity) and
// moves by its velocity; frozen position axes neither move nor keep speed. Rotation is not simulated.
using System;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;

        public Vector3 position { get { return transform.position; } }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            velocity += force; // an impulse on a mass of 1
        }

        internal void Step(float dt)
        {
            if (useGravity) velocity += Physics.gravity * dt;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0;
            if (velocity != Vector3.zero) transform.position += velocity * dt;
        }
    }
}
