/*
 * Banana peel gadget: after being thrown it lands on the first WAY-layer surface it touches, then
 * becomes a trigger that spins and shrinks away under the first registered car to drive through
 * it. OnCollisionEnter freezes it and records the contact point and normal, and Update uses them
 * to ease the model onto the surface. OnTriggerEnter acts only after that landing has set
 * activated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Banana : Gadget
{
    public Animator animator;
    public ParticleSystem System;
    public bool activated;
    public bool SteppedOn;
    private bool InFloor;
    private Vector3 floorNormal;
    private Vector3 floorPoint;
    public AudioClip slideSound;

    private void PlaySlide()
    {
        PlaySound(slideSound);
    }

    protected override void Awake()
    {
        base.Awake();
        activated = false;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.gameObject.layer == LayerMask.NameToLayer("WAY"))
            if (!InFloor)
            {
                // The InFloor check makes this run once. The solid collider is replaced with a 0.5
                // radius trigger, so cars pass through it and reach OnTriggerEnter.
                InFloor = true;
                rigidBody.isKinematic = true;
                floorNormal = collision.contacts[0].normal;
                floorPoint = collision.contacts[0].point;
                Destroy(Collider);
                SphereCollider collider = gameObject.AddComponent<SphereCollider>();
                Collider = collider;
                collider.radius = 0.5f;
                collider.isTrigger = true;
                activated = true;
            }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Only cars keyed in the perception's CarsDictionary count, and trigger colliders are
        // skipped. SteppedOn limits the effect to a single car.
        if (!SteppedOn && perception.CarsDictionary.ContainsKey(other.transform) && activated && !other.isTrigger)
        {
            AutomaticDriver driver = perception.CarsDictionary[other.transform];
            StartCoroutine(ApplyForces(driver));
            StartCoroutine(OnPisado());
            SteppedOn = true;
            if (activated)
                PlaySlide();
        }
    }

    private IEnumerator ApplyForces(AutomaticDriver driver)
    {
        List<Vector3> vectors = new List<Vector3>();
        // The torque is one of two opposite vectors along the car's up axis, whichever Shuffle
        // leaves first, so the spin direction varies.
        vectors.Add(driver.transform.up * 5000);
        vectors.Add(driver.transform.up * -5000);
        vectors.Shuffle();
        driver.body.AddTorque(vectors[0], ForceMode.Acceleration);
        yield return null;
    }

    private IEnumerator OnPisado()
    {
        float t = 0;
        Vector3 v;
        v = transform.localScale;
        while (t < 1)
        {
            t += Time.deltaTime;
            // Each frame moves the current scale toward zero by a fraction of 2t, or t for x and
            // y. So z is flat once t reaches 0.5, and the loop ends after about one second.
            v.z = Mathf.Lerp(v.z, 0, 2 * t);
            v.y = Mathf.Lerp(v.y, 0, 1 * t);
            v.x = Mathf.Lerp(v.x, 0, 1 * t);
            transform.localScale = v;
            yield return null;
        }
        Destroy(gameObject);
    }


    private void Update()
    {
        if (InFloor)
        {
            var impact = Mathf.Lerp(animator.GetFloat("Impact"), 1, 5 * Time.deltaTime);
            animator.SetFloat("Impact", impact);
            animator.transform.forward = Vector3.Lerp(animator.transform.forward, -floorNormal, 5 * Time.deltaTime);
            animator.transform.position = Vector3.Lerp(animator.transform.position, floorPoint, 5 * Time.deltaTime);
        }
    }
}
