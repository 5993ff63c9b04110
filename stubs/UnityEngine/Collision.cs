// Stands in for UnityEngine.Collision, what OnCollisionEnter receives: the other collider and its (body's) object.
namespace UnityEngine
{
    public class Collision
    {
        public Collider collider;
        public GameObject gameObject;

        internal Collision(Collider other, Rigidbody body)
        {
            collider = other;
            gameObject = body != null ? body.gameObject : other.gameObject;
        }
    }
}
