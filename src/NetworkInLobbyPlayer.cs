/*
 * Relays lobby events between players: each Command runs on the server and at once rebroadcasts
 * its arguments as a ClientRpc, so every client's copy of this object applies the change. The
 * static SendMeInfo list and inCreator flag are shared by all instances in the process, so any
 * instance can queue an info request and whichever instance is the local player answers it. Info
 * requests run in this order: CmdSendMeYourInfo queues an id, the local player's Update replies
 * with CmdSendMyInfo, and the server-side RpcSendMyInfo stores the data. RpcStartGame parses the
 * game info, rebuilds the client's roster, marks player classes, starts the server or client and
 * loads the next scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.IO;

/// <summary>
/// Sends this behaviour's network traffic on channel 0 at a 0.1 second send interval.
/// </summary>
[NetworkSettings(channel = 0, sendInterval = 0.1f)]
public class NetworkInLobbyPlayer : NetworkBehaviour
{
    MyNetworkManager network;

    public string identifier;

    public bool HasToSendMyData;

    /// <summary>
    /// Holds the ids of pending info requests. RpcSendMeYourInto adds to it, and Update or
    /// RpcSendMyInfo removes entries once they are answered.
    /// </summary>
    public static List<string> SendMeInfo = new List<string>();

    /// <summary>
    /// Holds a reference to the same static list rather than a copy, so it always shows the shared
    /// queue.
    /// </summary>
    public List<string> SendmePublic = SendMeInfo;

    public bool InCreatorLocal;

    /// <summary>
    /// Set to true on every client by RpcServerInCreator. Each instance copies it into
    /// InCreatorLocal every frame.
    /// </summary>
    public static bool inCreator = false;

    public void Awake()
    {
        // If no manager is found, the object stays at the scene root.
        network = FindObjectOfType<MyNetworkManager>();
        if(network != null)
            transform.parent = network.transform;

        
    }

    [Command]
    public void CmdServerInCreator()
    {
        Debug.Log("In Creator Called");
        RpcServerInCreator();
    }

    [ClientRpc]
    public void RpcServerInCreator()
    {
        Debug.Log("RPC In Creator Called");
        inCreator = true;
    }

    [Command]
    public void CmdSendConnection(string myId)
    {
        RpcSendConnection(myId);
    }

    [ClientRpc]
    public void RpcSendConnection(string myId)
    {
        identifier = myId;
    }

    [Command]
    public void CmdStartGame(string info, string listDataJSon)
    {
        RpcStartGame(info, listDataJSon);
    }

    [ClientRpc]
    public void RpcStartGame(string info, string listDataJSon)
    {
        MultiplayerSC Server = FindObjectOfType<MultiplayerSC>();
        MultiplayerClient Client = FindObjectOfType<MultiplayerClient>();

        GameSetup.Singleton.data.GameInfo = JsonUtility.FromJson<GameInfo>(info);

        if (Client != null)
        {
            AddPlayersFromListDataJson(listDataJSon);
        }


        NetworkInLobbyPlayer myPlayer = null;

        NetworkInLobbyPlayer[] allPlayers = FindObjectsOfType<NetworkInLobbyPlayer>();

        foreach (NetworkInLobbyPlayer pl in allPlayers)
        {
            if (pl.isLocalPlayer)
            {
                myPlayer = pl;
                break;
            }
        }

        // Requires a local player among the lobby objects. Its identifier is the key used to look
        // up the local roster entry.
        string myId = myPlayer.identifier;

        // On the server, a "local" id is swapped for the first ConnectedPlayers key that also
        // contains "local", so the dictionary lookup below uses the server's own key.
        if (Server != null && myId.Contains("local"))
        {
            foreach (string key in Server.ConnectedPlayers.Keys)
            {
                if (key.Contains("local"))
                {
                    myId = key;
                    break;
                }
            }
        }


        Dictionary<string, ScrollPlayerItem> conPlayers;


        if (Client != null)
        {
            conPlayers = Client.ConnectedPlayers;
        }
        else
        {
            conPlayers = Server.ConnectedPlayers;
        }



        // myId must be a key of the chosen dictionary.
        ScrollPlayerItem myPlayerScroll = conPlayers[myId];

        // PlayerID text is one-based. For example, "3" selects players[2].
        int myIndex = int.Parse(myPlayerScroll.PlayerID.text) - 1;

        // Only slots with no class become network players. The local slot is then set to human
        // whatever class it had.
        for (int i = 0; i < GameSetup.Singleton.data.GameInfo.players.Count; i++)
        {
            if (GameSetup.Singleton.data.GameInfo.players[i].PlayerClass == Player.PLAYER_CLASS.NONE)
            {
                GameSetup.Singleton.data.GameInfo.players[i].PlayerClass = Player.PLAYER_CLASS.NET;
            }
        }

        GameSetup.Singleton.data.GameInfo.players[myIndex].PlayerClass = Player.PLAYER_CLASS.HUMAN;

        Debug.Log("Info Players:");

        for (int i = 0; i < GameSetup.Singleton.data.GameInfo.players.Count; i++)
        {
            Player player = GameSetup.Singleton.data.GameInfo.players[i];
            Debug.Log("Player:" + i + " PlayerClass:" + player.PlayerClass + " PlayerModel:" + player.PlayerModel + " CarModel:" + player.CarModel);
        }

        if (Server != null)
        {
            Server.StartGame();
        }

        if (Client != null)
        {
            Client.StartGame();
        }

        // Runs after the server or client has started, then loads the "Editor" scene.
        FindObjectOfType<LoadingScreen>().Load("Editor", true);
    }

    [Command]
    public void CmdSendGameData(string SelectedWorld, string SelectedCircuit)
    {
        RpcSendGameData(SelectedWorld, SelectedCircuit);
    }

    [ClientRpc]
    public void RpcSendGameData(string SelectedWorld, string SelectedCircuit)
    {
        MultiplayerClient Client = FindObjectOfType<MultiplayerClient>();
        if (Client != null)
        {
            Client.SetGameInfo(SelectedWorld, SelectedCircuit);
        }
    }

    [Command]
    public void CmdRemovePlayer(string id)
    {
        RpcRemovePlayer(id);
    }

    [ClientRpc]
    public void RpcRemovePlayer(string id)
    {
        MultiplayerClient Client = FindObjectOfType<MultiplayerClient>();
        if (Client != null)
        {
            Client.RemovePlayer(id);
        }
    }

    [Command]
    public void CmdSendMeYourInfo(string id)
    {
        RpcSendMeYourInto(id);
    }

    [ClientRpc]
    public void RpcSendMeYourInto(string id)
    {
        // Duplicate ids are ignored, so a repeated request is answered once.
        if (!SendMeInfo.Contains(id))
            SendMeInfo.Add(id);
    }

    [Command]
    public void CmdSendUsers(string listDataJSon)
    {
        RpcSendUsersr(listDataJSon);
    }

    [ClientRpc]
    public void RpcSendUsersr(string listDataJSon)
    {
        AddPlayersFromListDataJson(listDataJSon);
    }

    void AddPlayersFromListDataJson(string listDataJSon)
    {
        MultiplayerClient Client = FindObjectOfType<MultiplayerClient>();
        if (Client != null)
        {
            // Clears the existing roster first, so the JSON replaces it rather than merging with
            // it.
            Client.RemoveConnected();

            ListOfFullPlayerData data = JsonUtility.FromJson<ListOfFullPlayerData>(listDataJSon);

            for (int i = 0; i < data.list.Count; i++)
            {
                FullPlayerData playerData = data.list[i];

                // Entries whose ip contains "Server" take the client's known server address
                // instead.
                if (playerData.ip.Contains("Server"))
                {
                    playerData.ip = Client.net.client.serverIp;
                }

                Client.AddPlayer(playerData.id, playerData.playerID, playerData.ip, playerData.data);
            }
        }

    }

    [Command]
    public void CmdSendMyInfo(string id, PlayerInfo info)
    {
        RpcSendMyInfo(id, info);
    }

    [ClientRpc]
    public void RpcSendMyInfo(string id, PlayerInfo info)
    {
        MultiplayerSC server = FindObjectOfType<MultiplayerSC>();
        if (server != null)
        {
            // Runs only where a MultiplayerSC exists. It clears the pending request and then
            // stores the received info.
            SendMeInfo.Remove(id);
            server.SetInfo(id, info);
        }
    }

    void Update()
    {
        InCreatorLocal = inCreator;

        if (isLocalPlayer && !string.IsNullOrEmpty(identifier))
        {
            for (int i = 0; i < SendMeInfo.Count; i++)
            {
                // && binds tighter than ||, so an entry matches if it contains this identifier, or
                // if both it and the identifier contain "local". For example, identifier "local0"
                // matches queued "local1".
                if (SendMeInfo[i].Contains(identifier) || identifier.Contains("local") && SendMeInfo[i].Contains("local"))
                {
                    // The path combines the persistent data folder, the selected car's name and
                    // "Damage.json". If the file exists, its text is attached to PlayerData before
                    // sending.
                    string DamageDataPath = Application.persistentDataPath + "/" + GameDatabase.Singleton.Cars[GameSetup.Singleton.data.Settings.userData.PlayerData.CarID].Name + "/Damage.json";

                    if (File.Exists(DamageDataPath))
                    {
                        GameSetup.Singleton.data.Settings.userData.PlayerData.damageData = File.ReadAllText(DamageDataPath);
                    }

                    CmdSendMyInfo(SendMeInfo[i], GameSetup.Singleton.data.Settings.userData.PlayerData);
                    // Answers at most one request per frame. The break also stops the loop from
                    // indexing the list after the removal.
                    SendMeInfo.RemoveAt(i);
                    break;
                }
            }

        }


        if (isLocalPlayer)
        {
            // The name is rebuilt every frame, for example "LocalPlayer local Autorithy 5--->abc".
            name = "LocalPlayer ";
        }
        else
        {
            name = "RemotePlayer ";
        }

        if (localPlayerAuthority)
        {
            name += "local Autorithy";
        }
        else
        {
            name += "not local Autorithy";
        }


        name += " " + netId + "--->" + identifier;

    }
}
