using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Keeps a network car where its owner has it: the owner's peer sends the car's position, rotation
/// and velocity every physics step, and the copies driven from the network ease towards the last
/// values received.
/// </summary>
[NetworkSettings(channel = 1, sendInterval = 0.0166666f)]
public class NetworkMovement : NetworkBehaviour
{
    public Rigidbody body;
    public AutomaticDriver driver;

    public float LerpRateTranslation = 15f;
    public float LerpRateRotation = 15f;
    public float LerpRateSpeed = 5f;

    Vector3 syncPos;
    Quaternion syncRotation;
    Vector3 syncSpeed;

    void Awake()
    {
        if (driver == null)
        {
            driver = GetComponentInParent<AutomaticDriver>();
        }
        if (body == null)
        {
            body = driver.GetComponent<Rigidbody>();
        }
        ResetToCurrentPos();
    }

    /// <summary>
    /// Takes the car's present state as the last one received, so a car just moved (respawn,
    /// start point) does not ease back to where it was.
    /// </summary>
    public void ResetToCurrentPos()
    {
        syncPos = body.transform.position;
        syncRotation = body.transform.rotation;
        syncSpeed = body.velocity;
    }

    void FixedUpdate()
    {
        if (isLocalPlayer)
        {
            CmdSendMovement(body.transform.position, body.transform.rotation, body.velocity);
        }
        else if (driver.IsByNetControlled)
        {
            body.MovePosition(Vector3.Lerp(body.transform.position, syncPos, Time.fixedDeltaTime * LerpRateTranslation));
            body.MoveRotation(Quaternion.Lerp(body.transform.rotation, syncRotation, Time.fixedDeltaTime * LerpRateRotation));
            body.velocity = Vector3.Lerp(body.velocity, syncSpeed, Time.fixedDeltaTime * LerpRateSpeed);
        }
    }

    [Command]
    void CmdSendMovement(Vector3 position, Quaternion rotation, Vector3 speed)
    {
        RpcSendMovement(position, rotation, speed);
    }

    [ClientRpc]
    void RpcSendMovement(Vector3 position, Quaternion rotation, Vector3 speed)
    {
        if (!isLocalPlayer)
        {
            syncPos = position;
            syncRotation = rotation;
            syncSpeed = speed;
        }
    }
}
