/*
 * Lets a wheel switch between being driven by its WheelController and coming loose as a free
 * physics body. Awake records the wheel model's layer and adds a disabled convex MeshCollider
 * built from the model's mesh. ActivateWheel then switches the listed WheelColliders and the
 * controller together, and adds or removes a Rigidbody on the model. The mesh collider is enabled
 * only while the wheel is detached.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeactivateWheel : MonoBehaviour {
    public bool ActivatedWheel = true;
    public List<WheelCollider> colliders;
    public Transform Parent;
    public int initialLayer;
    public MeshCollider collider;
    private WheelController controller;
    private Rigidbody body;

    void Awake() {
        controller = GetComponent<WheelController>();
        this.Parent = transform.parent;
        // Stored so that reattaching can put the model back on the layer it had before it was
        // moved to ELEMENT.
        initialLayer = controller.wheelModel.gameObject.layer;
        collider = controller.wheelModel.gameObject.AddComponent<MeshCollider>();
        collider.convex = true;
        collider.enabled = false;
        // Awake needs a WheelController on this object whose wheelModel has a MeshFilter; without
        // them these lines throw.
        collider.sharedMesh = controller.wheelModel.GetComponent<MeshFilter>().mesh;
    }

    public void ActivateWheel(bool yes) {
        for (int j = 0; j < colliders.Count; j++) {
            if (colliders[j] != null) {
                colliders[j].enabled = yes;
            }
        }
        controller.enabled = yes;
        if (yes) {
            if (body) {
                // Removing the Rigidbody lets the controller drive the wheel model again, back on
                // its own layer.
                body.gameObject.layer = initialLayer;
                Destroy(body);
            }
        } else {
            if (controller != null
                && controller.wheelModel != null
                && controller.wheelModel.gameObject != null) {
                // Detaching gives the model its own Rigidbody on the ELEMENT layer, starting at
                // rest.
                body = controller.wheelModel.gameObject.AddComponent<Rigidbody>();
                if (body != null) {
                    body.gameObject.layer = LayerMask.NameToLayer("ELEMENT");
                    body.velocity = Vector3.zero;
                    body.angularVelocity = Vector3.zero;
                }
            }
        }
        // The mesh collider is the loose model's collision shape, so it is on exactly when the
        // wheel colliders are off.
        collider.enabled = !yes;
        ActivatedWheel = yes;
    }

    // Update is called once per frame
    void Update() {
        // Editor-only shortcut: pressing W flips the wheel between attached and detached.
        if (Application.isEditor && Input.GetKeyDown(KeyCode.W)) {
            ActivateWheel(!ActivatedWheel);
        }
    }
}
