// Stand-in for UnityEngine.EventSystems.BaseEventData and PointerEventData (Unity UI): what an event carries
// to its handlers.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        readonly EventSystem system;

        public BaseEventData(EventSystem eventSystem) { system = eventSystem; }

        public GameObject selectedObject
        {
            get { return system != null ? system.currentSelectedGameObject : null; }
            set { if (system != null) system.SetSelectedGameObject(value, this); }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        // The camera of the canvas that was pressed; whoever makes the event sets it.
        public Camera pressEventCamera { get; set; }
    }
}
