// Part of the Unity engine stand-in: the host-only API for the UI. It adds the listeners that the inspector
// would hold on a UnityEvent (a button's onClick, a slider's onValueChanged, ...).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        // Calls target.method() on Invoke, or target.method(arg) with the event's argument when the method takes it.
        public static void AddPersistentListener(UnityEventBase unityEvent, Object target, string method)
        {
            unityEvent.AddPersistentCall(target, method, false, null);
        }

        // Calls target.method(argument) on Invoke, whatever the event's own argument.
        public static void AddPersistentListener(UnityEventBase unityEvent, Object target, string method, object argument)
        {
            unityEvent.AddPersistentCall(target, method, true, argument);
        }

        static void ResetUI() { EventSystem.ResetAll(); }
    }
}
