/*
 * Points the event system's StandaloneInputModule at the player's saved input names as soon as
 * this object wakes, so menu navigation follows custom bindings. It loads the shared map from
 * PlayerPrefs, or the defaults when nothing is saved, then copies the axis, submit and cancel
 * names into the module.
 */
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

    void Setup()
    {
        if (system == null)
        {
            system = GetComponent<EventSystem>();
        }
        MyInputScript.LoadInputFromPlayerPrefs();
        InputInfo input = MyInputScript.InputMap;
        StandaloneInputModule standalone = system.GetComponent<StandaloneInputModule>();
        if (standalone != null)
        {
            // An entry of "Empty" keeps whatever axis or button name the module already has, the
            // same rule MyInputScript.UpdateInput applies.
            standalone.horizontalAxis = input.InputMapping[(int)MyInputScript.ACTION.X_AXIS] != "Empty" ? input.InputMapping[(int)MyInputScript.ACTION.X_AXIS] : standalone.horizontalAxis;
            standalone.verticalAxis = input.InputMapping[(int)MyInputScript.ACTION.Y_AXIS] != "Empty" ? input.InputMapping[(int)MyInputScript.ACTION.Y_AXIS] : standalone.verticalAxis;
            standalone.submitButton = input.InputMapping[(int)MyInputsEnum.SUBMIT_BUTTON] != "Empty" ? input.InputMapping[(int)MyInputsEnum.SUBMIT_BUTTON] : standalone.submitButton;
            standalone.cancelButton = input.InputMapping[(int)MyInputsEnum.CANCEL_BUTTON] != "Empty" ? input.InputMapping[(int)MyInputsEnum.CANCEL_BUTTON] : standalone.cancelButton;
        } 
    }
}
