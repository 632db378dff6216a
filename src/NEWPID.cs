using UnityEngine;

/// <summary>
/// PID controller on a heading error in degrees; the gains are set in the inspector.
/// </summary>
[System.Serializable]
public class NEWPID
{
    public float Kp = 1f;
    public float Ki = 0f;
    public float Kd = 0f;

    private float integral;
    private float lastError;
    private bool hasLastError;

    /// <summary>
    /// Returns Kp·e + Ki·∫e dt + Kd·de/dt for this step's error, with dt the current delta time.
    /// </summary>
    public float GetFactorFromPIDController(float errorDegrees)
    {
        float dt = Time.deltaTime;
        integral += errorDegrees * dt;
        float derivative = (hasLastError && dt > 0f) ? (errorDegrees - lastError) / dt : 0f;
        lastError = errorDegrees;
        hasLastError = true;
        return Kp * errorDegrees + Ki * integral + Kd * derivative;
    }
}
