// Stand-in for UnityEngine.MeshCollider (Unity engine physics): holds its mesh and convex flag; its shape is the
// unit box around its object's origin (meshes carry no vertices here).
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        [SerializeField] Mesh m_Mesh;
        [SerializeField] bool m_Convex;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
        public bool convex { get { return m_Convex; } set { m_Convex = value; } }

        internal override Vector3[] WorldPoints(out float pad)
        {
            pad = 0f;
            return BoxCorners(Vector3.zero, Vector3.one);
        }
    }
}
