/*
 * Homes a launched missile onto the target chosen in Init, using the Gadget base's rigidbody,
 * audio source and perception. Setting activated to true starts the looping launch sound.
 * FixedUpdate then steers toward the target while Update counts down to a self-destruct. OnImpact
 * runs once: it detaches and plays the explosion, raises OnDestroyMissil with whether a car was
 * hit, and hides renderers and the collider. Update destroys the object once the explosion sound
 * has stopped.
 */
using UnityEngine;
using UnityEngine.Assertions.Must;

public class Missile : Gadget
{
    public delegate void Callback(Missile missile, bool OnTarget);
    public event Callback OnDestroyMissil;

    public EditorCamera MapCamera;
    public EditorCamera MissileCamera;
    public ParticleSystem fire;
    public ParticleSystem Explosion;


    public AutomaticDriver target;

    private bool OnTarget = false;
    private bool Impacted = false;
    public bool _activated = false;

    public float rotationFactor = 10.0f;
    public float speed = 0.0f;
    public float maxSpeed = 120.0f;

    public float MaxTimeToExplode = 5.0f;
    public float Timer = 0.0f;

    public AudioClip LaunchSound;
    public AudioClip ExplosionSound;

    /// <summary>
    /// Only setting true plays the launch sound; setting false is silent, which Awake and the
    /// timeout rely on.
    /// </summary>
    public bool activated { get { return _activated; } set { _activated = value; if (_activated) PlayLaunch(); } }

    private void PlayLaunch()
    {
        source.loop = true;
        PlaySound(LaunchSound);
    }

    private void PlayExplosion()
    {
        source.loop = false;
        PlaySound(ExplosionSound,true);
    }

  
    protected override void Awake()
    {
        base.Awake();
        rigidBody.useGravity = false;
        activated = false;
    }

    public override void Init()
    {
        base.Init();
        Timer = 0.0f;
        OnTarget = false;
        target = perception.GetDriverMoreNearFrom(creator);
        Impacted = false;

    }

    void OnCollisionEnter(Collision collision)
    {
        if (!activated)
            return;

        // A hit on a registered car destroys that car's chassis. Touching the creator's own car
        // does nothing. Anything else, including unregistered CAR colliders, just explodes.
        if(collision.collider.gameObject.layer == LayerMask.NameToLayer("CAR") &&  perception.CarsDictionary.ContainsKey(collision.transform))
        {
            if(perception.CarsDictionary[collision.transform] != this.creator)
                OnImpactOnTarget(perception.CarsDictionary[collision.transform]);
        } else
            OnImpact();
    }

    void OnImpactOnTarget(AutomaticDriver driver)
    {
        driver.damageMgr.DestroyChasis();
        OnTarget = true;
        OnImpact();
    }

    void OnImpact()
    {
        // The guard keeps the explosion, the event and the hiding to one run, even though
        // collisions, the timer and a lost target can all call this.
        if (Impacted)
            return;
        Impacted = true;
        if (!Explosion.isPlaying)
        {
            PlayExplosion();
            Explosion.Play();
            Explosion.transform.parent = null;
            var autoDestroy = Explosion.gameObject.AddComponent<CFX_AutoDestructShuriken>();
            autoDestroy.OnlyDeactivate = false;
        }
 
        if (OnDestroyMissil != null)
            OnDestroyMissil(this, OnTarget);

        Renderer[] renders = GetComponentsInChildren<Renderer>();
        foreach (Renderer render in renders)
        {
            render.enabled = false;
        }
        Collider collider = GetComponentInChildren<Collider>();
        if (collider != null)
            collider.enabled = false;

    }

	// Update is called once per frame
	void Update () {

        if (Impacted)
        {
            // Explosion plays with loop off, so the object lives until that clip ends.
            if (source.clip == ExplosionSound && source.isPlaying == true)
                return;
            GameObject.Destroy(gameObject);
            return;
        }
        if (activated == false)
            return;

        Timer += Time.deltaTime;

        // After MaxTimeToExplode seconds of flight (5 by default), the missile blows up on its
        // own.
        if (Timer >= MaxTimeToExplode)
        {
            OnImpact();
            Timer = 0.0f;
            activated = false;
    }
        
	}

    void FixedUpdate()
    {
        var main = fire.main;
        if (activated)
        {
            if(target == null)
            {
                OnImpact();
                return;
            }

            // It aims at half a unit along the target's up from its origin, not at the origin
            // itself.
            Vector3 dir = target.transform.position + target.transform.up * 0.5f - transform.position;

            // With a 0.02 s fixed step, t is 0.00002, so from speed 0 the first step adds 0.0024
            // toward maxSpeed 120.
            speed = Mathf.Lerp(speed, maxSpeed, 0.001f * Time.fixedDeltaTime);

            if (!fire.isPlaying)
            {
                fire.Play();
                main.loop = true;
            }
            Quaternion rot = Quaternion.LookRotation(dir, Vector3.up);
            // With rotationFactor 10 and a 0.02 s step, each step turns through 20% of the
            // remaining angle.
            transform.rotation = Quaternion.Slerp(transform.rotation, rot, rotationFactor*Time.fixedDeltaTime);

            rigidBody.velocity = transform.forward * speed;

        }else
        {
            if (fire.isPlaying)
            {
                // Turning loop off lets the fire effect end after its current cycle instead of
                // stopping at once.
                main.loop = false;
            }
        }

    }
}
