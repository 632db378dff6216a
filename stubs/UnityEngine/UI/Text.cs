// Stand-in for UnityEngine.UI.Text (Unity UI): the string and how it is set, measured by the stand-in's
// TextGenerator.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        [SerializeField] float m_LineSpacing = 1f;
        [SerializeField] bool m_Wrap = true;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }

        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings { fontSize = m_FontSize, lineSpacing = m_LineSpacing, generationExtents = extents, horizontalOverflowWraps = m_Wrap };
        }
    }
}
