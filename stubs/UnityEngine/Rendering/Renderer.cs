// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer and ParticleSystemRenderer (Unity engine):
// enabled and the materials as plain state. Reading material gives the renderer its own copy of the shared
// material on first access, as Unity does.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];

        // The copies this renderer made for itself; not serialized, so a copied renderer makes its own again.
        readonly List<Material> instances = new List<Material>();

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        // Nothing is culled here: an enabled renderer on an active object counts as seen.
        public bool isVisible { get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; } }

        public Material sharedMaterial { get { return m_Materials.Length > 0 ? m_Materials[0] : null; } }

        public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } }

        public Material material
        {
            get
            {
                var shared = sharedMaterial;
                if (shared == null) return null;
                foreach (var own in instances) if (ReferenceEquals(own, shared)) return shared;
                var copy = Instantiate(shared);
                copy.name = shared.name + " (Instance)";
                m_Materials[0] = copy;
                instances.Add(copy);
                return copy;
            }
            set
            {
                var materials = m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1];
                materials[0] = value;
                m_Materials = materials;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer { }
}
