/*
 * Lets the player rebind gamepad axes and buttons from a menu, and keeps the bindings in a static
 * map that EventSystemInit also reads. An OnPress handler records the action and starts
 * WaitToUserInput. That coroutine polls the GamePadAxis and GamePadButton inputs each frame until
 * one is active. It then swaps out any duplicate, stores the name, updates the event system's
 * input module and saves the map to PlayerPrefs as JSON.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.IO;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class InputInfo
{
    /// <summary>
    /// The constructor argument is only a capacity, so the list starts with no entries; Start and
    /// SetDefaultInput pad it to eight before anything indexes it by ACTION.
    /// </summary>
    public List<string> InputMapping = new List<string>(8);
}

public class MyInputScript : MonoBehaviour {
    GameObject last;
    public enum ACTION { X_AXIS = 0, Y_AXIS = 1, B_SHOOT = 2, B_PASS = 3, B_POWERUP = 4, B_LPOWERUP = 5, B_RPOWERUP = 6, B_SETTINGS = 7 };
    /// <summary>
    /// Static so the map outlives this component and other scripts can read it;
    /// LoadInputFromPlayerPrefs replaces the whole object rather than filling it.
    /// </summary>
    public static InputInfo InputMap = new InputInfo();
    ACTION currentAction;
    bool scanMode = false;
    bool axisMode = false;
    Transform targetTransform;

    EventSystem system;
    LocalizationMgr localization;
    void Start() {
        localization = FindObjectOfType<LocalizationMgr>();
        system = EventSystem.current;
        InputMap.InputMapping.Clear();
        for (int i = 0; i < 8; ++i) InputMap.InputMapping.Add(string.Empty);
        // The saved map, or the defaults when none is saved.
        MyInputScript.LoadInputFromPlayerPrefs();
    }
    public static void ClearPlayerPrefs()
    {
        PlayerPrefs.DeleteKey("InputMapping");
    }
    public static void SaveInputOnPlayerPrefs()
    {
        string json = JsonUtility.ToJson(InputMap);
        PlayerPrefs.SetString("InputMapping", json);
    }
    public static void LoadInputFromPlayerPrefs()
    {
        if (PlayerPrefs.HasKey("InputMapping"))
        {
            string input = PlayerPrefs.GetString("InputMapping");
            // Replaces InputMap with a freshly deserialized object, so anything still holding the
            // old InputInfo keeps the old list.
            InputMap = JsonUtility.FromJson<InputInfo>(input);
        }
        else
        {
            SetDefaultInput();
        }
    }
    public static void SetDefaultInput()
    {
        // Deleting the saved key means the defaults are not stored until SaveInputOnPlayerPrefs
        // runs, and a later load also falls back to defaults.
        ClearPlayerPrefs();
        // A list that already holds eight or more names is overwritten slot by slot instead of
        // cleared, so entries past index 7 stay.
        if (InputMap.InputMapping.Count < 8)
        {
            InputMap.InputMapping.Clear();
            for (int i = 0; i < 8; ++i) InputMap.InputMapping.Add(string.Empty);
        }
        InputMap.InputMapping[(int)ACTION.X_AXIS] = "Horizontal";
        InputMap.InputMapping[(int)ACTION.Y_AXIS] = "Vertical";
        InputMap.InputMapping[(int)ACTION.B_SHOOT] = "Fire1";
        InputMap.InputMapping[(int)ACTION.B_PASS] = "Fire2";
        InputMap.InputMapping[(int)ACTION.B_POWERUP] = "Fire3";
        InputMap.InputMapping[(int)ACTION.B_LPOWERUP] = "Fire6";
        InputMap.InputMapping[(int)ACTION.B_RPOWERUP] = "Fire7";
        InputMap.InputMapping[(int)ACTION.B_SETTINGS] = "Submit";
    }
    public void ResetToDefault()
    {
        SetDefaultInput();
    }
    public string ScanAxis()
    {
        // Returns the first of GamePadAxis 0 to 26 whose absolute value exceeds 0.5, so slight
        // stick drift is ignored and the lowest index wins: axis 3 at -0.8 beats axis 9 at 1.0.
        for (int i = 0; i < 27; ++i)
        {
            string axisName = "GamePadAxis " + i.ToString();
            float magnitude = Mathf.Abs(Input.GetAxis(axisName));
            if (magnitude > 0.5f)
            {
                return axisName;
            }
        }
        return "Empty";
    }
    string ScanButton()
    {
        float savedTimeScale = Time.timeScale;
        // Checks GamePadButton 0 to 18 against a lower threshold of 0.1 and returns the first one
        // held.
        for (int i = 0; i < 19; ++i)
        {
            string buttonName = "GamePadButton " + i.ToString();
            float magnitude = Mathf.Abs(Input.GetAxis(buttonName));
            if (magnitude > 0.1f)
            {
                Time.timeScale = savedTimeScale;
                return buttonName;
            }
        }
        Time.timeScale = savedTimeScale;
        return "Empty"; 
    }
    void Stop()
    {
        scanMode = false;
        StopAllCoroutines();
    }
    public void OnPressXAxis(Transform t)
    {
        // Ignores the press while another scan is running, so a second menu button cannot redirect
        // the action or the text target mid-scan.
        if (scanMode)
            return;
        targetTransform = t;
        currentAction = ACTION.X_AXIS;
        // Axis actions scan only axes; the button actions below set axisMode false and try buttons
        // before axes.
        axisMode = true;
        scanMode = true;
        StartCoroutine(WaitToUserInput());
    }
    public void OnPressYAxis(Transform t)
    {
        if (scanMode)
            return;
        targetTransform = t;
        currentAction = ACTION.Y_AXIS;
        axisMode = true;
        scanMode = true;
        StartCoroutine(WaitToUserInput());
    }

    public void OnPressShoot(Transform t)
    {
        if (scanMode)
            return;
        targetTransform = t;
        currentAction = ACTION.B_SHOOT;
        axisMode = false;
        scanMode = true;
        StartCoroutine(WaitToUserInput());
    }
    public void OnPressPass(Transform t)
    {
        if (scanMode)
            return;
        targetTransform = t;
        currentAction = ACTION.B_PASS;
        axisMode = false;
        scanMode = true;
        StartCoroutine(WaitToUserInput());
    }
    public void OnPressPowerUp(Transform t)
    {
        if (scanMode)
            return;
        targetTransform = t;
        currentAction = ACTION.B_POWERUP;
        axisMode = false;
        scanMode = true;
        StartCoroutine(WaitToUserInput());
    }
    public void OnPressLPower(Transform t)
    {
        if (scanMode)
            return;
        targetTransform = t;
        currentAction = ACTION.B_LPOWERUP;
        axisMode = false;
        scanMode = true;
        StartCoroutine(WaitToUserInput());
    }
    public void OnPressRPower(Transform t)
    {
        if (scanMode)
            return;
        targetTransform = t;
        currentAction = ACTION.B_RPOWERUP;
        axisMode = false;
        scanMode = true;
        StartCoroutine(WaitToUserInput());
    }
    public void OnPressSettings(Transform t)
    {
        if (scanMode)
            return;
        targetTransform = t;
        currentAction = ACTION.B_SETTINGS;
        axisMode = false;
        scanMode = true;
        StartCoroutine(WaitToUserInput());
    }

    IEnumerator WaitToUserInput()
    {
        // Waits a quarter second of unscaled time before polling, so the scan starts after the
        // press that opened it and still runs when Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(0.25f);
        Text text = targetTransform.GetComponent<Text>();
        while (scanMode)
        {
            string input = "Empty";
            if (axisMode)
            {
                input = ScanAxis();
            }
            else
            {
                // When no button is held, a button action can also be bound to any axis past 0.5.
                input = ScanButton();
                if (input == "Empty")
                {
                    input = ScanAxis();
                }
            }
            if (input != "Empty")
            {
                // The swap must come before the assignment because it reads the action's old name
                // to hand to the other action.
                SwapDuplicateInput((int)currentAction, input);
                InputMap.InputMapping[(int)currentAction] = input;
                UpdateInput();
                if (targetTransform != null)
                {
                    text.text = input;
                }
                // Saves after every single rebinding, and clearing scanMode ends the loop after
                // this frame's yield.
                SaveInputOnPlayerPrefs();
                scanMode = false;
            }
            else
            {
                // While nothing is active, the target text shows the localized prompt, refreshed
                // every frame.
                text.text = localization.GetLocalizatedKey("BInsertKey");
            }
            yield return null;
        }
    }
    /// <summary>
    /// Keeps bindings unique by giving the first other action that already uses value this action's
    /// current name. Example: shoot is Fire1 and pass is Fire2; binding Fire2 to shoot sets pass to
    /// Fire1, then the caller sets shoot to Fire2.
    /// </summary>
    void SwapDuplicateInput(int action, string value)
    {
        int duplicate = -1;
        for (int i = 0; i < InputMap.InputMapping.Count; ++i)
        {
            if (i != action && InputMap.InputMapping[i] == value)
            {
                duplicate = i;
                break;
            }
        }
        if (duplicate != -1)
        {
            InputMap.InputMapping[duplicate] = InputMap.InputMapping[action];
        }
    }
    void UpdateInput()
    {
        // The system is null in Start while a screen switch has the event system off.
        if (system == null) system = EventSystem.current;
        // Copies the axis names, and the names at the MyInputsEnum submit and cancel indices, into
        // the current event system's module, keeping the module's own name for any slot that holds
        // Empty.
        StandaloneInputModule standalone = system.GetComponent<StandaloneInputModule>();
        standalone.horizontalAxis = InputMap.InputMapping[(int)ACTION.X_AXIS] != "Empty" ? InputMap.InputMapping[(int)ACTION.X_AXIS] : standalone.horizontalAxis;
        standalone.verticalAxis = InputMap.InputMapping[(int)ACTION.Y_AXIS] != "Empty" ? InputMap.InputMapping[(int)ACTION.Y_AXIS] : standalone.verticalAxis;
        standalone.submitButton = InputMap.InputMapping[(int)MyInputsEnum.SUBMIT_BUTTON] != "Empty" ? InputMap.InputMapping[(int)MyInputsEnum.SUBMIT_BUTTON] : standalone.submitButton;
        standalone.cancelButton = InputMap.InputMapping[(int)MyInputsEnum.CANCEL_BUTTON] != "Empty" ? InputMap.InputMapping[(int)MyInputsEnum.CANCEL_BUTTON] : standalone.cancelButton;
    }

    void Update () {
    }
    /// <summary>
    /// Builds the text of a Unity InputManager asset defining the names the scans read. GamePadAxis
    /// i reads joystick axis i for i from 0 to 27, and GamePadButton i is driven by joystick button
    /// i for i from 0 to 19, with joyNum 0 on every entry.
    /// </summary>
    void GenerateInputFile()
    {
        string file = "%YAML 1.1\n%TAG !u! tag:unity3d.com,2011:\n--- !u!13 &1\nInputManager:\n   m_ObjectHideFlags: 0\n   serializedVersion: 2\n   m_Axes:\n";
        for (int i = 0; i <= 27; ++i)
        {
            file += "   - serializedVersion: 3\n";
            file += "     m_Name: GamePadAxis " + i + "\n";
            file += "     descriptiveName:\n";
            file += "     descriptiveNegativeName:\n";
            file += "     negativeButton:\n";
            file += "     positiveButton:\n";
            file += "     altNegativeButton:\n";
            file += "     altPositiveButton:\n";
            file += "     gravity: 0\n";
            file += "     dead: 0.1\n";
            file += "     sensitivity: 1\n";
            file += "     snap: 0\n";
            file += "     invert: 0\n";
            file += "     type: 2\n";
            file += "     axis: " + i + "\n";
            file += "     joyNum: 0\n";
        }
        for (int i = 0; i <= 19; ++i)
        {
            file += "   - serializedVersion: 3\n";
            file += "     m_Name: GamePadButton " + i + "\n";
            file += "     descriptiveName:\n";
            file += "     descriptiveNegativeName:\n";
            file += "     negativeButton:\n";
            file += "     positiveButton:  joystick button " + i + "\n";
            file += "     altNegativeButton:\n";
            file += "     altPositiveButton:\n";
            file += "     gravity: 1000\n";
            file += "     dead: 0.001\n";
            file += "     sensitivity: 1000\n";
            file += "     snap: 0\n";
            file += "     invert: 0\n";
            file += "     type: 0\n";
            file += "     axis: 0\n";
            file += "     joyNum: 0\n";
        }
        File.WriteAllText("C:/test/InputManager.asset", file);
    }
}
