/*
 * Holds a snowman's rigidbody fully frozen until a collider on the CAR layer hits it, then frees
 * every constraint so physics can knock it over.
 */
using UnityEngine;

public class SnowMan : MonoBehaviour {

	int carLayer;
    Rigidbody body;

	void Start () 
	{
		carLayer = LayerMask.NameToLayer ("CAR");
        body = GetComponentInChildren<Rigidbody>();
        body.constraints= RigidbodyConstraints.FreezeAll;  
	}
	

    void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.layer == carLayer)
        {
            body.constraints = RigidbodyConstraints.None;
        }
    }

}
