/*
 * Base for thrown items. Awake caches the components and Perception, and makes the collider ignore
 * every collider in collidersToIgnore. Init schedules DisableCreator three seconds later, which
 * clears creator and lets those collisions happen again. PlaySound gives each clip a random pitch
 * from 0.8 to 1.1 and waits for the source to go idle unless forced.
 */
using System.Collections.Generic;
using UnityEngine;

public class Gadget : MonoBehaviour
{
    public List<Collider> collidersToIgnore;
    protected Perception perception;
    public AutomaticDriver creator;
    public Collider Collider;
    public Rigidbody rigidBody;
    public AudioSource source;

    public void PlaySound(AudioClip clip, bool force=false)
    {
        if (source != null)
            if (!source.isPlaying || force)
            {
                source.clip = clip;
                source.pitch = Random.Range(0.8f, 1.1f);
                source.Play();
            }
    }

    protected virtual void Awake()
    {
        source = GetComponent<AudioSource>();
        perception = FindObjectOfType<Perception>();
        Collider = GetComponent<Collider>();
        rigidBody = GetComponent<Rigidbody>();
        // This must run after Collider is fetched above, since the ignore pairs are set against
        // it.
        ActivateCollisions(false);
    }

    public void ActivateCollisions(bool yes)
    {
        for (int i = 0; i < collidersToIgnore.Count; i++)
        {
            Physics.IgnoreCollision(collidersToIgnore[i], Collider, !yes);
        }
    }

    public virtual void Init()
    {
        Invoke("DisableCreator", 3);
    }

    public void DisableCreator()
    {
        creator = null;
        ActivateCollisions(true);
    }

    protected virtual void Start()
    {
        Collider.enabled = true;
    }

    private void OnCollisionEnter(Collision collision)
    {
        Debug.Log("Colisiono contra:" + collision.gameObject.name + " " + collision.collider.name);
    }
}
