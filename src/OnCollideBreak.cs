using UnityEngine;

public class OnCollideBreak : MonoBehaviour {

    public Rigidbody body;
    // Use this for initialization
    void Start () {
        // Requires a Rigidbody on this object; overrides any Inspector-assigned body.
        body = GetComponent<Rigidbody>();
    }
	
    void OnCollisionEnter(Collision collision)
    {
        if (transform.parent != null)
        {
            // prevents this script replying to OnCollisionEnter() again
            transform.parent = null;
            // Only now does physics move the piece.
            body.isKinematic = false;
        }
    }
}
