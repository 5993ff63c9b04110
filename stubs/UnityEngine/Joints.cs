// Stands in for UnityEngine's Joint and FixedJoint: they keep the connected body and hold nothing together.
namespace UnityEngine
{
    public class Joint : Component
    {
        public Rigidbody connectedBody;
    }

    public class FixedJoint : Joint { }
}
