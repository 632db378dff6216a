/*
 * Message subtype that adds no fields and forwards owner and data to Message.
 */
using UnityEngine;

public class CloseInstructions : Message
{
    
    public CloseInstructions(Transform owner, object data) : base(owner, data) { }
}
