// Stand-in for UnityEngine.Light (Unity engine): colour and intensity as plain state; nothing is lit.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] float m_Intensity = 1f;

        public Color color { get { return m_Color; } set { m_Color = value; } }

        public float intensity { get { return m_Intensity; } set { m_Intensity = value; } }
    }
}
