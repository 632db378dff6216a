/*
 * Sticky bomb. Once activated, it attaches to the first registered car it hits other than its
 * creator. MAX_TIME_TO_EXPLODE seconds later it destroys that car's chassis, plays its explosion
 * and removes itself. OnCollisionEnter does the attaching and starts the count, and Update runs
 * the timer.
 */
using UnityEngine;

public class LimpetBomb : Gadget
{
    public bool CountStart;
    public float MAX_TIME_TO_EXPLODE = 3;
    public float currentTime;
    public AutomaticDriver toAttachDriver;
    public ParticleSystem System;
    public bool activated;
    public AudioClip OnAttachedSound;
    public AudioClip OnExplossionSound;

    public void PlayExplossion()
    {
        PlaySound(OnExplossionSound);
    }

    public void PlayAttached()
    {
        PlaySound(OnAttachedSound);
    }

    protected override void Awake()
    {
        base.Awake();
        CountStart = false;
        activated = false;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (!activated)
            return;
        // The car must be on the CAR layer and keyed by this transform in the perception's
        // CarsDictionary.
        if (collision.collider.gameObject.layer == LayerMask.NameToLayer("CAR"))
            if (perception.CarsDictionary.ContainsKey(collision.transform))
                if (perception.CarsDictionary[collision.transform] != creator)
                {
                    toAttachDriver = perception.CarsDictionary[collision.transform];
                    // Parented to the hit collider so it rides along. With the rigidbody and
                    // collider gone, it no longer moves by physics or attaches again.
                    transform.parent = collision.collider.gameObject.transform;
                    Collider.enabled = false;
                    CountStart = true;
                    Destroy(rigidBody);
                    PlayAttached();
                }
    }

    private void Update()
    {
        if (CountStart && activated)
        {
            currentTime += Time.deltaTime;
            // With the default of 3, this fires on the first frame after 3 seconds attached.
            // Clearing activated first makes it run once.
            if (currentTime > MAX_TIME_TO_EXPLODE)
            {
                activated = false;
                PlayExplossion();
				toAttachDriver.damageMgr.DestroyChasis();
                if (!System.isPlaying)
                {
                    System.Play();
                    // The particles are detached before this object is destroyed, so the effect
                    // can keep playing, and remove themselves once it is over.
                    System.transform.parent = null;
                    CFX_AutoDestructShuriken autoDestruct = System.gameObject.AddComponent<CFX_AutoDestructShuriken>();
                    autoDestruct.OnlyDeactivate = false;
                }
                Destroy(gameObject);
            }
        }
    }
}
