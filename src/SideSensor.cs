using UnityEngine;

/// <summary>
/// A trigger on one side of a car or of a piece; forwards the trigger messages as events.
/// SIDE keeps the ordinals of TrackFollower.TRACK_SIDE (IADriver compares them as ints).
/// </summary>
public class SideSensor : MonoBehaviour
{
    public enum SIDE
    {
        LEFT,
        RIGHT
    }

    public delegate void SensorCallback(SideSensor sensor, Collider other);

    public SIDE mySide;

    public event SensorCallback OnEnter;
    public event SensorCallback OnStay;
    public event SensorCallback OnExit;

    void OnTriggerEnter(Collider other)
    {
        if (OnEnter != null)
        {
            OnEnter(this, other);
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (OnStay != null)
        {
            OnStay(this, other);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (OnExit != null)
        {
            OnExit(this, other);
        }
    }
}
