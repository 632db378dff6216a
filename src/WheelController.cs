using UnityEngine;

/// <summary>
/// One wheel of a car. The CarController casts its ground ray from this object's position and
/// sets Sliding; DeactivateWheel switches it off when the wheel comes loose.
/// </summary>
public class WheelController : MonoBehaviour
{
    public WheelCollider wc;
    public Transform wheelModel;
    public bool Sliding;//True while the tyre slips sideways or is locked by the handbrake

    void Awake()
    {
        if (wc == null)
        {
            wc = GetComponent<WheelCollider>();
        }
    }
}
