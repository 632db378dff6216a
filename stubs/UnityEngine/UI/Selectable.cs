// Stand-in for UnityEngine.UI.Selectable (Unity UI): whether it is interactable, selecting it through the
// current event system, and whether it holds the selection.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        [SerializeField] bool m_Interactable = true;

        bool hasSelection;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        public virtual bool IsInteractable() { return m_Interactable; }

        internal bool HasSelection { get { return hasSelection; } }

        public virtual void Select()
        {
            var system = EventSystem.current;
            if (system == null || system.alreadySelecting) return;
            system.SetSelectedGameObject(gameObject);
        }

        public virtual void OnSelect(BaseEventData eventData) { hasSelection = true; }

        public virtual void OnDeselect(BaseEventData eventData) { hasSelection = false; }
    }
}
