/*
 * Spins the target about its vertical axis when the player drags horizontally with the mouse,
 * starting on this object's capsule collider. Update turns the horizontal mouse change into a
 * clamped force. FixedUpdate lets that force fade after release, so the spin coasts to a stop.
 */
using UnityEngine;

public class MouseRotator : MonoBehaviour {

public Transform target;
public CapsuleCollider coll;

Bounds bounds;

public float speed = 1;
public float maxForce = 5;
public float friction = 0.93f;
public bool dragging;

float force;
float lastMouse;
float time;
public float GamePadAccel = 0.6f;

//Use this for initialization
void Start () {
    coll = GetComponent<CapsuleCollider>();
    bounds = coll.bounds;
}


// Update is called once per frame
void Update () {

        // The drag starts only if the first thing the ray hits is this object's own collider.
        if (Camera.main != null && Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            bool isHit = Physics.Raycast(ray, out hit);

            Debug.Log("HIT:" + isHit + " " + ((isHit) ? hit.collider.name : "Nothing"));

            if (isHit && hit.collider == this.coll)
            {
                dragging = true;

                // Taking lastMouse from the current position makes the first drag force zero.
                lastMouse = Input.mousePosition.x;
                force = (Input.mousePosition.x - lastMouse) * 0.5f;
                force = Mathf.Clamp(force, -maxForce, maxForce);
            }
        }
        else if (Input.GetMouseButton(0) && dragging)
        {
            // Half the horizontal change since last frame is used. A 6-pixel move gives force 3,
            // and a 20-pixel move gives 10, which is clamped to maxForce 5.
            force = (Input.mousePosition.x - lastMouse) * 0.5f;
            force = Mathf.Clamp(force, -maxForce, maxForce);
        }
        else if (Input.GetMouseButtonUp(0) && dragging)
        {
            dragging = false;
        }

    // While dragging, force is applied directly in degrees per frame. After release it is scaled
    // by speed and frame time.
    if (dragging)
        target.Rotate(0, -force, 0);
    else
        target.Rotate(0, -force * speed * Time.deltaTime, 0);

        // This runs every frame, so deltas always compare with the previous frame, whether or not
        // a drag is active.
        lastMouse = Input.mousePosition.x;


    }

void FixedUpdate()
{
    // Every physics step keeps 93% of the force, so it falls to about half in ten steps.
    if (!dragging)
        force *= friction;
}
}
