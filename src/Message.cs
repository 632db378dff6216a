using UnityEngine;

/// <summary>
/// Information sent to all the listeners (UI)
/// </summary>
public class Message{

	/// <summary>
	/// Owner is the transform that sent the message.
	/// </summary>
	public Transform Owner;
	public object Data;
	
	public Message( Transform owner, object data)
	{
		Owner = owner;
		Data = data;
	}	
}
