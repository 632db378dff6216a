// Stand-in for UnityEngine.Rigidbody, ForceMode and RigidbodyConstraints (Unity engine physics): a body that
// integrates forces, gravity, drag and velocity every fixed step. There is no collision solver.
namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public enum RigidbodyConstraints { None = 0, FreezeAll = 126 }

    public class Rigidbody : Component
    {
        [SerializeField] float m_Mass = 1f;
        [SerializeField] float m_AngularDrag = 0.05f;
        [SerializeField] bool m_UseGravity = true;
        [SerializeField] bool m_IsKinematic;
        [SerializeField] RigidbodyConstraints m_Constraints = RigidbodyConstraints.None;
        [SerializeField] float m_Drag;

        Vector3 linearVelocity;
        Vector3 angular;
        // What the forces added since the last step will do to the velocities: a rate per second
        // (Force, Acceleration) and an immediate change (Impulse, VelocityChange).
        Vector3 pendingAcceleration, pendingVelocityChange;
        Vector3 pendingAngularAcceleration, pendingAngularVelocityChange;

        public float mass { get { return m_Mass; } set { m_Mass = Mathf.Max(value, 1e-7f); } }
        public float drag { get { return m_Drag; } set { m_Drag = value; } }
        public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = value; } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }

        public RigidbodyConstraints constraints
        {
            get { return m_Constraints; }
            set
            {
                m_Constraints = value;
                if (value == RigidbodyConstraints.FreezeAll) { linearVelocity = Vector3.zero; angular = Vector3.zero; }
            }
        }

        public Vector3 velocity { get { return linearVelocity; } set { linearVelocity = value; } }
        public Vector3 angularVelocity { get { return angular; } set { angular = value; } }

        // Bodies here never fall asleep, so there is nothing to wake.
        public void WakeUp() { }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic) return;
            Accumulate(force, mode, ref pendingAcceleration, ref pendingVelocityChange);
        }

        // Torque acts on an inertia of mass × 1 m² about every axis (a body of about a metre); no tensor is
        // computed from the colliders.
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic) return;
            Accumulate(torque, mode, ref pendingAngularAcceleration, ref pendingAngularVelocityChange);
        }

        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddTorque(new Vector3(x, y, z), mode); }

        // A force at a world point: the force on the body plus the torque of its lever arm about the body's
        // origin (taken as the centre of mass).
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }

        void Accumulate(Vector3 amount, ForceMode mode, ref Vector3 rate, ref Vector3 change)
        {
            switch (mode)
            {
                case ForceMode.Force: rate += amount / m_Mass; break;
                case ForceMode.Acceleration: rate += amount; break;
                case ForceMode.Impulse: change += amount / m_Mass; break;
                case ForceMode.VelocityChange: change += amount; break;
            }
        }

        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rotation) { transform.rotation = rotation; }

        internal override void EngineFixedUpdate()
        {
            float dt = Time.fixedDeltaTime;
            var acceleration = pendingAcceleration;
            var velocityChange = pendingVelocityChange;
            var angularAcceleration = pendingAngularAcceleration;
            var angularChange = pendingAngularVelocityChange;
            pendingAcceleration = pendingVelocityChange = pendingAngularAcceleration = pendingAngularVelocityChange = Vector3.zero;
            if (m_IsKinematic) return;
            if (m_Constraints == RigidbodyConstraints.FreezeAll) { linearVelocity = angular = Vector3.zero; return; }

            if (m_UseGravity) acceleration += Physics.gravity;
            linearVelocity += acceleration * dt + velocityChange;
            linearVelocity *= Mathf.Max(0f, 1f - m_Drag * dt);
            angular += angularAcceleration * dt + angularChange;
            angular *= Mathf.Max(0f, 1f - m_AngularDrag * dt);

            var t = transform;
            t.position += linearVelocity * dt;
            float speed = angular.magnitude;
            if (speed > 1e-7f)
            {
                // A turn of |ω|·dt radians about ω, applied in world space.
                var axis = angular / speed;
                float half = speed * dt * 0.5f, s = (float)System.Math.Sin(half);
                var turn = new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)System.Math.Cos(half));
                t.rotation = Normalize(turn * t.rotation);
            }
        }

        static Quaternion Normalize(Quaternion q)
        {
            float n = (float)System.Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return n > 0f ? new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n) : Quaternion.identity;
        }
    }
}
