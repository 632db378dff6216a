// Stand-in for UnityEngine.Collision and UnityEngine.ContactPoint (Unity engine physics): what a collision message
// tells one collider about the other one it touched.
namespace UnityEngine
{
    public struct ContactPoint
    {
        internal Vector3 m_Point;
        internal Vector3 m_Normal;

        public Vector3 point { get { return m_Point; } }
        // Points from the other collider towards the one receiving the message.
        public Vector3 normal { get { return m_Normal; } }
    }

    public class Collision
    {
        readonly Collider otherCollider;
        readonly Rigidbody otherBody;
        readonly ContactPoint[] contactPoints;
        readonly Vector3 relative;

        internal Collision(Collider other, ContactPoint contact, Vector3 relativeVelocity)
        {
            otherCollider = other;
            otherBody = other.attachedBody;
            contactPoints = new[] { contact };
            relative = relativeVelocity;
        }

        public Collider collider { get { return otherCollider; } }
        public Rigidbody rigidbody { get { return otherBody; } }
        // The other object's Rigidbody when it has one, else its collider.
        public Component other { get { return otherBody != null ? (Component)otherBody : otherCollider; } }
        public Transform transform { get { return other.transform; } }
        public GameObject gameObject { get { return other.gameObject; } }
        public ContactPoint[] contacts { get { return contactPoints; } }
        // The velocity of the other object relative to the one receiving the message.
        public Vector3 relativeVelocity { get { return relative; } }
    }
}
