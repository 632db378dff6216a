// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI): the current event system (the first enabled
// one, unless a script sets current) and the selected object, whose change sends OnDeselect and OnSelect.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        [SerializeField] GameObject m_FirstSelected;

        GameObject selected;
        bool selecting;
        bool firstFrameDone;

        internal static void ResetAll() { enabledSystems.Clear(); }

        public static EventSystem current
        {
            get
            {
                enabledSystems.RemoveAll(s => s == null);
                return enabledSystems.Count > 0 ? enabledSystems[0] : null;
            }
            set
            {
                if (!enabledSystems.Remove(value)) return;
                enabledSystems.Insert(0, value);
            }
        }

        public GameObject firstSelectedGameObject { get { return m_FirstSelected; } set { m_FirstSelected = value; } }

        public GameObject currentSelectedGameObject { get { return selected; } }

        public bool alreadySelecting { get { return selecting; } }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (selecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            selecting = true;
            if (selected != this.selected)
            {
                ExecuteEvents.Execute(this.selected, pointer, ExecuteEvents.deselectHandler);
                this.selected = selected;
                ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
            }
            selecting = false;
        }

        protected override void OnEnable()
        {
            enabledSystems.Add(this);
            firstFrameDone = false;
        }

        // A disabled event system lets go of its selection.
        protected override void OnDisable()
        {
            enabledSystems.Remove(this);
            if (selected != null) SetSelectedGameObject(null);
        }

        // On its first frame after being enabled, with nothing selected, it selects the first selected object.
        void Update()
        {
            if (firstFrameDone) return;
            firstFrameDone = true;
            if (selected == null && m_FirstSelected != null) SetSelectedGameObject(m_FirstSelected);
        }
    }
}
