// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic (Unity UI): colour and material as plain state.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static Material defaultMaterial;

        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        // Without a material of its own, a graphic uses the shared default UI material.
        public virtual Material material
        {
            get
            {
                if (m_Material != null) return m_Material;
                if (defaultMaterial == null)
                {
                    defaultMaterial = (Material)Object.CreateInstance(typeof(Material));
                    defaultMaterial.name = "Default UI Material";
                }
                return defaultMaterial;
            }
            set { m_Material = value; }
        }

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic { }
}
