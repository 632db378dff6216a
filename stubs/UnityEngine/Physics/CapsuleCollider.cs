// Stand-in for UnityEngine.CapsuleCollider (Unity engine physics): a capsule given by its local centre, radius,
// height and axis (0 = X, 1 = Y, 2 = Z).
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] float m_Height = 2f;
        [SerializeField] int m_Direction = 1;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }
        public int direction { get { return m_Direction; } set { m_Direction = value; } }

        // The two ends of the capsule's inner segment, grown by the radius (scaled by the larger of the
        // other two axes); the height scales with its own axis.
        internal override Vector3[] WorldPoints(out float pad)
        {
            var s = transform.lossyScale;
            float along = m_Direction == 0 ? s.x : m_Direction == 1 ? s.y : s.z;
            float across = m_Direction == 0 ? MaxAbs(s.y, s.z) : m_Direction == 1 ? MaxAbs(s.x, s.z) : MaxAbs(s.x, s.y);
            pad = m_Radius * across;
            float worldHalf = Mathf.Max(m_Height * 0.5f * Mathf.Abs(along) - pad, 0f);
            var axis = m_Direction == 0 ? Vector3.right : m_Direction == 1 ? Vector3.up : Vector3.forward;
            var c = transform.TransformPoint(m_Center);
            var d = transform.TransformDirection(axis) * worldHalf;
            return new[] { c - d, c + d };
        }
    }
}
