/*
 * Pushes cars that touch this trigger along its forward axis. With OnStay set, the push repeats on
 * every physics step while a car stays inside; otherwise it happens once, on entry. Only colliders
 * found in the Perception car dictionary are pushed, and only while their driver is not
 * retargeting.
 */
using UnityEngine;

public class Fan : MonoBehaviour {

public float FanForce = 10;
public ForceMode ForceMode = ForceMode.VelocityChange;

public bool OnStay = true;

public Perception perception;

 
void Awake()
{
    perception = FindObjectOfType<Perception>();
}

void OnTriggerStay(Collider other)
{
    if (OnStay)
    {
        ApplyFanForce(other);
    }
}

void OnTriggerEnter(Collider other)
{
    if (!OnStay)
    {
        ApplyFanForce(other);
    }
}

void ApplyFanForce(Collider other)
{
    if (perception.CarsDictionary.ContainsKey(other.transform))
    {
        AutomaticDriver driver = perception.CarsDictionary[other.transform];

        if (!driver.retargeting)
        {
            // The force acts one unit ahead of the car along its velocity, so it can turn the car
            // as well as push it; a car standing still gets zero offset.
            driver.body.AddForceAtPosition(transform.forward * FanForce, driver.transform.position + driver.body.velocity.normalized, ForceMode);
        }
    }
}
}
