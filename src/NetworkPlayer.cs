/*
 * Keeps one networked car in step across all clients using Unity's UNET high-level API. Almost
 * every action is a pair of methods: the owning client calls a [Command] that runs on the server,
 * and the server relays it as a [ClientRpc] to this object's copy on every client. Most receivers
 * skip the local player, and some also compare a passed NetworkInstanceId with netId. Update does
 * the per-frame work: one-time setup that wires the owner's driver events to commands and
 * registers with the server, turbo syncing, a four-player readiness check and loading-screen
 * dismissal, while FixedUpdate streams the driver's inputs. Spawning and UI actions run as
 * coroutines that poll each frame until the scene objects they need exist on this client.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Collections;
using UnityStandardAssets.Vehicles.Car;
using System.Collections.Generic;

/// <summary>
/// Limits how often this behaviour's SyncVar changes are sent to at most once per 0.1 seconds;
/// Commands and ClientRpcs are not batched by this interval.
/// </summary>
[NetworkSettings(sendInterval = 0.1f)]
public class NetworkPlayer : NetworkBehaviour
{
    ///////////////////////////////////////
    //Networking
    ///////////////////////////////////////

    public SceneCreator creator;
    public BaseScene bs;
    public AutomaticDriver driver;
    /// <summary>
    /// Assigned only in WaitToSceneCreator, when the spawned player is not of IA class and this
    /// copy is the local player; until then it stays null.
    /// </summary>
    public static NetworkPlayer LocalPlayer;
    public NetworkMovement movement;
    MyNetworkManager network;
    public bool UseTurbo;
    /// <summary>
    /// Incremented by CmdIncrementInstances, which runs on the server; it is not a SyncVar, so the
    /// count lives only on the server's copy.
    /// </summary>
    public int numInstances; //Num of instances in this client

    void UNetVersion()
    {
        //I have to know we're using UNET networking. Find me easier.
    }

    /// <summary>
    /// Every copy, local or remote, caches its references and subscribes to the chassis-destroy and
    /// reposition events here. isLocalPlayer is not yet reliable in Awake, so the handlers check it
    /// when they fire instead. An AutomaticDriver with a damageMgr must be on the same object, or
    /// the DamageMgr line throws.
    /// </summary>
    public void Awake()
    {
        network = FindObjectOfType<MyNetworkManager>();
        creator = FindObjectOfType<SceneCreator>();
        driver = GetComponent<AutomaticDriver>();
        DamageMgr = driver.damageMgr;
        DamageMgr.OnDestroyChasis += DamageMgr_OnDestroyChasis;
        driver.OnReposition += Driver_OnReposition;
        movement = GetComponentInChildren<NetworkMovement>();
    }

    /// <summary>
    /// Makes OnFirstFrame run once, on the first Update, after the object has been spawned and its
    /// local-player flag is known.
    /// </summary>
    bool first = true;
    public int count = 7;
    /// <summary>
    /// When a network player is first instantiated.
    /// </summary>
    public override void OnStartClient()
    {
        base.OnStartClient();
    }

    /// <summary>
    /// The RPC runs on this same object on every client, so Signal becomes true only when the id
    /// passed in is this player's own netId.
    /// </summary>
    public bool Signal;
    /// <summary>
    /// When this participating player is ready.
    /// </summary>
    [Command]
    public void CmdSignal(NetworkInstanceId id)
    {
        RpcSignal(id);
    }
    [ClientRpc]
    public void RpcSignal(NetworkInstanceId id)
    {
        // A different id leaves Signal unchanged on this copy.
        if (netId == id)
        {
            Signal = true;
        }
    }

    public bool CircuitIsReady;
    public int NumInstance;
    /// <summary>
    /// Once the circuit is created.
    /// </summary>
    [SyncVar]
    public int numCircuitPieces; //I need a way to know how many pieces does a circuit need.

    /// <summary>
    /// Request to all the pieces in the circuit receive the same index for all.
    /// </summary>
    [Command]
    public void CmdSetNumCircuitPieces(int count)
    {
        // Because numCircuitPieces is a SyncVar, assigning it on the server is enough to spread it
        // to all clients at the next sync.
        numCircuitPieces = count;
    }

    [Command]
    public void CmdSetIndex(NetworkInstanceId id, int index)
    {
        RpcSetIndex(id, index);
    }
    [ClientRpc]
    public void RpcSetIndex(NetworkInstanceId id, int index)
    {
        // The index can arrive before the piece's spawn message has reached this client, so the
        // assignment is deferred to a coroutine.
        StartCoroutine(WaitToPieceCreation(id, index)); //Launches a coroutine to wait until the piece is created in this client
    }
    IEnumerator WaitToPieceCreation(NetworkInstanceId id, int index)
    {
        NetworkPiece piece = null;
        do
        {
            // FindLocalObject returns null until this client has spawned the object with that id.
            GameObject obj = ClientScene.FindLocalObject(id); //This piece should be created at the exactly moment by the server
            if (obj != null)
                piece = obj.GetComponent<NetworkPiece>(); //Just to be careful
            // It yields only while the piece is missing, so once found the index is applied in the
            // same frame; the loop has no frame limit.
            if (piece == null)
                yield return null;
        } while (piece == null);

        piece.NetworkIndex = index;
    }

    /// <summary>
    /// The chassis is destroyed in all clients.
    /// </summary>
    [Command]
    public void CmdDestroyChasis2()
    {
        RpcDestroyChasis2();
    }
    [ClientRpc]
    public void RpcDestroyChasis2()
    {
        // The owner's own chassis destruction raised the event that started this round trip, so
        // only remote copies destroy their chassis here.
        if (!isLocalPlayer) DamageMgr.DestroyChasis();
    }

    /// <summary>
    /// When this players breakes the front mirror.
    /// </summary>
    [Command]
    public void CmdOnShake()
    {
        RpcOnShake();
    }
    [ClientRpc]
    public void RpcOnShake()
    {
        // Remote copies replay the mirror-break effect with their own driver's breakMirror and
        // cristal objects.
        if (!isLocalPlayer) driver.BreakMirror_OnShake(driver.breakMirror, DamageMgr.cristal);
    }

    ChasisDamageMgr DamageMgr;
    private void DamageMgr_OnDestroyChasis(ChasisDamageMgr chasis)
    {
        // The event fires on every copy of the player, but only the owner broadcasts it.
        if (isLocalPlayer)
        {
            CmdDestroyChasis2();
        }
    }

    /// <summary>
    /// Only the owner forwards a reposition, through MoveTo; remote copies receive the pose through
    /// RpcSetAtPos instead.
    /// </summary>
    void Driver_OnReposition(AutomaticDriver driver, Vector3 position, Quaternion orientation, int index)
    {
        if (isLocalPlayer)
        {
            MoveTo(position, orientation, index);
        }
    } //this event is called on reposition

    /// <summary>
    /// Sends to all that this player arrived a meta.
    /// </summary>
    [Command]
    public void CmdArriveToMeta(bool yes)
    {
        RpcArriveToMeta(yes);
    }
    [ClientRpc]
    public void RpcArriveToMeta(bool yes)
    {
        // Remote copies copy the owner's end-of-track flag into their follower.
        if (!isLocalPlayer) driver.follower.end = yes;
    }

    /// <summary>
    /// Reset the chasis to its inital status in all clients.
    /// </summary>
    [Command]
    public void CmdResetChasis()
    {
        RpcResetChasis();
    }
    [ClientRpc]
    public void RpcResetChasis()
    {
        if (!isLocalPlayer)
        {
            // Remote copies restore both the damage state and the ragdoll.
            driver.damageMgr.ResetChasis();
            driver.ResetRagdoll();
        }
    }

    /// <summary>
    /// Activates the ragdoll system in all clients.
    /// </summary>
    [Command]
    public void CmdActivateRagdoll(bool yes)
    {
        RpcActivateRagdoll(yes);
    }
    [ClientRpc]
    public void RpcActivateRagdoll(bool yes)
    {
        // Remote copies switch the ragdoll on or off to match the flag sent by the owner.
        if (!isLocalPlayer)
            driver.ragdoll.ActivateRagdoll(yes);
    }

    /// <summary>
    /// Executes a respawn in all clients.
    /// </summary>
    [Command]
    public void CmdDoRespawn(Vector3 position, Quaternion orientation, int index)
    {
        RpcDoRespawn(position, orientation, index);
    }
    [ClientRpc]
    public void RpcDoRespawn(Vector3 position, Quaternion orientation, int index)
    {
        if (!isLocalPlayer)
        {
            // The pose and waypoint index go into the driver's reload fields before DoRetarget is
            // called on remote copies.
            driver.ReloadPos = position;
            driver.ReloadQuat = orientation;
            driver.ReloadIndex = index;
            driver.DoRetarget();
        }
    }

    /// <summary>
    /// Sends the serialized position to the server.
    /// </summary>
    public void MoveTo(Vector3 position, Quaternion orientation, int index)
    {
        // The owner resets its own movement state at once. The broadcast then moves remote copies
        // through RpcSetAtPos. Called from Driver_OnReposition and, with waypoint 0, when a player
        // is placed at its start point.
        movement.ResetToCurrentPos();
        CmdSetAtPos(position, orientation, index);
    }

    ////// ////// ////// //
    ////     INSTANCE    ////
    ////// ////// ////// //
    [Command] //This command is called when an instance is created
    public void CmdIncrementInstances()
    {
        numInstances++;
    }

    /// <summary>
    /// Remote copies are marked as net-controlled, bump the server's instance counter and have all
    /// damage components disabled, leaving their damage to the Launch and DestroyChasis RPCs. The
    /// owner instead subscribes to its driver's turbo, gadget, track, chassis and part-launch
    /// events, each of which is turned into a Command. CmdOnCreated is sent from both kinds of
    /// copy.
    /// </summary>
    private void OnFirstFrame()
    {
        if (!isLocalPlayer)
        {
            driver.IsByNetControlled = true;
            CmdIncrementInstances(); //Adds 1 to the instance counter in the server
        }

        CmdOnCreated();
        if (isLocalPlayer)
        {
            driver.IsByNetControlled = false;
            driver.OnPressTurbo += Driver_OnPressTurbo; //Turbo
            driver.gadgetMgr.OnUseGadget += Driver_OnUseGadget; //Refil
            Debug.Log("Registered Change Track");
            driver.follower.ChangeTrackEvt += Follower_ChangeTrackEvt; //Change track
            driver.damageMgr.chasis.OnDestroyed += Chasis_OnDestroyed; //Destroy
            driver.damageMgr.cristal.OnLaunch += Cristal_OnLaunch;
            driver.damageMgr.tuboEscape.OnLaunch += TuboEscape_OnLaunch;
            driver.damageMgr.parachoques.OnLaunch += Parachoques_OnLaunch;
            driver.damageMgr.capot.OnLaunch += Capot_OnLaunch;
        }
        else
        {
            driver.damageMgr.chasis.enabled = false;
            driver.damageMgr.cristal.enabled = false;
            driver.damageMgr.tuboEscape.enabled = false;
            driver.damageMgr.parachoques.enabled = false;
            driver.damageMgr.capot.enabled = false;
            driver.damageMgr.enabled = false;
        }
    }

    /// <summary>
    /// This handler is subscribed only in the owner branch of OnFirstFrame, so it runs only on the
    /// owner even without its own isLocalPlayer check.
    /// </summary>
    private void Parachoques_OnLaunch(Deformable deformable)
    {
        CmdLaunchParachoques(netId);
    }

    private void Capot_OnLaunch(Deformable deformable)
    {
        if (isLocalPlayer)
            CmdLaunchCapot(netId);
    }

    private void TuboEscape_OnLaunch(Deformable deformable)
    {
        if (isLocalPlayer)
            CmdLaunchTuboEscape(netId);
    }

    private void Cristal_OnLaunch(Deformable deformable)
    {
        if (isLocalPlayer)
            CmdLaunchCristal(netId);
    }

    private void Chasis_OnDestroyed(Deformable deformable)
    {
        if (isLocalPlayer)
            CmdDestroyChasis(netId);
    }

    [Command]
    public void CmdSetAtPos(Vector3 position, Quaternion orientation, int index)
    {
        RpcSetAtPos(position, orientation, index);
    }
    [ClientRpc]
    public void RpcSetAtPos(Vector3 position, Quaternion orientation, int index)
    {
        // Remote copies snap straight to the pose, set their follower's waypoint, and then reset
        // movement to that new position.
        if (!isLocalPlayer)
        {
            transform.position = position;
            transform.rotation = orientation;
            driver.follower.currentWaypoint = index;
            movement.ResetToCurrentPos();
        }
    }

    /// <summary>
    /// Starting a power up is only in local.
    /// </summary>
    [Command]
    public void CmdStartRandomPowerUp(NetworkInstanceId id)
    {
        RpcStartRandomPowerUp(id);
    }
    [ClientRpc]
    public void RpcStartRandomPowerUp(NetworkInstanceId id)
    {
        // Unlike most RPCs here, this runs on every client, the owner included. The coroutine is
        // hosted on RandomPowerUpMgr, so it belongs to that object and not to this player; the id
        // must resolve to a local object with an AutomaticDriver.
        RandomPowerUpMgr pm = FindObjectOfType<RandomPowerUpMgr>();
        AutomaticDriver d = ClientScene.FindLocalObject(id).GetComponent<AutomaticDriver>();
        pm.StartCoroutine(pm.SetOnDriver(d));
    }

    //Parachoques

    /// <summary>
    /// When a player uses its parachoques.
    /// </summary>
    [Command]
    public void CmdLaunchParachoques(NetworkInstanceId id)
    {
        RpcLaunchParachoques(id);
    }
    [ClientRpc]
    public void RpcLaunchParachoques(NetworkInstanceId id)
    {
        // Callers pass the owner's own netId, so the id check matches this object's copies, and
        // the isLocalPlayer check leaves out the owner, which already launched the part itself.
        if (!isLocalPlayer && netId == id)
            driver.damageMgr.parachoques.Launch();
    }

    /// <summary>
    /// When a player uses its capot.
    /// </summary>
    [Command]
    public void CmdLaunchCapot(NetworkInstanceId id)
    {
        RpcLaunchCapot(id);
    }
    [ClientRpc]
    public void RpcLaunchCapot(NetworkInstanceId id)
    {
        if (!isLocalPlayer && netId == id)
            driver.damageMgr.capot.Launch();
    }

    /// <summary>
    /// When a player uses his tubo escape.
    /// </summary>
    [Command]
    public void CmdLaunchTuboEscape(NetworkInstanceId id)
    {
        RpcLaunchTuboEscape(id);
    }
    [ClientRpc]
    public void RpcLaunchTuboEscape(NetworkInstanceId id)
    {
        if (!isLocalPlayer && netId == id)
            driver.damageMgr.tuboEscape.Launch();
    }

    /// <summary>
    /// When a player uses his cristal.
    /// </summary>
    [Command]
    public void CmdLaunchCristal(NetworkInstanceId id)
    {
        RpcLaunchCristal(id);
    }
    [ClientRpc]
    public void RpcLaunchCristal(NetworkInstanceId id)
    {
        if (!isLocalPlayer && netId == id)
            driver.damageMgr.cristal.Launch();
    }

    /// <summary>
    /// Removes the chassis-destroy handler on every copy and, on the owner, the turbo, gadget,
    /// track, reposition and chassis-destroyed handlers, so the driver stops calling into a
    /// destroyed player.
    /// </summary>
    private void OnDestroy()
    {
        if (DamageMgr != null) DamageMgr.OnDestroyChasis -= DamageMgr_OnDestroyChasis;
        if (driver != null && isLocalPlayer)
        {
            driver.OnPressTurbo -= Driver_OnPressTurbo; //Turbo
            driver.gadgetMgr.OnUseGadget -= Driver_OnUseGadget; //Refil
            driver.follower.ChangeTrackEvt -= Follower_ChangeTrackEvt; //Change track
            driver.OnReposition -= Driver_OnReposition;
            driver.damageMgr.chasis.OnDestroyed -= Chasis_OnDestroyed; //Destroy
        }
    }

    [Command]
    public void CmdDestroyChasis(NetworkInstanceId id)
    {
        RpcDestroyChasis(id);
    }
    [ClientRpc]
    public void RpcDestroyChasis(NetworkInstanceId id)
    {
        // Same id and owner filtering as the part launches; it differs from RpcDestroyChasis2,
        // which takes no id.
        if (!isLocalPlayer && netId == id)
            driver.damageMgr.DestroyChasis();
    }

    private void Follower_ChangeTrackEvt(TrackFollower follower)
    {
        if (isLocalPlayer)
        {
            // Only the track side is sent; remote copies overwrite their follower's currentSide
            // with it.
            CmdChangeTrack(follower.currentSide);
        }
    }

    [Command]
    public void CmdChangeTrack(TrackFollower.TRACK_SIDE side)
    {
        RpcChangeTrack(side);
    }
    [ClientRpc]
    public void RpcChangeTrack(TrackFollower.TRACK_SIDE side)
    {
        if (!isLocalPlayer)
        {
            driver.follower.currentSide = side;
        }
    }

    private void Driver_OnUseGadget(GadgetMgr gadgetMgr, int avaibleGadchet)
    {
        // The available gadget number travels with the call, so remote copies set avaibleGadget to
        // it before UseGadget and use the same gadget as the owner.
        CmdUseGadget(netId, avaibleGadchet);
    }
    [Command]
    public void CmdUseGadget(NetworkInstanceId id, int gadget)
    {
        RpcUseGadchet(id, gadget);
    }
    [ClientRpc]
    public void RpcUseGadchet(NetworkInstanceId id, int gadget)
    {
        if (!isLocalPlayer)
        {
            if (id == netId)
            {
                driver.gadgetMgr.avaibleGadget = gadget;
                driver.UseGadget();
            }
        }
    }

    private void Driver_OnPressTurbo(AutomaticDriver driver)
    {
        CmdUseTurbo();
    }
    /// <summary>
    /// Update calls this every frame with whether the first turbo particle system is playing, so
    /// the owner sends a Command each frame.
    /// </summary>
    public void NetUseTurbo(bool yes)
    {
        if (isLocalPlayer)
        {
            CmdUsingTurbo(yes);
        }
    }
    [Command]
    public void CmdUsingTurbo(bool yes)
    {
        RpcUsingTurbo(yes);
    }
    [ClientRpc]
    public void RpcUsingTurbo(bool yes)
    {
        // There is no isLocalPlayer check, so the owner's own copy also receives its particle flag
        // back.
        driver.turboParticlesOn = yes;
    }
    [Command]
    public void CmdUseTurbo()
    {
        RpcUseTurbo();
    }
    [ClientRpc]
    public void RpcUseTurbo()
    {
        // Remote copies press turbo themselves once for each press the owner broadcasts.
        if (!isLocalPlayer)
        {
            driver.PressTurbo();
        }
    }

    void UpdateFirstFrame()
    {
        if (first)
        {
            first = false;
            OnFirstFrame();
        }
    }

    [Command]
    public void CmdSendCarParams(float steer, float gas, float gasMultiplier, float brake, float handBrake)
    {
        // FixedUpdate sends this once per physics step from the owner, so the call rate follows
        // the fixed timestep and not sendInterval.
        RpcSendCarParams(steer, gas, gasMultiplier, brake, handBrake);
    }
    [ClientRpc]
    public void RpcSendCarParams(float steer, float gas, float gasMultiplier, float brake, float handBrake)
    {
        // Remote copies overwrite all five inputs with the owner's latest values.
        if (!isLocalPlayer && driver != null)
        {
            driver.steerInput = steer;
            driver.gasInput = gas;
            driver.gasInputMultiplier = gasMultiplier;
            driver.brakeInput = brake;
            driver.handbrakeInput = handBrake;
        }
    }

    void SendCarParams()
    {
        if (isLocalPlayer && driver != null)
        {
            CmdSendCarParams(driver.steerInput, driver.gasInput, driver.gasInputMultiplier, driver.brakeInput, driver.handbrakeInput);
        }
    }

    public void FixedUpdate()
    {
        SendCarParams();
    }

    private void Update()
    {
        // The turbo flag comes only from the first entry of TurboParticleSystems, and it is
        // skipped when the list is empty.
        if (driver != null)
            if (driver.TurboParticleSystems.Count > 0)
                NetUseTurbo(driver.TurboParticleSystems[0].isPlaying);

        UpdateFirstFrame();

        SendParams();
        //Check if all players are here

        if (bs == null)
            bs = FindObjectOfType<BaseScene>();

        // The owner counts NetworkPlayer objects each frame. With three present nothing is sent;
        // when the fourth appears the count is 4 and the ready Command goes out, and it is
        // repeated every frame until RpcAllPlayersReady sets the flag. Any count other than
        // exactly four sends nothing.
        if (isLocalPlayer)
        {
            if (!AllPlayersReady)
            {
                NetworkPlayer[] ps = FindObjectsOfType<NetworkPlayer>();
                if (ps.Length == 4)
                {
                    //All here
                    CmdSendAllPlayersReady();
                }
            }

            // After all players are ready and the BaseScene is activated, CmdLoadingOut repeats
            // each frame until the returning RPC sets LoadingScreenOut.
            if (AllPlayersReady && (!LoadingScreenOut && bs != null && bs.activated))
                CmdLoadingOut();
        }
    }

    /// <summary>
    /// Both flags are per player object and are set only by their RPCs.
    /// </summary>
    public bool LoadingScreenOut;
    public bool AllPlayersReady;

    [Command]
    public void CmdLoadingOut()
    {
        RpcLoadingOut();
    }
    [ClientRpc]
    public void RpcLoadingOut()
    {
        this.LoadingScreenOut = true;
    }

    [Command]
    public void CmdSetCount(int value)
    {
        RpcSetCount(value);
    }
    [ClientRpc]
    public void RpcSetCount(int value)
    {
        this.count = value;
    }

    [Command]
    public void CmdSendAllPlayersReady()
    {
        RpcAllPlayersReady();
    }
    [ClientRpc]
    public void RpcAllPlayersReady()
    {
        AllPlayersReady = true;
    }

    /// <summary>
    /// The owner copies its driver's useTurbo into UseTurbo and broadcasts it every frame. Remote
    /// copies push their last received UseTurbo into their driver every frame, so it follows the
    /// owner within one frame of the RPC arriving.
    /// </summary>
    void SendParams()
    {
        if (isLocalPlayer)
        {
            UseTurbo = driver.useTurbo;
            CmdSendParams(netId, driver.useTurbo);
        }
        else
        {
            driver.useTurbo = UseTurbo;
        }
    }
    [Command]
    public void CmdSendParams(NetworkInstanceId id, bool usingTurbo)
    {
        RpcSendParams(id, usingTurbo);
    }
    [ClientRpc]
    public void RpcSendParams(NetworkInstanceId id, bool usingTurbo)
    {
        if (!isLocalPlayer)
        {
            if (id == netId)
            {
                UseTurbo = usingTurbo;
            }
        }
    }

    [Command]
    public void CmdOnCreated()
    {
        // Runs on the server, using the MyNetworkManager found in Awake on the server's copy.
        network.SendSpawnInfo(); //Spawning the player
    }
    [Command]
    public void CmdSpawnPlayer(string sms, NetworkInstanceId CarId, NetworkInstanceId ModelId)
    {
        RpcSpawn(sms, CarId, ModelId);
    }
    [ClientRpc]
    public void RpcSpawn(string sms, NetworkInstanceId CarId, NetworkInstanceId ModelId)
    {
        // Spawning needs the circuit's SceneCreator, which may not exist yet on this client, so
        // the work waits in a coroutine.
        StartCoroutine(WaitToSceneCreator(sms, CarId, ModelId));
    }
    IEnumerator WaitToSceneCreator(string sms, NetworkInstanceId CarId, NetworkInstanceId ModelId)
    {
        SceneCreator sc = null;
        do
        {
            sc = FindObjectOfType<SceneCreator>();
            // It yields before checking, so at least one frame passes even when the SceneCreator
            // already exists.
            yield return null;
        } while (sc == null);
        if (sc != null)
        {
            // The JSON string is rebuilt as MyNetworkManager.SMS, which carries the Player data
            // and its start index.
            MyNetworkManager.SMS spawn = JsonUtility.FromJson<MyNetworkManager.SMS>(sms);
            GameObject Car = ClientScene.FindLocalObject(CarId);
            GameObject Model = ClientScene.FindLocalObject(ModelId);
            //Set the class of this player
            if (spawn.Player.PlayerClass != Player.PLAYER_CLASS.IA)
            {
                spawn.Player.PlayerClass = isLocalPlayer ? Player.PLAYER_CLASS.LOCAL : Player.PLAYER_CLASS.ONLINE;
                if (isLocalPlayer)
                {
                    LocalPlayer = this;
                }
            }
            else
            {
                spawn.Player.PlayerClass = isLocalPlayer ? Player.PLAYER_CLASS.IA_ONLINE : Player.PLAYER_CLASS.ONLINE;
            }

            Car.SetActive(true);
            Model.SetActive(true);

            // Car and Model are passed by ref, so CreateSinglePlayer may replace the objects used
            // below.
            SceneCreator.CreateSinglePlayer(ref Car, ref Model, sc.transform, spawn.Player, spawn.index, sc); //Create a player in the circuit

            AutomaticDriver d = Car.GetComponent<AutomaticDriver>();
            // The body is made non-kinematic and given gravity only after creation, and the car
            // and ragdoll are moved onto their physics layers by name.
            d.body.isKinematic = false;
            d.body.useGravity = true;
            d.body.gameObject.layer = LayerMask.NameToLayer("CAR");

            RagdollMgr r = Model.GetComponent<RagdollMgr>();
            r.Body.gameObject.layer = LayerMask.NameToLayer("RAGDOLL");

            // spawn.index picks the start point; for example, index 2 uses StartPoints[2] and
            // places the car there with waypoint 0.
            Transform trans = sc.StartPoints[spawn.index];
            MoveTo(trans.position, trans.rotation, 0); //Locates the player in a start point
        }
    }

    [Command]
    public void CmdOnLoadCircuit(string name)
    {
        RpcOnLoadCircuit(name);
    }
    [ClientRpc]
    public void RpcOnLoadCircuit(string name)
    {
        // NetworkServer.active is true on the host, so only pure clients load the circuit here.
        if (!NetworkServer.active)
        {
            SceneCreator scc = FindObjectOfType<SceneCreator>();
            scc.OnLoadCircuit(name);
        }
    }
    [Command]
    public void CmdBuild(bool yes)
    {
        RpcBuild(yes);
    }
    [ClientRpc]
    public void RpcBuild(bool yes)
    {
        // Runs on every client, host included, and does nothing if no SceneCreator is present.
        SceneCreator scc = FindObjectOfType<SceneCreator>();
        if (scc != null)
        {
            scc.Building.SetBool("Show", yes);
        }
    }

    [Command]
    public void CmdSetAmbient(int id)
    {
        RpcSetAmbient(id);
    }
    [ClientRpc]
    public void RpcSetAmbient(int id)
    {
        // The host is skipped as with circuit loading, so only pure clients apply the ambient.
        if (!NetworkServer.active)
        {
            AmbientMgr ambi = FindObjectOfType<AmbientMgr>();
            ambi.SetAmbient(id);
        }
    }

    [Command]
    public void CmdBackToMenu()
    {
        RpcBackToMenu();
    }
    [ClientRpc]
    public void RpcBackToMenu()
    {
        StartCoroutine(BackToMenu());
    }
    /// <summary>
    /// Checks once before yielding, so if the settings object already exists the call happens in
    /// the same frame; otherwise it polls each frame.
    /// </summary>
    IEnumerator BackToMenu()
    {
        SettingsInGame inGame = FindObjectOfType<SettingsInGame>();
        while (inGame == null)
        {
            yield return null;
            inGame = FindObjectOfType<SettingsInGame>();
        }
        inGame.BackToMenu();
    }

    [Command]
    public void CmdPauseGame()
    {
        RpcPauseGame();
    }
    [ClientRpc]
    public void RpcPauseGame()
    {
        StartCoroutine(PauseGame());
    }
    /// <summary>
    /// Waits the same way for SettingsInGameButton before pausing.
    /// </summary>
    IEnumerator PauseGame()
    {
        SettingsInGameButton inGame = FindObjectOfType<SettingsInGameButton>();
        while (inGame == null)
        {
            yield return null;
            inGame = FindObjectOfType<SettingsInGameButton>();
        }
        inGame.SetPause();
    }

    [Command]
    public void CmdBackToGame()
    {
        RpcBackTogame();
    }
    [ClientRpc]
    public void RpcBackTogame()
    {
        StartCoroutine(BackToGame());
    }
    /// <summary>
    /// Waits the same way for SettingsInGame before returning to the game.
    /// </summary>
    IEnumerator BackToGame()
    {
        SettingsInGame inGame = FindObjectOfType<SettingsInGame>();
        while (inGame == null)
        {
            yield return null;
            inGame = FindObjectOfType<SettingsInGame>();
        }
        inGame.BackToGame();
    }
}
