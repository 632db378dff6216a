/*
 * Forwards Unity's collision messages for this object as C# events, so other objects can react
 * without putting a script here. Each handler receives this component and the Collision. Events
 * with no subscribers are skipped by the null checks.
 */
using UnityEngine;

public class ColliderCallbacks : MonoBehaviour
{
    public delegate void CollisionCallback(ColliderCallbacks mono, Collision other);

    public event CollisionCallback OnCollisionEnterEvt;
    public event CollisionCallback OnCollisionStayEvt;
    public event CollisionCallback OnCollisionExitEvt;

    void OnCollisionEnter(Collision other)
    {
        if (OnCollisionEnterEvt != null)
        {
            OnCollisionEnterEvt(this, other);
        }
    }

    void OnCollisionStay(Collision other)
    {
        if (OnCollisionStayEvt != null)
        {
            OnCollisionStayEvt(this, other);
        }
    }

    void OnCollisionExit(Collision other)
    {
        if (OnCollisionExitEvt != null)
        {
            OnCollisionExitEvt(this, other);
        }
    }
}
