/*
 * Keeps a Rigidbody's position, rotation and velocity in step across a UNET session. Each
 * FixedUpdate, the side that drives the object sends its state through a Command to the server,
 * which relays it by ClientRpc to every client. The driving side is the local player, or the host
 * when ControlledByServer is set. The other sides pull their Rigidbody toward the latest received
 * values, or, with useHistoricalLerping, replay queued packets one per physics step. Static
 * helpers pack the X and Z of a Vector3 into one uint and back.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Networking;

//Simple UNET Synq system

[NetworkSettings(channel = 1, sendInterval = 0.0166666f)]
public partial class MyNetworkTransform : NetworkBehaviour
{
    //Serialize fields
    public bool Active; //Choose when sync is on
    /// <summary>
    /// Any value assigned here is replaced in Awake by the Rigidbody found on myTransform.
    /// </summary>
    public Rigidbody body; //Yours object Rigidbody (Unity Rigidbody!, object must have one)

    //Serialize fields, but use for debugging only
    public Transform myTransform; //Yours object transform

    //Const and protected fields
    public const float factor = 1.0f; //How converter uint parameter in float (in this version useless)
    protected float LerpRateTranslation; //How quickly synqing position for Lerp function
    protected float NormalLerpRateTranslation; //How quickly synqing position for Normal speed in Lerp function. Only for useHistoricalLerping = false, for other variant see in the fields below
    protected float FasterLerpRateTranslation;//How quickly synqing position for Big speed in Lerp function. Only for useHistoricalLerping = false, for other variant see in the fields below
    protected float LerpRateRotation; //Same for rotation
    protected float NormalLerpRateRotation;
    protected float FasterLerpRateRotation;
    protected float NormalLerpSpeed; //Same for Speed
    protected float FasterLerpSpeed;
    protected float LerpSpeed;

    //Different thresholds for different lerpavailable variants
    protected float threshold; //Threshold for position jump
    protected float thresholdAngle; //Threshold for rotation jump
    protected float thresholdSpeed; //Threshold for speed jump

    //Choose variant of lerping. If you have many MyNetworkTransform components, see descriptions below
	public bool useHistoricalLerping;

    //Close thresholds for both lerp versions
    protected float closeThresholdTranslation; //Threshold below which it is argued that the object is in the same place (for bandwidth)
    protected float closeThresholdRotation; //Same for rotation
    protected float closeThresholdSpeed; //Same for speed

    //Choose whether the server drives this object
    public bool ControlledByServer;

    //Last received packet (and its history for useHistoricalLerping) and last sent values
    Vector3 syncPos, syncSpeed, lastPosition, lastSpeed;
    Quaternion syncRotation, lastRotation;
    /// <summary>
    /// The three lists are filled and emptied together, so index 0 in each belongs to the same
    /// packet.
    /// </summary>
    List<Vector3> syncPosList, syncSpeedList;
    List<Quaternion> syncRotList;

    //Custom regulatory constructor
    public MyNetworkTransform()
    {
        //Empty variabels
        syncPos = Vector3.zero;
        syncRotation = Quaternion.identity;
        syncSpeed = Vector3.zero;

        //Initial choise description
        Active = true;
        // Awake later overwrites LerpRateTranslation and LerpRateRotation with the Normal values,
        // so 7 and 10 only last until then.
        LerpRateTranslation = 7;
        NormalLerpRateTranslation = 15;
        FasterLerpRateTranslation = 50;

        LerpRateRotation = 10;
        NormalLerpRateRotation = 15;
        FasterLerpRateRotation = 50;

        NormalLerpSpeed = 15;
        FasterLerpSpeed = 50;
        LerpSpeed = 5;

        //Thread variabels
        threshold = 0.1f;
        thresholdAngle = 0.05f;
        thresholdSpeed = 0.01f;

        //New lists
        syncPosList = new List<Vector3>();
        syncRotList = new List<Quaternion>();
        syncSpeedList = new List<Vector3>();

        //Close thread variabels
        closeThresholdTranslation = 0.4f;
        closeThresholdRotation = 0.4f;
        closeThresholdSpeed = 0.4f;

    }

    //Description
    //For fast transform's jumping (for example bullet, its have rigidbody, and it requires have some syncronization with server) use NormalLerpRateTranslation, NormalLerpRateRotation, NormalLerpSpeed for useHistoricalLerping = false, LerpRateTranslation, LerpRateRotation, LerpSpeed for useHistoricalLerping = true
    //For slow transform's jumping (it may be UI, bonuses, monsters who stops or almost stops) use LerpRateTranslation, LerpRateRotation, FasterLerpSpeed for useHistoricalLerping = false, FasterLerpRateTranslation, FasterLerpRateRotation, FasterLerpSpeed for useHistoricalLerping= true

    //Transform initialization
    void Awake() 
    {
        LerpRateTranslation = NormalLerpRateTranslation; //Set up lerptranslation
        LerpRateRotation = NormalLerpRateRotation; //Set up lerprotation

        if (myTransform == null) //If transform wasnt assign, set up its
        {
            myTransform = transform;
        }
        // The Rigidbody is looked up on myTransform, which may be another object; without one,
        // body is null and the velocity read below throws.
        body = myTransform.GetComponent<Rigidbody>();
        lastPosition = myTransform.position; //Set up previous position
        lastRotation = myTransform.rotation; //Set up previous rotation
        lastSpeed = body.velocity; //Set up previous speed
    }
    

	// Use this for initialization
	void Start () 
    {
        
	}

    //Local transform calculating
    void FixedUpdate()
    {
        
        LerpPosition();
        // Lerping runs before transmitting within the same physics step.
        TransmitPosition();
    }

    //Choise lerp version and how lerp it (only where this side does not drive the object: the server drives a ControlledByServer one)
    void LerpPosition() 
    {
        // When ControlledByServer is set, every side without an active server follows the packets;
        // otherwise every copy that is not the local player does.
        if ( ControlledByServer ? !NetworkServer.active : !isLocalPlayer ) 
        {
            if (Active) 
            {
                if (useHistoricalLerping)
                    HistoricalLerping();
                else
                    OrdinaryLerping();
            }
        }

    }

    //Rremote command for send the packet to server in global message space
    [Command]
    void CmdProvideDataToServer(Vector3 position, Quaternion Rotation, Vector3 speed)
    {
        // The server only relays the state here, so its own fields change only if it also runs as
        // a client and receives the Rpc.
        RpcProvideDataToServer(position, Rotation, speed);
    }

    //Rpc command, who broadcast the packet to clients
    [ClientRpc]
    void RpcProvideDataToServer(Vector3 position, Quaternion Rotation, Vector3 speed)
    {
        syncPos = position;
        syncRotation = Rotation;
        syncSpeed = speed;

        // The OnChange calls append to the history queues only when useHistoricalLerping is on and
        // this copy is not the local player; otherwise only the three sync fields above change.
        OnChangeSyncPos(syncPos);
        OnChangeSyncRot(syncRotation);
        OnChangeSyncSpeed(syncSpeed);
    }

    //Choise what data to send to sever (only to server for SERVERRPC, BROADCAST otherwise)
    [ClientCallback]
    void TransmitPosition() 
    {
        // [ClientCallback] already limits this method to clients; this check returns early
        // wherever no client is active.
        if (!NetworkClient.active) //check if it is client
            return;

        // The host sends for objects marked ControlledByServer, and a player's own client sends
        // for its player object, once every physics step.
        if ( (ControlledByServer && NetworkServer.active) || isLocalPlayer)
        {
            CmdProvideDataToServer(myTransform.position, myTransform.rotation, body.velocity); //set up for send packet from client to server
            // The last values record what this side most recently sent.
            lastPosition = myTransform.position;
            lastRotation = myTransform.rotation;
            lastSpeed = body.velocity;                                      
        }
    }

    //Sending data on demand
    public void SendData() //Handly update function
    {
        if (isLocalPlayer)
        {
            CmdProvideDataToServer(myTransform.position, myTransform.rotation, body.velocity); //make request to server
        }
        // Setting the targets to the current state leaves OrdinaryLerping on this side nothing to
        // pull toward until a new packet arrives.
        syncPos = lastPosition = myTransform.position;
        syncRotation = lastRotation = myTransform.rotation;
        syncSpeed = lastSpeed = body.velocity;

    }

    //Standart lerp function
    void OrdinaryLerping()
    {
        // Each step closes a fixed fraction of the remaining gap: with fixedDeltaTime 0.02 and a
        // rate of 15, t is 0.3, so a 1 m gap shrinks to 0.7 m, then 0.49 m. If the product exceeds
        // 1, Lerp clamps it and the body lands on the target.
        body.MovePosition(Vector3.Lerp(myTransform.position, syncPos, Time.fixedDeltaTime * LerpRateTranslation)); //Lerping position of transform to get position of received packet
        body.MoveRotation(Quaternion.Lerp(myTransform.rotation, syncRotation, Time.fixedDeltaTime * LerpRateRotation));//Lerping rotation of transform to get rotation of received packet
        // LerpSpeed starts at 5, which gives t 0.1 at the same step length; HistoricalLerping may
        // change it.
        body.velocity = Vector3.Lerp(body.velocity, syncSpeed, Time.fixedDeltaTime * LerpSpeed); //Lerping velocity
    }

    //Advenced lerp function, note that you need to rednew some vatiabels if you use HistoricalLerping. I do it to save this variant in case of bettering of realistic of the moving physical objects
    void HistoricalLerping()
    {
        if (syncPosList.Count == 0 || syncRotList.Count == 0 || syncSpeedList.Count == 0) //Nothing received yet
            return;

        // There is no interpolation here: the body jumps to the oldest queued packet, so a backlog
        // drains at one packet per physics step.
        body.MovePosition(syncPosList[0]); //Go to the position of packet 0 in position's history
        body.MoveRotation( syncRotList[0]); //Go to the rotation of packet 0 in rotation's history
        body.velocity = syncSpeedList[0]; //Go to the velocity of packet 0 in rotation's history
        syncPosList.RemoveAt(0); //Remove position packet 0
        syncRotList.RemoveAt(0); //Remove rotation packet 0
        syncSpeedList.RemoveAt(0); //Remove speed packet 0
        // LerpSpeed is read only by OrdinaryLerping, so this choice takes effect after
        // useHistoricalLerping is turned off.
        LerpSpeed = syncSpeedList.Count < 2 ? NormalLerpSpeed : FasterLerpSpeed; //If synchspeedlist small add velocity

    }


    //Fuctions for adding packets to history list
    void OnChangeSyncRot(Quaternion rotation)
    {
        if (useHistoricalLerping && !isLocalPlayer)
        {
            syncRotList.Add(rotation);
            syncRotation = rotation;
        }
    }

    void OnChangeSyncSpeed(Vector3 speed)
    {
        if (useHistoricalLerping && !isLocalPlayer)
        {
            syncSpeedList.Add(speed);
            syncSpeed = speed;
        }
    }
    

    void OnChangeSyncPos(Vector3 position) 
    {
        if (useHistoricalLerping && !isLocalPlayer) 
        {
            // Packets are appended in Rpc arrival order, so the queue holds the oldest first.
            syncPosList.Add(position); //adding packet to position history list
            syncPos = position;
        }
        
    }

    //It essential to compress the Vector3 in the Uint, when you receive a lot of packets from one client for less latency! See functions below
    public static UInt16 ConvertFloatInUshort(float value) 
    {
        // Stores the absolute value in thousandths, truncated toward zero, so 1.2345 becomes 1234.
        // Bit 15 stays free for the sign only when the magnitude is below 32.768.
        UInt16 magnitude = (ushort)(Mathf.Abs(value)*1000);
        // Mathf.Sign returns 1 for zero, so zero is encoded with the sign bit clear.
        int sign = ( Mathf.Sign(value) < 0 ? 1 : 0);
        // Example: -1.5 gives magnitude 1500 and sign 1, so the result is 1500 | 32768 = 34268.
        return (UInt16)(magnitude|(sign << 15));
    }

    /// <summary>
    /// Y is dropped: X fills the high 16 bits and Z the low 16, so the caller must supply Y again
    /// when decoding.
    /// </summary>
    public static UInt32 ConvertVector3InUint(Vector3 vect) 
    {
        UInt16 X = ConvertFloatInUshort(vect.x);
        UInt16 Z = ConvertFloatInUshort(vect.z);
        // Example: x = 1.5 and z = -2 give X 1500 and Z 2000 | 32768 = 34768, packed as 1500 *
        // 65536 + 34768 = 98338768.
        return  (UInt32)X << 16 | (UInt32)Z;
    }
    
    public static Vector3 DecodeVector2FromUint(UInt32 value, float yParameter)
    {
        
        // Bit 31 is X's sign bit; the mask below clears it from the upper half to leave the
        // magnitude.
        UInt16 SignX = (UInt16)(value >> 31);
        int NormSignX = (SignX == 0 ? 1 : -1);
        UInt16 magnitudeX = (UInt16)( (value >> 16) & (~(1 << 15)) );
        // Dividing by 1000 restores the scale, so 1500 becomes 1.5.
        float X = NormSignX * magnitudeX / 1000.0f;

        UInt16 packedZ = (UInt16)(value & 0xffff);
        UInt16 SignZ = (UInt16)(packedZ >> 15);
        int NormSignZ = (SignZ == 0 ? 1 : -1);
        // The cast keeps only the low 16 bits, and the mask has already cleared bit 15, leaving
        // Z's magnitude. In the example, 34768 yields 2000 with sign 1, so Z is -2.
        UInt16 magnitudeZ = (UInt16)(value & ~(1 << 15));
        float Z = NormSignZ * magnitudeZ / 1000.0f;
        // yParameter stands in for the Y that packing dropped.
        return new Vector3(X, yParameter, Z);
    }

}
