/*
 * Message subtype that passes owner and data unchanged to Message's constructor.
 */
using UnityEngine;
public class EnumSMS : Message {
	public EnumSMS (Transform owner, object data) : base(owner, data) {}
}
