// Stand-in for UnityEngine.MeshFilter (Unity engine): the mesh as plain state. Reading mesh gives the filter its
// own copy of the shared mesh on first access, as Unity does.
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        // The mesh this filter owns (its copy, or one assigned through mesh); not serialized, so a copied
        // filter makes its own again.
        Mesh owned;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) m_Mesh = owned = new Mesh();
                else if (!ReferenceEquals(m_Mesh, owned))
                {
                    var copy = Instantiate(m_Mesh);
                    copy.name = m_Mesh.name + " Instance";
                    m_Mesh = owned = copy;
                }
                return m_Mesh;
            }
            set { m_Mesh = owned = value; }
        }
    }
}
