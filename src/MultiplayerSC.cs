/*
 * Runs the host side of the lobby. Start hosts on the discovery port and subscribes to the network
 * manager. Each connection adds a ScrollPlayerItem row keyed by address, connection ID and host
 * ID, and that key waits in NotReceivedInfo until SetInfo supplies the driver and car. The local
 * NetworkInLobbyPlayer, found in Update, carries every outgoing message: Call sends the player
 * list as JSON and the world and circuit every 0.25 s. UpdateIds renumbers rows after each change,
 * and OnPressStartGame copies each row into the player slot given by its number before sending the
 * game info.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// One lobby row in serializable form; GetListOfPlayers fills one per key, and JsonUtility turns
/// the list into the string sent by CmdSendUsers and CmdStartGame.
/// </summary>
[System.Serializable]
public class FullPlayerData
{
    /// <summary>
    /// The connection key from GetIdFromNetworkConnection, not the slot number.
    /// </summary>
    public string id;
    /// <summary>
    /// The row's displayed slot number as text, as written by UpdateIds.
    /// </summary>
    public string playerID;
    public string ip;
    public PlayerInfo data;
}

public class MultiplayerSC : UIScreen 
{
    public float SelectionSpeed = 10.0f;
    public float selectedSpeed = 10.0f;
    public Text SelectedWorld;
    public Text SelectedCircuit;
    public Toggle QuickRaceOrTournament;
    public Transform ScrollParent;
    public GameObject server;
    public Transform Selection;
    public GameObject ToInstantiate;
    public NetworkTransmitter sender;

    private LocalizationMgr localization;
    public Toggle GameMode;

    public Toggle Side;

    public Slider TimeSlider;
    public Transform Selected;

    //The Server Only
    private MyNetworkManager net;

    /// <summary>
    /// Update enables this only while the manager reports at least two real connections.
    /// </summary>
    public Button StartButton;

    public List<GameObject> RedLight;

    /// <summary>
    /// Keyed by GetIdFromNetworkConnection; each row holds IP, slot number, names and the received
    /// info.
    /// </summary>
    public Dictionary<string, ScrollPlayerItem> ConnectedPlayers = new Dictionary<string, ScrollPlayerItem>();

    private GameSetup setup;

    /// <summary>
    /// The local lobby player through which every Cmd call goes; it is null until GetServerPlayer
    /// finds it, and until then each send does nothing.
    /// </summary>
    private NetworkInLobbyPlayer ServerPlayer;
    
    /// <summary>
    /// Connection keys whose driver/car info has not arrived yet. Update asks each of them again
    /// every frame until SetInfo or RemovePlayer removes it.
    /// </summary>
    private List<string> NotReceivedInfo = new List<string>();

    protected override void Awake()
    {
        //this is security , to avoid our game crashing...
        if (string.IsNullOrEmpty(GameSetup.Singleton.data.GameInfo.SelectedWorld))
        {
           // Falls back to the first world, and below to that world's first level, so later
           // lookups start from non-empty keys.
           GameSetup.Singleton.data.GameInfo.SelectedWorld = GameDatabase.Singleton.WorldData[0].Name;
        }
        if (string.IsNullOrEmpty(GameSetup.Singleton.data.GameInfo.SelectedCircuit))
        {
            GameSetup.Singleton.data.GameInfo.SelectedCircuit = GameDatabase.Singleton.WorldData[0].levels[0].Name;
        }
        base.Awake();
    }
   public override void OnShowingEnter()
    {

        // Unknown world or circuit keys give an empty label instead of a failed lookup.
        if (GameDatabase.Singleton.WorldsDictionary.ContainsKey(GameSetup.Singleton.data.GameInfo.SelectedWorld))
        {
            this.SelectedWorld.text = LocalizationMgr.Singleton.GetLocalizatedKey(GameDatabase.Singleton.WorldsDictionary[GameSetup.Singleton.data.GameInfo.SelectedWorld].Name);
        }
        else
        {
            this.SelectedWorld.text = string.Empty;
        }
        if (GameDatabase.Singleton.CircuitsDictionary.ContainsKey(GameSetup.Singleton.data.GameInfo.SelectedCircuit))
        {
            // Same rule as MultiplayerClient.SetGameInfo: user circuits keep their raw name,
            // random circuits show "???", and others are localized.
            if (GameDatabase.Singleton.WorldsDictionary["User Circuits"].Name == GameSetup.Singleton.data.GameInfo.SelectedWorld)
            {
                this.SelectedCircuit.text = GameSetup.Singleton.data.GameInfo.SelectedCircuit;
            }
            else if (GameDatabase.Singleton.WorldsDictionary["Random Circuits"].Name == GameSetup.Singleton.data.GameInfo.SelectedWorld)
            {
                this.SelectedCircuit.text = "???";
            }
            else
            {
                this.SelectedCircuit.text = LocalizationMgr.Singleton.GetLocalizatedKey( GameDatabase.Singleton.CircuitsDictionary[GameSetup.Singleton.data.GameInfo.SelectedCircuit].Name);
            }
            
        }
        else
        {
            this.SelectedCircuit.text = string.Empty;

        }

        // Pushes the selection to clients at once instead of waiting for the next Call tick.
        SendGameInfo();
        base.OnShowingEnter();
    }

    /// <summary>
    /// Hides the circuit label's parent when the value is false and resends the selection.
    /// </summary>
    private void OnChangeValue(bool active)
    {
        this.SelectedCircuit.transform.parent.gameObject.SetActive(active);
        SendGameInfo();
    }

    protected override void Start()
    {
        base.Start();

        this.setup = GameObject.FindObjectOfType<GameSetup>();

        this.net = this.server.GetComponent<MyNetworkManager>();
        // Set before StartHost, so the host uses OverriddenNetworkDiscovery.port.
        this.net.networkPort = OverriddenNetworkDiscovery.port;
        this.net.StartHost();
        this.net.EvtOnServerConnect += new MyNetworkManager.ServerEvtConnection(Net_EvtOnServerConnect);
        this.net.OnCreatePlayer += new MyNetworkManager.ServerEvtCreation(Net_OnCreatePlayer);
        this.net.EvtOnServerDisconnect += new MyNetworkManager.ServerEvtConnection(Net_EvtOnServerDisconnect);
        this.net.EvtOnClientConnect += new MyNetworkManager.ServerEvtConnection(Net_EvtOnClientConnect);
        this.net.EvtOnClientDisconnect += new MyNetworkManager.ServerEvtConnection(Net_EvtOnClientDisconnect);
        this.net.EvtOnClientError += new MyNetworkManager.ServerEvtConnection(Net_EvtOnClientError);
        this.net.EvtOnDropConnection += new MyNetworkManager.ServerEvt(Net_EvtOnDropConnection);
        this.net.EvtOnServerError += new MyNetworkManager.ServerEvtConnection(Net_EvtOnServerError);
        this.net.EvtOnServerReady += new MyNetworkManager.ServerEvtConnection(Net_EvtOnServerReady);
        this.net.EvtOnStartClient += new MyNetworkManager.ServerEvtConnection(Net_EvtOnStartClient);
        this.net.EvtOnStartHost += new MyNetworkManager.ServerEvt(Net_EvtOnStartHost);

        this.localization = GameObject.FindObjectOfType<LocalizationMgr>();

        // Drops any pending Call, so only one 0.25 s chain runs.
        CancelInvoke();
        this.Call();
    }

    /// <summary>
    /// Updates an existing row only, and stores data on it for GetListOfPlayers and
    /// OnPressStartGame. For an unknown key it still clears the pending request, so Update stops
    /// asking.
    /// </summary>
    public void SetInfo(string playerID, PlayerInfo data)
    {
        if (this.ConnectedPlayers.ContainsKey(playerID))
        {
            this.ConnectedPlayers[playerID].PlayerName.text = GameDatabase.Singleton.Players[data.PlayerID].Name;
            this.ConnectedPlayers[playerID].CarName.text = GameDatabase.Singleton.Cars[data.CarID].Name;

            Sprite[] sprites = Resources.LoadAll<Sprite>("UI/Nueva/Race");
            foreach(Sprite s in sprites)
            {
                
                if(s.name == GameDatabase.Singleton.Players[data.PlayerID].sprite)
                {
                    this.ConnectedPlayers[playerID].image.overrideSprite = s;
                    break;
                }
            }
            this.ConnectedPlayers[playerID].info = data;
        }
        NotReceivedInfo.Remove(playerID);
        NotReceivedInfo.TrimExcess();
    }


    /// <summary>
    /// Re-arms itself through Invoke, so it repeats every 0.25 s from Start until cancelled.
    /// </summary>
    void Call()
    {
        SendInfoToClients();
        SendGameInfo();
        Invoke("Call", 0.25f);
    }


    void SendGameInfo()
    {
        if(this.ServerPlayer != null)
        {
            this.ServerPlayer.CmdSendGameData(GameSetup.Singleton.data.GameInfo.SelectedWorld, GameSetup.Singleton.data.GameInfo.SelectedCircuit);
        }
    }
    void SendInfoToClients()
    {
        if (this.ServerPlayer != null)
        {
           this.ServerPlayer.CmdSendUsers(JsonUtility.ToJson(GetListOfPlayers()));
        }
    }

    /// <summary>
    /// Builds one FullPlayerData per row in dictionary order. A row whose SetInfo has not run yet
    /// is still listed, with its info field as it stands.
    /// </summary>
    private ListOfFullPlayerData GetListOfPlayers()
    {
        
        ListOfFullPlayerData playerList = new ListOfFullPlayerData();
        foreach(string key in ConnectedPlayers.Keys)
        {
            string ip = this.ConnectedPlayers[key].Ip.text;

            FullPlayerData fullInfo = new FullPlayerData();
            fullInfo.id = key;
            fullInfo.playerID = ConnectedPlayers[key].PlayerID.text;
            fullInfo.ip = ip;
            fullInfo.data = ConnectedPlayers[key].info;
            
            playerList.list.Add(fullInfo);
            
        }

        return playerList;
    }

    /// <summary>
    /// The row gets only its IP here; its slot number comes from UpdateIds and its names from
    /// SetInfo. The key is queued even when the row already exists, so Update asks that connection
    /// for its info again.
    /// </summary>
    public void AddPlayer(string playerID, string ip)
    {
        NotReceivedInfo.Add(playerID);

        if (!this.ConnectedPlayers.ContainsKey(playerID))
        {
            GameObject go = Instantiate(ToInstantiate);
            ScrollPlayerItem scrollItem = go.GetComponent<ScrollPlayerItem>();
            scrollItem.Ip.text = ip;
            go.transform.parent = this.ScrollParent;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            this.ConnectedPlayers.Add(playerID, scrollItem);
        }
        StartCoroutine(UpdateIdsCoroutine());
        SendGameInfo();
    }

    public void RemovePlayer(string playerID)
    {
        
        if (this.ConnectedPlayers.ContainsKey(playerID))
        {
            // Besides dropping the row, removal tells clients to drop the key and resends the
            // selection; renumbering follows after the coroutine's wait.
            Destroy(this.ConnectedPlayers[playerID].gameObject);
            this.ConnectedPlayers.Remove(playerID);
        }
        NotReceivedInfo.Remove(playerID);

        StartCoroutine(UpdateIdsCoroutine());
        SendRemoveIdToClients(playerID);
        SendGameInfo();
    }
    private void SendRemoveIdToClients(string key)
    {
        if ( ServerPlayer != null)
        {
            this.ServerPlayer.CmdRemovePlayer(key);
        }
    }
    /// <summary>
    /// Waits for two frame ends so that a row passed to Destroy in RemovePlayer, which is only
    /// removed later in the frame, is no longer counted among the children.
    /// </summary>
    private IEnumerator UpdateIdsCoroutine()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        UpdateIds();
    }
    /// <summary>
    /// Numbers rows 1..n in hierarchy order. For example, after the second of rows 1, 2 and 3 is
    /// removed, the remaining two become 1 and 2. OnPressStartGame turns these numbers back into
    /// list indexes.
    /// </summary>
    private void UpdateIds()
    {
        ScrollPlayerItem[] items = ScrollParent.GetComponentsInChildren<ScrollPlayerItem>();
        for (int i = 0; i < items.Length; i++)
        {
            items[i].PlayerID.text = (i+1).ToString();
        }
    }
    

    /// <summary>
    /// This handler and the ones down to Net_EvtOnClientDisconnect only log. Connect events drive
    /// AddPlayer, and server disconnects drive RemovePlayer.
    /// </summary>
    private void Net_EvtOnStartHost(MyNetworkManager mgr)
    {
        Debug.Log("Net_EvtOnStartHost");
    }

    private void Net_EvtOnStartClient(NetworkConnection connection, MyNetworkManager mgr)
    {
        Debug.Log("Net_EvtOnStartClient :" + connection.address.ToString());
    }

    private void Net_EvtOnServerReady(NetworkConnection connection, MyNetworkManager mgr)
    {
        Debug.Log("Net_EvtOnServerReady :" + connection.address.ToString());
    }

    private void Net_EvtOnServerError(NetworkConnection connection, MyNetworkManager mgr)
    {
        Debug.Log("Net_EvtOnServerError :" + connection.address.ToString());
    }

    private void Net_EvtOnDropConnection(MyNetworkManager mgr)
    {
        Debug.Log("Net_EvtOnDropConnection ");
    }

    private void Net_EvtOnClientError(NetworkConnection connection, MyNetworkManager mgr)
    {
        Debug.Log("Net_EvtOnClientError :" + connection.address.ToString());
    }

    private void Net_EvtOnClientDisconnect(NetworkConnection connection, MyNetworkManager mgr)
    {
        Debug.Log("Net_EvtOnClientDisconnect :" + connection.address.ToString());
    }

    private void Net_EvtOnClientConnect(NetworkConnection connection, MyNetworkManager mgr)
    {
        Debug.Log("Net_EvtOnClientConnect :" + connection.address.ToString());
        string key = GetIdFromNetworkConnection(connection);
       AddPlayer(key, connection.address);
    }

    /// <summary>
    /// Joins address, connectionId and hostId with underscores; for example, address "host",
    /// connectionId 2 and hostId 1 give "host_2_1".
    /// </summary>
    public static string GetIdFromNetworkConnection(NetworkConnection connect)
    {
        return connect.address + "_" + connect.connectionId + "_" + connect.hostId;
    }


    private void Net_OnCreatePlayer(NetworkConnection connect, int playerId, MyNetworkManager mgr)
    {
      
    }

   
    /// <summary>
    /// This handler and Net_EvtOnClientConnect both call AddPlayer; a repeated key adds no second
    /// row.
    /// </summary>
    private void Net_EvtOnServerConnect(NetworkConnection connection, MyNetworkManager mgr)
    {
        string key = GetIdFromNetworkConnection(connection);
        AddPlayer(key, connection.address);
    }

    /// <summary>
    /// Scans NetworkServer.connections, whose entries can be null, and compares each one's built
    /// key.
    /// </summary>
    private bool ExistKeyInNetworkConnections(string key)
    {
        bool exist = false;
        for (int i = 0; i < NetworkServer.connections.Count; i++)
        {
            NetworkConnection connection = NetworkServer.connections[i];
            if (connection != null && GetIdFromNetworkConnection(connection) == key)
            {
                exist = true;
                break;
            }
        }
        return exist;
    }

    /// <summary>
    /// Returns the first key, in dictionary order, whose connection is gone from
    /// NetworkServer.connections, or null when all are present; keys containing "localServer" are
    /// never returned.
    /// </summary>
    private string GetFirstNotConnectedKey()
    {
        string res = null;
        foreach(string s in ConnectedPlayers.Keys)
        {
            if(s.Contains("localServer")) { continue; }
            if(!ExistKeyInNetworkConnections(s))
            {
                res = s;
                break;
            }
        }
        return res;
    }

    /// <summary>
    /// The lost row is found by comparing keys with the live connections rather than from the
    /// event's argument, and at most one row is removed per event.
    /// </summary>
    private void Net_EvtOnServerDisconnect(NetworkConnection connection, MyNetworkManager mgr)
    {
        string lostKey = GetFirstNotConnectedKey();
        if (!string.IsNullOrEmpty(lostKey))
        {
            RemovePlayer(lostKey);
        }
    }


    /// <summary>
    /// Removes every handler Start attached; each new delegate equals the one added because it
    /// wraps the same method on this instance.
    /// </summary>
    protected override void OnDestroy()
    {
        if (net != null)
        {
            this.net.EvtOnServerConnect -= new MyNetworkManager.ServerEvtConnection(Net_EvtOnServerConnect);
            this.net.OnCreatePlayer -= new MyNetworkManager.ServerEvtCreation(Net_OnCreatePlayer);
            this.net.EvtOnServerDisconnect -= new MyNetworkManager.ServerEvtConnection(Net_EvtOnServerDisconnect);
            this.net.EvtOnClientConnect -= new MyNetworkManager.ServerEvtConnection(Net_EvtOnClientConnect);
            this.net.EvtOnClientDisconnect -= new MyNetworkManager.ServerEvtConnection(Net_EvtOnClientDisconnect);
            this.net.EvtOnClientError -= new MyNetworkManager.ServerEvtConnection(Net_EvtOnClientError);
            this.net.EvtOnDropConnection -= new MyNetworkManager.ServerEvt(Net_EvtOnDropConnection);
            this.net.EvtOnServerError -= new MyNetworkManager.ServerEvtConnection(Net_EvtOnServerError);
            this.net.EvtOnServerReady -= new MyNetworkManager.ServerEvtConnection(Net_EvtOnServerReady);
            this.net.EvtOnStartClient -= new MyNetworkManager.ServerEvtConnection(Net_EvtOnStartClient);
            this.net.EvtOnStartHost -= new MyNetworkManager.ServerEvt(Net_EvtOnStartHost);
        }
        base.OnDestroy();
    }

    public void OnPressBack()
    {
        this.net.StopHost();
        Destroy(this.server);
        
        ScreenMgr.LoadScreen("Multiplayer_Selection");
    }

    protected override void Update()
    {
        base.Update();

        // For example, one connection leaves Start disabled and the red lights on; a second
        // connection enables Start and hides the lights.
        StartButton.interactable = this.net.RealConnectionsToServer >= 2;

        for(int i = 0; i< RedLight.Count; i++)
        {
            RedLight[i].SetActive(!StartButton.interactable);
        }
        if(ServerPlayer != null)
        {
            foreach(string key in NotReceivedInfo)
            {
                ServerPlayer.CmdSendMeYourInfo(key);
            }
        }
        // ServerPlayer is looked up after the sends, so a player found in this frame is first used
        // in the next one.
        GetServerPlayer();
    }

    /// <summary>
    /// Searches only while ServerPlayer is null; if several local players are found, the last one
    /// is kept.
    /// </summary>
    private void GetServerPlayer()
    {
        if (ServerPlayer == null)
        {
            NetworkInLobbyPlayer[] players = FindObjectsOfType<NetworkInLobbyPlayer>();
            foreach (NetworkInLobbyPlayer n in players)
            {
                if(n.isLocalPlayer)
                {
                    ServerPlayer = n;
                }
            }
        }
    }

    public void OnPressConfig()
    {

        // On selects QUICK_RACE and off selects TOURNAMENT_MODE, replacing the mode MainMenu set.
        if(this.QuickRaceOrTournament.isOn)
        {
            GameSetup.GameMode = GameSetup.GAME_MODE.QUICK_RACE;
        }
        else
        {
            GameSetup.GameMode = GameSetup.GAME_MODE.TOURNAMENT_MODE;
        }
        ScreenMgr.KeepAlive = this;
        ScreenMgr.LoadScreen("WorldSelection");
    }

    public void OnPressStartGame()
    {
        // Runs before the loop, which then overwrites the slots of connected rows.
        GameDatabase.SetRandomPlayers();
        
        List<Player> players = GameSetup.Singleton.data.GameInfo.players;
        foreach (string key in this.ConnectedPlayers.Keys)
        {
            // Slot numbers start at 1, so label "1" maps to index 0 and PLAYER_1, and label "2"
            // maps to index 1 and PLAYER_2; every index above 0 gets PLAYER_2.
            int index = (int.Parse(this.ConnectedPlayers[key].PlayerID.text) - 1);
            players[index].PlayerClass = index == 0 ? Player.PLAYER_CLASS.PLAYER_1 : Player.PLAYER_CLASS.PLAYER_2;

            players[index].CarModel = ConnectedPlayers[key].info.CarID;
            players[index].PlayerModel = ConnectedPlayers[key].info.PlayerID;
            players[index].paintData.Copy(ConnectedPlayers[key].info.paintData);
            players[index].damageData = ConnectedPlayers[key].info.damageData;
            
        }
        
        if (ServerPlayer)
        {
            // Sends the game info along with the same player-list JSON as CmdSendUsers in one
            // command.
            ServerPlayer.CmdStartGame(JsonUtility.ToJson(GameSetup.Singleton.data.GameInfo), JsonUtility.ToJson(GetListOfPlayers()));
        }
    }

    public void StartGame()
    {
        // Unparented first because DontDestroyOnLoad only applies to root objects; MainMenu.Start
        // destroys the MyNetworkManager when the menu returns.
        this.server.transform.parent = null;
        DontDestroyOnLoad(this.server);
        NetworkServer.SetAllClientsNotReady();

        OverriddenNetworkDiscovery o = GameObject.FindObjectOfType<OverriddenNetworkDiscovery>();
        if(o)
        {
            o.ignoreDisconection = true;
        }
    }
}
