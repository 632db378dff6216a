// Stand-in for UnityEngine.BoxCollider (Unity engine physics): a box given by its local centre and size.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        internal override Vector3[] WorldPoints(out float pad)
        {
            pad = 0f;
            return BoxCorners(m_Center, m_Size);
        }
    }
}
