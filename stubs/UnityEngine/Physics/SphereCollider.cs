// Stand-in for UnityEngine.SphereCollider (Unity engine physics): a sphere given by its local centre and radius.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        // The radius scales with the largest axis of the object's scale.
        internal override Vector3[] WorldPoints(out float pad)
        {
            var s = transform.lossyScale;
            pad = m_Radius * MaxAbs(MaxAbs(s.x, s.y), s.z);
            return new[] { transform.TransformPoint(m_Center) };
        }
    }
}
