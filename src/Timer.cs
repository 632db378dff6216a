using UnityEngine;

/// <summary>
/// A game clock, got by name from TimeMgr.
/// </summary>
public class Timer
{
    /// <summary>
    /// Seconds this timer advanced during the current frame: the scaled game time, so it stops
    /// while Time.timeScale is 0.
    /// </summary>
    public float DeltaTime
    {
        get { return Time.deltaTime; }
    }
}
