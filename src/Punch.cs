/*
 * On touching a car known to perception, pushes that car's body along this gadget's forward
 * direction at the first contact point and plays the punch sound.
 */
using UnityEngine;

public class Punch : Gadget
{
    public AudioClip punchAudio;
    public float force = 100000;
    private void PlayPunch()
    {
        PlaySound(punchAudio);
    }

    protected override void Awake()
    {
        base.Awake();
    }

    void OnCollisionEnter(Collision collision)
    {
        if (perception.CarsDictionary.ContainsKey(collision.collider.transform))
        {

            AutomaticDriver driver = perception.CarsDictionary[collision.collider.transform];
            // Acceleration mode ignores the body's mass, so every car gets the same push.
            driver.body.AddForceAtPosition(transform.forward*force, collision.contacts[0].point, ForceMode.Acceleration);
            PlayPunch();
        }
    }
}
