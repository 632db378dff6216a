/*
 * Moves a camera to follow either a chosen target transform or, when target is null, the
 * SceneCreator's current track piece. Awake gathers every AutomaticDriver as a selectable target
 * and can store the starting offset in the track's local frame. FixedUpdate then does one of three
 * things: it chases the target alone (OnlyLookAtTarget), or it eases position, field of view and
 * rotation toward the followed transform while Activated, or it only turns slowly to face that
 * transform otherwise. F3 or ChangeTarget cycles the target through the drivers and hands the
 * chosen one to UserControl.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class EditorCamera : MonoBehaviour {
    public bool OnlyLookAtTarget;
    public List<Transform> drivers = new List<Transform>();
    public SceneCreator creator;
    public bool ChangeOrientation = true;
    public bool CalculateOffset;
    /// <summary>
    /// Si esta distinto de null se acercara al proximo coche, si no, al ultimo tramo
    /// </summary>
    public Transform target;
    public float fovWithTarget = 30f;
    public float fovWithEditor = 50f;
    public Camera cam;
    public bool Activated = true;
    public UserControl control;

    public Transform lastTarget;
    /// <summary>
    /// Offset from the followed transform, kept in its local space; TransformDirection turns it
    /// back into world space on each step.
    /// </summary>
    public Vector3 offset;

    public bool CanChangeOfTarget;
    public float lookAtValue = 2f;
    /// <summary>
    /// Turn-rate damping used while not activated: it is multiplied by 0.94 on each such step and
    /// reset to 1 when activated. After 50 steps it is about 0.045.
    /// </summary>
    float factor = 1f;

    void Awake() {
        control = FindObjectOfType<UserControl>();
        AutomaticDriver[] automaticDrivers = FindObjectsOfType<AutomaticDriver>();
        for(int j = 0; j < automaticDrivers.Length; j++) {
            drivers.Add(automaticDrivers[j].transform);
        }
        cam = GetComponent<Camera>();
        creator = FindObjectOfType<SceneCreator>();
        if (CalculateOffset) {
            // The offset is stored in the track's local frame so the camera keeps the same
            // relative position as the followed transform turns; this needs CurrentTrack to be set
            // at Awake.
            offset = transform.position - creator.CurrentTrack.transform.position;
            offset = creator.CurrentTrack.transform.InverseTransformDirection(offset);
        }
    }

    private void Start() {
        // Seeding lastTarget with the followed transform means the first fixed step teleports only
        // if ChangeTarget below switches to another driver.
        lastTarget = (target != null) ? target : creator.CurrentTrack.transform;
        ChangeTarget();
    }

    public void ResetCamera() {
        Transform t = (target != null) ? target : creator.CurrentTrack.transform;
        OnChangeTarget(t, false);
    }

    public void TeleportToTarget() {
        Transform t = (target != null) ? target : creator.CurrentTrack.transform;
        OnChangeTarget(t, true);
    }

    void OnChangeTarget(Transform t, bool teleport = true) {
        if (teleport) {
            // Places the camera at the target plus the offset, added as a world vector, then 3
            // units behind and 5 above along the target's own axes.
            transform.position = t.transform.position + offset - 3f * t.transform.forward + 5 * t.transform.up;
        }

        if (ChangeOrientation) {
            if (target != null) {
                Quaternion q = Quaternion.LookRotation(t.transform.position - transform.position, t.up);
                transform.rotation = q;
            } else {
                // Without a target, the camera faces the track's next node, using world up.
                Quaternion q = Quaternion.LookRotation(creator.CurrentTrack.NextNode.transform.position - transform.position, Vector3.up);
                transform.rotation = (q);
            }
        }
    }


    public Vector3 lastPosition, velocity;

    void FixedUpdateActivated() {
        Transform t = (target != null) ? target : creator.CurrentTrack.transform;
        // Teleports only when switching to a new target; falling back to the track piece just
        // glides there.
        if (lastTarget != t && t == target) {
            OnChangeTarget(t, true);
        }

        Vector3 targetOffset = t.transform.TransformDirection(offset);
        // Closes a fraction of the gap on each step: 3 × step with a target, 2 × step for the
        // track. At a 0.02 s step that is 6% or 4%.
        transform.position = Vector3.Lerp(transform.position, t.transform.position + targetOffset, ((target != null) ? 3f * Time.fixedDeltaTime : 2f * Time.fixedDeltaTime));
        if (ChangeOrientation) {
            if (target != null) {
                cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, fovWithTarget,
                    Time.fixedDeltaTime);
                // lookAtValue ramps toward 7 and serves as the slerp rate, so turning speeds up
                // after a target is picked; the aim point sits 4 units ahead of the target.
                lookAtValue = Mathf.Lerp(lookAtValue, 7f, 5f * Time.fixedDeltaTime);
                Quaternion q = Quaternion.LookRotation(t.transform.position + 4 * t.transform.forward - transform.position, t.up);
                transform.rotation = Quaternion.Slerp(transform.rotation, q, lookAtValue * Time.deltaTime);
            } else {
                cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, fovWithEditor,
                    Time.fixedDeltaTime);
                Quaternion q = Quaternion.LookRotation(creator.CurrentTrack.NextNode.transform.position - transform.position, Vector3.up);
                transform.rotation = Quaternion.Slerp(transform.rotation, q, 2f * Time.fixedDeltaTime);
            }

        }

        lastTarget = t;
    }

    void FixedUpdateNonActivated() {
        // Decaying factor makes the turn toward the followed transform slow down and settle while
        // not activated.
        factor *= 0.94f;
        Transform t = (target != null) ? target : creator.CurrentTrack.transform;
        cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, fovWithEditor,
            Time.fixedDeltaTime);
        Quaternion q = Quaternion.LookRotation(t.transform.position - transform.position, t.up);
        transform.rotation = Quaternion.Slerp(transform.rotation, q, 2f * Time.deltaTime * factor);
    }
    void FixedUpdate() {
        // In this mode the field of view eases to 10% above fovWithTarget (33 for the default 30),
        // and the camera does nothing more without a target. lookAtValue drops to 0.3, so the
        // targeted turn rate ramps up again afterwards.
        if (OnlyLookAtTarget) {
            lookAtValue = 0.3f;
            cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, fovWithTarget * 1.1f,
            Time.fixedDeltaTime);
            if (target == null) {
                return;
            }

            Vector3 targetOffset = target.transform.TransformDirection(offset);
            transform.position = Vector3.Lerp(transform.position, target.transform.position + targetOffset, ((target != null) ? 3f * Time.fixedDeltaTime : 2f * Time.fixedDeltaTime));

            Quaternion q = Quaternion.LookRotation(target.transform.position + Vector3.up - transform.position, target.up);
            transform.rotation = Quaternion.Slerp(transform.rotation, q, 2f * Time.deltaTime * factor);

        } else {
            if (target == null) {

                // With no target, the camera keeps drifting by the last recorded movement, which
                // shrinks by 2% on each step.
                this.transform.position += velocity * Time.fixedDeltaTime;
                velocity *= 0.98f;
            } else {
                // While following a target, velocity records this step's displacement for that
                // drift.
                velocity = this.transform.position - lastPosition;
                lastPosition = transform.position;
            }

            if (Activated) {
                factor = 1f;
                FixedUpdateActivated();
            } else {
                FixedUpdateNonActivated();
            }
        }
    }

    // Update is called once per frame
    void Update() {
        if (Input.GetKeyUp(KeyCode.F3)) {
            ChangeTarget();
        }
    }

    public void ChangeTarget() {
        // Cycling needs a current target, CanChangeOfTarget and at least one driver.
        if(target == null || !CanChangeOfTarget || drivers == null || drivers.Count == 0) {
            return;
        }
        int index = drivers.IndexOf(target);
        // Steps to the next driver and wraps from last to first: with 3 drivers, index 2 becomes
        // 0. A target not in the list gives -1 and is kept.
        if(index >= 0) {
            index++;
            if(index >= drivers.Count) {
                index = 0;
            }
        }
        if(index >= 0 && index < drivers.Count) {
            target = drivers[index];
        }
        if(target != null) {
            // Hands the target's AutomaticDriver to UserControl and restores full following, even
            // if the target did not change.
            control.AssignDriver(target.GetComponent<AutomaticDriver>(), false);
            ChangeOrientation = true;
            Activated = true;
        }
    }
}
