/// <summary>
/// Slots of MyInputScript.InputMap.InputMapping that the menus read: the buttons the
/// StandaloneInputModule uses to submit and cancel (MyInputScript.ACTION B_SHOOT and B_PASS).
/// </summary>
public enum MyInputsEnum
{
    SUBMIT_BUTTON = 2,
    CANCEL_BUTTON = 3,
}
