// Stand-in for the Unity engine's physics (not a physics engine): rigidbodies move by their velocity and gravity
// each fixed step; there is no contact detection, the host sends the collision and trigger messages (written for this project).
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        VelocityChange
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        internal static void Step(float deltaTime)
        {
            foreach (var body in Engine.objects.ToList().Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Rigidbody>()))
            {
                if (body.isKinematic) continue;
                if (body.useGravity) body.velocity += gravity * deltaTime;
                body.transform.position += body.velocity * deltaTime;
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public bool isKinematic;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            velocity += force;
        }

        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rotation) => transform.rotation = rotation;
        public void WakeUp() { }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class CharacterController : Collider
    {
        public bool detectCollisions = true;

        public void Move(Vector3 motion)
        {
            if (enabled) transform.position += motion;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    /// <summary>What the host hands to OnCollisionEnter: the other collider, the relative velocity and the contact.</summary>
    public class Collision
    {
        private readonly ContactPoint _contact;

        public Collision(Collider collider, Vector3 relativeVelocity, Vector3 contactPoint)
        {
            this.collider = collider;
            this.relativeVelocity = relativeVelocity;
            _contact = new ContactPoint { point = contactPoint };
        }

        public Collider collider { get; }
        public Transform transform => collider.transform;
        public Vector3 relativeVelocity { get; }
        public ContactPoint GetContact(int index) => _contact;
    }
}
