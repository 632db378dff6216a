// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): the content and viewport it scrolls and the scroll
// position, as plain state; moving the position does not move the content.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }

        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }

        public Vector2 normalizedPosition { get { return m_NormalizedPosition; } set { m_NormalizedPosition = value; } }
    }
}
