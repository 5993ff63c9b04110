// Stands in for the A* Pathfinding Project's RVOController: Move sets the velocity (on the ground plane, capped at
// maxSpeed) that moves its transform each frame. No local avoidance.
using UnityEngine;

namespace Pathfinding.RVO
{
    public class RVOController : MonoBehaviour
    {
        public float maxSpeed;
        public Vector3 velocity { get; private set; }

        public void Move(Vector3 vel)
        {
            vel.y = 0;
            velocity = vel.magnitude > maxSpeed ? vel.normalized * maxSpeed : vel;
        }

        void Update()
        {
            transform.position += velocity * Time.deltaTime;
        }
    }
}
