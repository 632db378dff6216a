using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EventSystemInit : MonoBehaviour
{
    public EventSystem system;
    void Awake()
    {
        Setup();
    }
    void OnEnable()
    {
    }

    /// <summary>
    /// Applies the saved bindings to the UI navigation module. The first four mapping slots are
    /// horizontal, vertical, submit and cancel.
    /// </summary>
    void Setup()
    {
        if (system == null)
        {
            system = GetComponent<EventSystem>();
        }
        MyInputScript.RescueInputFromPlayerPrefs();
        InputInfo input = MyInputScript.InputMap;
        StandaloneInputModule standalone = system.GetComponent<StandaloneInputModule>();
        if (standalone != null)
        {
            // "Empty" or an out-of-range slot breaks this, and with fewer than four saved entries
            // the indexing throws.
            standalone.horizontalAxis = input.InputMapping[0] != "Empty" ? input.InputMapping[0] : standalone.horizontalAxis;
            standalone.verticalAxis = input.InputMapping[1] != "Empty" ? input.InputMapping[1] : standalone.verticalAxis;
            standalone.submitButton = input.InputMapping[2] != "Empty" ? input.InputMapping[2] : standalone.submitButton;
            standalone.cancelButton = input.InputMapping[3] != "Empty" ? input.InputMapping[3] : standalone.cancelButton;
        } 
    }
}
