// Stand-in for UnityEngine.UI.GraphicRaycaster (Unity UI): a component that scripts turn on and off; the
// stand-in casts no rays.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour { }
}
