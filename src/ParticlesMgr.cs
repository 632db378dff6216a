/*
 * Plays the ps particle system when the watched collider touches anything outside the WAY, MAP and
 * RAGDOLL layers. DoDissapear plays a separate effect on demand. The collision handler is attached
 * in Start and removed in OnDestroy.
 */
using UnityEngine;

public class ParticlesMgr : MonoBehaviour {

	public ParticleSystem Dissapear;

    public ParticleSystem ps;
    public ColliderCallbacks callbacks;

	public void DoDissapear()
	{
		Dissapear.Play ();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	void Start ()
	{
        if(callbacks!=null)
        {
            callbacks.OnCollisionEnterEvt += Callbacks_OnCollisionEnterEvt;
        }
    }

    private void Callbacks_OnCollisionEnterEvt(ColliderCallbacks mono, Collision other)
    {
        bool ignoredLayer=  other.gameObject.layer == LayerMask.NameToLayer("WAY") ||
                            other.gameObject.layer == LayerMask.NameToLayer("MAP") ||
                            other.gameObject.layer == LayerMask.NameToLayer("RAGDOLL");

        if (ignoredLayer == false)
        {
            // The isPlaying check stops repeated contacts from restarting an effect that is still
            // running.
            if (ps != null &&
                                !ps.isPlaying)
            {
                ps.Play();
            }
        }
    }

    /// <summary>
    /// Unsubscribing here keeps a callbacks object that outlives this one from calling into a
    /// destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        if (callbacks != null)
        {
            callbacks.OnCollisionEnterEvt -= Callbacks_OnCollisionEnterEvt;
        }

    }
}
