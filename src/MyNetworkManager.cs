/*
 * Runs the game's networking on top of Unity's NetworkManager, turning its callbacks into public
 * events and creating each connection's player object on the server. A client's connect callback
 * requests a player, and the server then spawns either a lobby avatar or a car-and-driver pair
 * built from a received SMS message; CreateOnLobbyPlayer picks which. RealConnectionsToServer
 * counts server-side connections and doubles as the controller id in that request. Pairs spawned
 * for the game are kept in spawnInfo so SendSpawnInfo can send their data again. Awake ties the
 * manager to the scene's LoadingScreen, and client disconnects or failed loads return play to the
 * main menu.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using System.Collections.Generic;
using System;
using System.IO;
using System.Reflection;
using System.Linq;
using UnityEngine.SceneManagement;
using GameSparks.RT;
using UnityEngine.UI;

public class MyNetworkManager : NetworkManager
{
    /// <summary>
    /// Chooses what OnServerAddPlayer builds: the lobby avatar from prefab 0 when true, a car and
    /// driver from the request's SMS message when false.
    /// </summary>
    public bool CreateOnLobbyPlayer = true;

    /// <summary>
    /// Prefabs registered with ClientScene on client start and searched by SearchPrefab; index 0 is
    /// the lobby avatar.
    /// </summary>
    public List<GameObject> playerCharacterPrefabs;
    public NetworkConnection clientConnection;
    public NetworkConnection serverConnection;
    /// <summary>
    /// Filled in Awake with the first Text among this object's children, and updated by Update with
    /// the round-trip time.
    /// </summary>
    public Text ping;
    /// <summary>
    /// Connecction to server. Can be from host o client connection.
    /// </summary>
    public int RealConnectionsToServer;

    /// <summary>
    /// Set true when this side's client connects and reset to false on every server-side
    /// connection.
    /// </summary>
    public bool clientConnected = false; 

    //===================================================================
    public class LobbySMS : MessageBase
    {

    }

    public class SMS : MessageBase
    {
        public Player Player;
        public int index;

        /// <summary>
        /// Writes the player, then the index as a packed unsigned int; Deserialize must read them
        /// back in the same order. A negative index survives the round trip because both casts are
        /// unchecked, so -1 goes out as 4294967295 and comes back as -1.
        /// </summary>
        public override void Serialize(NetworkWriter writer) { Unity.GeneratedNetworkCode._WritePlayer_None(writer, Player); writer.WritePackedUInt32((uint)index); }
        public override void Deserialize(NetworkReader reader) { Player = Unity.GeneratedNetworkCode._ReadPlayer_None(reader); index = (int)reader.ReadPackedUInt32(); }
    }

    public class SpawnInfo
    {
        public SMS sms;
        public NetworkIdentity IdentityCar;
        public NetworkIdentity IdentityModel;
    }

    /// <summary>
    /// Maps each lobby avatar's net id to the connection that owns it; a repeated id overwrites the
    /// earlier connection.
    /// </summary>
    private Dictionary<NetworkInstanceId, NetworkConnection> dictConnections = new Dictionary<NetworkInstanceId, NetworkConnection>();
    private List<SpawnInfo> spawnInfo = new List<SpawnInfo>();
    //====================================================================

    public delegate void ServerEvt(MyNetworkManager mgr);
    public delegate void ServerEvtConnection(NetworkConnection connection, MyNetworkManager mgr);
    public delegate void ServerEvtCreation(NetworkConnection conn, int playerID, MyNetworkManager mgr);

    public event ServerEvt EvtOnDropConnection;
    public event ServerEvtCreation OnCreatePlayer;
    //---Start Client
    public event ServerEvtConnection EvtOnStartClient;
    public event ServerEvtConnection EvtOnClientConnect;
    public event ServerEvtConnection EvtOnClientDisconnect;
    public event ServerEvtConnection EvtOnClientError;

    //--Start Host
    public event ServerEvt EvtOnStartHost;
    //--Start Server
    public event ServerEvtConnection EvtOnServerConnect;
    public event ServerEvtConnection EvtOnServerError;
    public event ServerEvtConnection EvtOnServerDisconnect;
    public event ServerEvtConnection EvtOnServerReady;

    /// <summary>
    /// Each override below calls the base behaviour first, then raises its matching event only if
    /// someone subscribed.
    /// </summary>
    public override void OnStartHost()
    {
        base.OnStartHost();
        if (EvtOnStartHost != null)
        {
            EvtOnStartHost(this);
        }
    }

    public override void OnServerReady(NetworkConnection conn)
    {
        base.OnServerReady(conn);
        if (EvtOnServerReady != null)
        {
            EvtOnServerReady(conn, this);
        }
    }

    public override void OnClientError(NetworkConnection conn, int errorCode)
    {
        Debug.Log(MethodInfo.GetCurrentMethod().Name);
        base.OnClientError(conn, errorCode);
        if (EvtOnClientError != null)
        {
            EvtOnClientError(conn, this);
        }
    }

    public override void OnServerDisconnect(NetworkConnection conn)
    {
        Debug.Log(MethodInfo.GetCurrentMethod().Name);

        // Example: with two connections, one drop leaves 1; if drops ever outnumber connects, the
        // count is clamped at 0 and logged.
        RealConnectionsToServer--;
        if (RealConnectionsToServer < 0)
        {
            RealConnectionsToServer = 0;
            Debug.Log("Algo raro ha pasado en el conteo de conexiones.");
        }


        // The event is raised before the base call, so handlers still see the player objects the
        // base call then destroys.
        if (EvtOnServerDisconnect != null)
        {
            EvtOnServerDisconnect(conn, this);
        }
        // Destruye al jugadro en el servidor por defecto
        base.OnServerDisconnect(conn);
    }
    void OnSomePlayerDisconnectInGame()
    {
        Debug.Log(MethodInfo.GetCurrentMethod().Name);

        // The return to the main menu runs one second later through Invoke, not at once.
        this.Invoke("LoadMainAgain", 1.0f);
        Debug.Log("Some one disconect from game");
    }
    void  LoadMainAgain()
    {
        // Time scale is restored first, so a paused or slowed game does not carry over into the
        // menu.
        Time.timeScale = 1;
        FindObjectOfType<LoadingScreen>().Load("MainMenu", false);
    }

    public override void OnClientDisconnect(NetworkConnection conn)
    {
        Debug.Log(MethodInfo.GetCurrentMethod().Name);
        Debug.Log("BaseScene.game_context:" + BaseScene.game_context);
        // During a game a client disconnect loads the main menu at once, before the base handling
        // and the event.
        if (BaseScene.game_context == BaseScene.GAMECONTEXT.GC_GAME)
        {
            Debug.Log("LOAD AGAIN");
            LoadMainAgain();
        }
        base.OnClientDisconnect(conn);

        if (EvtOnClientDisconnect != null)
        {
            EvtOnClientDisconnect(conn, this);
        }
    }

    public override void OnDropConnection(bool success, string extendedInfo)
    {
        Debug.Log(MethodInfo.GetCurrentMethod().Name);
        base.OnDropConnection(success, extendedInfo);
        if (EvtOnDropConnection != null)
        {
            EvtOnDropConnection(this);
        }
    }

    public override void OnServerError(NetworkConnection conn, int errorCode)
    {
        Debug.Log(MethodInfo.GetCurrentMethod().Name);
        base.OnServerError(conn, errorCode);
        if (EvtOnServerError != null)
        {
            EvtOnServerError(conn, this);
        }
    }

    // Use this for initialization
    void Awake()
    {
        // Needs a LoadingScreen in the scene; without one, the subscription throws.
        LoadingScreen loading = FindObjectOfType<LoadingScreen>();
        loading.OnLoad += Loading_OnFinish;    
        ping = GetComponentInChildren<Text>();
    }

    void OnDestroy()
    {
        // A running session is stopped as it really runs: as a client alone when no server is
        // active here, otherwise as host.
        if (isNetworkActive == true)
        {
            if (NetworkServer.active == false)
            {
                StopClient();
            }
            else
            {
                StopHost();
            }
        }

        LoadingScreen loading = FindObjectOfType<LoadingScreen>();
        if (loading != null)
        {
            loading.OnLoad -= Loading_OnFinish;
        }
    }

    /// <summary>
    /// Leaving both scene-change overrides empty stops the base NetworkManager from doing its usual
    /// work after a scene change.
    /// </summary>
    public override void OnClientSceneChanged(NetworkConnection conn)
    {

    }

    public override void OnServerSceneChanged(string sceneName)
    {

    }

    //---- GESTION DE EVENTOS DE ESCENA
    private void Loading_OnFinish(LoadingScreen screen)
    {
        //-----Cuando llega a comienzo de juego

        screen.OnLoad -= Loading_OnFinish;

        // The handler has already unsubscribed itself, so it runs once per subscription; with no
        // lobby players in the loaded scene there is nothing to check.
        NetworkInLobbyPlayer[] net = FindObjectsOfType<NetworkInLobbyPlayer>();
        if ((net == null) || (net.Length == 0))
        {
            return;

        }
        // Unity's overloaded null test: true once this manager has been destroyed even though the
        // handler still runs.
        if (this == null)
        {
            return;

        }
        //--- Compruba si no estas conectado porque alguien se ha desconectado
        if ((client == null) || (client.connection == null))
        {
            OnSomePlayerDisconnectInGame();
            return; 
        }

    }

    public override void OnServerRemovePlayer(NetworkConnection conn, PlayerController player)
    {
        Debug.Log(MethodInfo.GetCurrentMethod().Name);
        base.OnServerRemovePlayer(conn, player);
    }

    public override void OnStopHost()
    {
        Debug.Log(MethodInfo.GetCurrentMethod().Name);

        base.OnStopHost();
    }

    public override void OnStopServer()
    {
        Debug.Log(MethodInfo.GetCurrentMethod().Name);
        base.OnStopServer();
    }

    //---- Eventos de conexion Servidor
    public override void OnStartClient(NetworkClient client)
    {
        base.OnStartClient(client);

        // Each character prefab must be registered on the client so that objects the server spawns
        // from it can be recreated here.
        foreach (var prefab in playerCharacterPrefabs)
        {
            ClientScene.RegisterPrefab(prefab);
        }

        //--- Registra Eventos
        if (EvtOnStartClient != null)
        {
            EvtOnStartClient(client.connection, this);
        }
    }

    public override void OnClientConnect(NetworkConnection conn)
    {
        //--- Registra Eventos
        clientConnection = conn;
        clientConnected = true;
        // The base connect handling is not called; this requests the player directly, using the
        // current server connection count as the controller id and sending no extra message.
        ClientScene.AddPlayer(conn, (short)RealConnectionsToServer, null);
        if (EvtOnClientConnect != null)
        {
            EvtOnClientConnect(conn, this);
        }
    }

    //---- Eventos de conexion Servidor
    public override void OnServerConnect(NetworkConnection conn)
    {
        // Counts every connection the server accepts, including a host's own local client.
        RealConnectionsToServer++;
        clientConnected = false;

        //--- Registra Eventos
        if (EvtOnServerConnect != null)
        {
            EvtOnServerConnect(conn, this);
        }
    }

    public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
    {
        // The two-argument overload is what Unity calls when the add-player request carries no
        // extra message, so only the lobby avatar can be built here.
        if (OnCreatePlayer != null)
        {
            OnCreatePlayer(conn, playerControllerId, this);
        }

        if (CreateOnLobbyPlayer)
        {
            // Crear una instancia de niño
            CreatePlayerInLobby(conn, playerControllerId, null);
        }
    }

    // Se da cuando el niño se conecta y crea en el servidor. Lo llama el hosting.
    public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader)
    {
        // Nothing is created while no prefabs are configured, and OnCreatePlayer is not raised
        // either.
        if (playerCharacterPrefabs.Count == 0)
        {
            return;
        }

        if (OnCreatePlayer != null)
        {
            OnCreatePlayer(conn, playerControllerId, this);
        }

        if (CreateOnLobbyPlayer)
        {
            // Crear una instancia de niño
            CreatePlayerInLobby(conn, playerControllerId, extraMessageReader); // conn->irregular,no es el del hosting      
        }
        else
        {
            // Crear niño real con coche
            CreatePlayerInGame(conn, playerControllerId, extraMessageReader);
        }
    }

    // Se da siempre cuando el niño se conecta y crea en el servidor.
    void CreatePlayerInLobby(NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader)
    {
        // Atrapar el mensaje
        if (extraMessageReader != null)
        {
            // The lobby message has no fields; reading it only consumes the extra data.
            extraMessageReader.ReadMessage<LobbySMS>();
        }

        // En el lobby siempre se crea NPC no carro
        // The lobby always uses the first prefab in the list, so index 0 must be the lobby avatar.
        GameObject userLobbyForClient = playerCharacterPrefabs[0];

        // The avatar is placed at the origin and parented under this manager before spawning, so
        // it is destroyed along with the manager.
        GameObject player = Instantiate(userLobbyForClient, Vector3.zero, Quaternion.identity);
        player.transform.parent = this.transform;
        NetworkServer.Spawn(player);
        // Causa el evento OnStartLocalPlayer en el cliente
        NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
        // Asocia conexiones con ID's de los niños-----------------------
        NetworkInstanceId netId = player.GetComponent<NetworkIdentity>().netId;
        if (!dictConnections.ContainsKey(netId))
        {
            dictConnections.Add(netId, conn);
        }
        else
        {
            dictConnections[netId] = conn;
        }
        // Hands the avatar the connection's id as worked out by MultiplayerSC.
        player.GetComponent<NetworkInLobbyPlayer>().CmdSendConnection(MultiplayerSC.GetIdFromNetworkConnection(conn));
    }

    public GameObject SearchPrefab(string name)
    {
        // Returns the first prefab whose name contains the given text, matching case-sensitively,
        // so list order decides ties: searching "Car1" finds "Car10" if that comes earlier.
        for (int i = 0; i < playerCharacterPrefabs.Count; i++)
        {
            if (playerCharacterPrefabs[i].name.Contains(name))
            {
                return playerCharacterPrefabs[i];
            }
        }
        return null;
    }

    void CreatePlayerInGame(NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader)
    {
        // ATRAPAMOS EL MENSJE
        if (extraMessageReader == null)
        {
            // With no extra message there is no SMS to read, so no game player is created.
            return;
        }
        var realMessage = extraMessageReader.ReadMessage<SMS>();

        // Both model indices are checked against GameDatabase before use; for example, with three
        // cars, CarModel 3 or -1 is rejected.
        if (realMessage == null || realMessage.Player == null ||
            !IsIndexInRange(GameDatabase.Singleton.Cars, realMessage.Player.CarModel) ||
            !IsIndexInRange(GameDatabase.Singleton.Players, realMessage.Player.PlayerModel))
        {
            Debug.LogWarning("Invalid player data received in CreatePlayerInGame.");
            return;
        }

        // Prefabs are matched by the file name of the database path, so "Cars/Buggy.prefab" is
        // looked up as "Buggy".
        String prefabNameCar = Path.GetFileNameWithoutExtension(GameDatabase.Singleton.Cars[realMessage.Player.CarModel].PrefabPath);
        String prefabNameModel = Path.GetFileNameWithoutExtension(GameDatabase.Singleton.Players[realMessage.Player.PlayerModel].PrefabPath);

        GameObject prefabCar = SearchPrefab(prefabNameCar);
        GameObject prefabModel = SearchPrefab(prefabNameModel);
        if (prefabCar == null || prefabModel == null)
        {
            Debug.LogWarning("Prefab not found in CreatePlayerInGame.");
            return;
        }

        // INSTANCIAMOS PREFAB
        GameObject gPrefabCar = Instantiate(prefabCar);
        GameObject gPrefabPlayer = Instantiate(prefabModel);

        NetworkIdentity IdentityCar = gPrefabCar.GetComponentInChildren<NetworkIdentity>();
        NetworkIdentity IdentityModel = gPrefabPlayer.GetComponentInChildren<NetworkIdentity>();

        SpawnInfo sInfo = new SpawnInfo();
        sInfo.sms = realMessage;
        sInfo.IdentityCar = IdentityCar;
        sInfo.IdentityModel = IdentityModel;

        // The car is parked far down the z axis at 10000 and the driver 5 units beyond it, away
        // from the play area until placed.
        gPrefabCar.transform.position = Vector3.forward * 10000;
        gPrefabPlayer.transform.position = gPrefabCar.transform.position + Vector3.forward * 5;

        // Each spawned car and driver pair is stored with its message so SendSpawnInfo can later
        // send the same data to clients; an entry goes only once its car is destroyed (its player
        // left), so the list otherwise keeps growing for the life of this manager.
        spawnInfo.Add(sInfo);


        AutomaticDriver driver = gPrefabCar.GetComponent<AutomaticDriver>();

        // Physics is frozen and both bodies are moved to the TransparentFX layer before spawning,
        // so the objects are already in that state when they spawn.
        driver.body.isKinematic = true;
        driver.body.useGravity = false;
        driver.body.gameObject.layer = LayerMask.NameToLayer("TransparentFX");

        RagdollMgr model = gPrefabPlayer.GetComponent<RagdollMgr>();
        model.Body.isKinematic = true;
        model.Body.useGravity = false;
        model.Body.gameObject.layer = LayerMask.NameToLayer("TransparentFX");

        // The car and the driver are both spawned, but only the car becomes the connection's
        // player object.
        NetworkServer.Spawn(gPrefabCar);
        NetworkServer.Spawn(gPrefabPlayer);
        // CAUSA EN CLIENTE EL EVENTO OnstartLocalPlayer
        NetworkServer.AddPlayerForConnection(conn, gPrefabCar, playerControllerId);

        Debug.Log(DateTime.Now + " Created new NetworkPlayer In Server:" + gPrefabCar.GetComponent<NetworkIdentity>().netId);
    }

    private static bool IsIndexInRange<T>(IEnumerable<T> items, int index)
    {
        // Count() walks the whole sequence when it is not a collection; an index is in range only
        // from 0 to one less than the count.
        return items != null && index >= 0 && index < items.Count();
    }

    public void SendSpawnInfo()
    {
        // Sends, through each car's NetworkPlayer, the stored message as JSON together with the
        // net ids of its car and driver; the cars destroyed meanwhile are dropped first.
        spawnInfo.RemoveAll(info => info.IdentityCar == null);
        // Each command is issued through the NetworkPlayer found on or under the car.
        for (int i = 0; i < spawnInfo.Count; i++)
        {
            NetworkPlayer pl = spawnInfo[i].IdentityCar.gameObject.GetComponentInChildren<NetworkPlayer>();
            pl.CmdSpawnPlayer(JsonUtility.ToJson(spawnInfo[i].sms), spawnInfo[i].IdentityCar.netId, spawnInfo[i].IdentityModel.netId);
        }
    }
    /// <summary>
    /// Sends a single pair's spawn data, like SendSpawnInfo does, but only after waiting four
    /// seconds.
    /// </summary>
    IEnumerator Wait(SMS sms, NetworkIdentity IdentityCar, NetworkIdentity IdentityModel)
    {
        yield return new WaitForSeconds(4.0f);
        NetworkPlayer pl = IdentityCar.gameObject.GetComponentInChildren<NetworkPlayer>();
        pl.CmdSpawnPlayer( JsonUtility.ToJson(sms), IdentityCar.netId , IdentityModel.netId);

    }

    private NetworkPlayer ServerPlayer;
    private ManagedCoroutine WaitToAllPlayers;
    public short GetNextIndex()
    {
        // The next controller id is the number of local players so far: with one local player
        // already added, this returns 1.
        return (short)ClientScene.localPlayers.Count;
    }

    void Update()
    {
        // GetRTT gives the client's round-trip time in milliseconds, written to the label every
        // frame while a client connection exists.
        if (ping != null && clientConnection != null && client != null)
            ping.text = client.GetRTT().ToString();
    }
}
