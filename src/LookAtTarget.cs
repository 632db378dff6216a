using UnityEngine;

public class LookAtTarget : MonoBehaviour {
    public Transform target;
    // Start is called before the first frame update
    void Start() {
        
    }

    // Update is called once per frame
    void Update() {
        Vector3 lookDir = (target.transform.position - transform.position).normalized;
        // Lerping the direction eases the turn rather than snapping. The target must not be null.
        transform.forward = Vector3.Lerp(transform.forward, lookDir, Time.deltaTime);
    }
}
