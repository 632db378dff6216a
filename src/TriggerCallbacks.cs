using UnityEngine;

/// <summary>
/// Forwards the physics trigger messages of this object as events so other objects can listen
/// without their own trigger scripts.
/// </summary>
public class TriggerCallbacks : MonoBehaviour
{
    public delegate void TriggerCallback(TriggerCallbacks mono, Collider other);

    public event TriggerCallback OnEnterEvt;

    void OnTriggerEnter(Collider other)
    {
        if (OnEnterEvt != null)
        {
            OnEnterEvt(this, other);
        }
    }

}
