// Stands in for UnityEngine's Joint and FixedJoint: while the joint exists, each physics step keeps the connected body
// at the offset from the joint's body that it had when it was connected.
namespace UnityEngine
{
    public class Joint : Component
    {
        Rigidbody body;
        Vector3 offset;

        public Rigidbody connectedBody
        {
            get { return body; }
            set { body = value; if (value != null) offset = value.transform.position - transform.position; }
        }

        internal void Hold()
        {
            if (body != null) body.transform.position = transform.position + offset;
        }
    }

    public class FixedJoint : Joint { }
}
