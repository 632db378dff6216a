/*
 * Switches a character between animated and ragdoll physics. Awake fills in any missing references
 * and then applies ActivateOnAwake.
 */
using UnityEngine;
using System.Collections.Generic;

public class RagdollMgr : MonoBehaviour
{
    public bool ActivateOnAwake;

    public Rigidbody Body;
    public Animator Animator;
    public Transform ParentRagdoll;

    public bool RagdollActivated;

    public Transform Parent;

    public List<Collider> Colliders=new List<Collider>();
    // Use this for initialization
    void Awake()
    {
        // The parent is captured before ActivateRagdoll can detach the object, so switching back
        // can re-parent it.
        Parent = this.transform.parent;
        if(Body==null)
            Body = this.GetComponentInChildren<Rigidbody>();

        if(Colliders.Count==0)
      Colliders.AddRange(  ParentRagdoll.GetComponentsInChildren<Collider>());
        if(Animator==null)
            Animator = this.GetComponent<Animator>();

        ActivateRagdoll(ActivateOnAwake);
        
    }

    public void ActivateRagdoll(bool yes)
    {
        if (yes)
        {
            // Detaching lets the ragdoll move in world space, independent of its former parent.
            this.transform.parent = null;
        }
        else
        {
            this.transform.parent = Parent;
        }

        // On activation the body becomes non-kinematic and the animator stops, so physics drives
        // the pose. Deactivation reverses both.
        Body.isKinematic = !yes;
        RagdollActivated = yes;
        Animator.enabled = !yes;

        for (int c = 0; c < Colliders.Count; c++)
        {
            Colliders[c].enabled = yes;
        }
    }
    
}
