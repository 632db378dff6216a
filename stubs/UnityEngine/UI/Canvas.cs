// Stand-in for UnityEngine.Canvas (Unity engine): plain state; nothing is drawn.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] Camera m_Camera;

        public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; } }

        // Layout is not computed here, so there is nothing to bring up to date.
        public static void ForceUpdateCanvases() { }
    }
}
