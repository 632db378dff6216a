using UnityEngine;

/// <summary>
/// Information sent to all the listeners (UI)
/// </summary>
public class CameraMgrSMS : Message
{	
	public CameraMgrSMS (Transform owner, object data) : base(owner, data) {}	
}
