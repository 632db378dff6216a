// Stand-in for UnityEngine.EventSystems.UIBehaviour (Unity UI): the MonoBehaviour base of the UI components,
// whose messages the player loop sends by name.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }

        protected virtual void OnDisable() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}
