using UnityEngine;

/// <summary>
/// Information sent to all the listeners (UI).
/// </summary>
public class WinLoseWindowSMS : Message
{
    public string Description;
    public string Another;

    public bool win;

    public WinLoseWindowSMS(Transform owner, object data) : base(owner, data) { }
}
