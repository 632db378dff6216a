/*
 * Frees a parented rigidbody, making it dynamic with gravity, after it has touched something long
 * enough or hard enough. It then throws it off with an impulse and raises OnDettach.
 */
using UnityEngine;

public class OnCollideDetach : MonoBehaviour {

public delegate void Callback(OnCollideDetach dettach);

public float TimeToDetach = 0.55f;
public float time;

private Rigidbody body;

public float relativeVelocityToBreak = 40;
public float Force = 500;

public event OnCollideDetach.Callback OnDettach;

void Awake()
{
    body = GetComponent<Rigidbody>();
}

    void OnCollisionStay(Collision collision)
{

    if (this.transform.parent != null)
    {
        // Contact time builds up only while the object is parented and touching, and it is not
        // reset between contacts.
        time += Time.deltaTime;

        float sqrRelVel = collision.relativeVelocity.sqrMagnitude;

        // The squared relative speed is compared, so the default 40 is passed above roughly 6.3
        // units per second.
        if (time > TimeToDetach || sqrRelVel > relativeVelocityToBreak)
        {
            Dettach();
            // The impulse points from the other object's origin toward the first contact point and
            // grows with the distance between them.
            body.AddForceAtPosition(Force * (collision.contacts[0].point - collision.other.transform.position), collision.contacts[0].point, ForceMode.Impulse);

            if (OnDettach != null)
            {
                OnDettach(this);
            }
        }
    }

}

    public void Dettach()
    {
        // With the parent cleared, the check in OnCollisionStay stops the detach from happening
        // again.
        body.transform.parent = null;
        body.isKinematic = false;
        body.useGravity = true;
    }
}
