/*
 * Shows the lobby as seen by a joining player: a scroll list of ScrollPlayerItem rows keyed by an
 * ID string, plus the chosen world and circuit. AddPlayer adds rows and RemovePlayer drops them
 * one at a time. RemoveConnected drops them all whenever the client or server side reports a
 * disconnect, and the red lights are switched back on at the same time. Start enables discovery on
 * this object and subscribes to the network manager; OnDestroy unsubscribes. StartGame keeps the
 * network manager alive across the scene change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class MultiplayerClient : UIScreen 
{   
    public Text SelectedWorld;
    public Text SelectedCircuit;
    public Toggle QuickRaceOrTournament;
    public Transform ScrollParent;

    public GameObject ToInstantiate;

    /// <summary>
    /// Keyed by the ID passed to AddPlayer; each value is the row's component, and its GameObject
    /// is destroyed when the key is removed.
    /// </summary>
    public Dictionary<string, ScrollPlayerItem> ConnectedPlayers = new Dictionary<string, ScrollPlayerItem>();

    private LocalizationMgr localization;

    public MyNetworkManager net;

    public OverriddenNetworkDiscovery discovery;

    /// <summary>
    /// Indicator objects switched by ActiveLight; null entries are skipped.
    /// </summary>
    public List<GameObject> RedButton = new List<GameObject>();

    /// <summary>
    /// Server and client disconnects are handled alike: the lights go back on and every row is
    /// cleared.
    /// </summary>
    private void Net_EvtOnServerDisconnect(NetworkConnection connection, MyNetworkManager mgr)
    {
        ActiveLight(true);
        RemoveConnected();
    }
    /// <summary>
    /// The parameters mirror the fields of FullPlayerData (id, playerID, ip, data). A known ID is
    /// ignored, so an existing row is never refreshed here.
    /// </summary>
    public void AddPlayer(string ID, string playerId, string ip, PlayerInfo data)
    {
        if (!this.ConnectedPlayers.ContainsKey(ID))
        {
            GameObject go = Instantiate(ToInstantiate);
            ScrollPlayerItem scrollItem = go.GetComponent<ScrollPlayerItem>();
            scrollItem.Ip.text = ip;
            scrollItem.PlayerID.text = playerId;

            scrollItem.PlayerName.text = GameDatabase.Singleton.Players[data.PlayerID].Name;
            scrollItem.CarName.text = GameDatabase.Singleton.Cars[data.CarID].Name;

            // Picks the sprite whose name equals the driver's sprite field; if none matches, the
            // row keeps its default image.
            Sprite[] sprites = Resources.LoadAll<Sprite>("UI/Nueva/Race");
            foreach (Sprite s in sprites)
            {

                if (s.name == GameDatabase.Singleton.Players[data.PlayerID].sprite)
                {
                    scrollItem.image.overrideSprite = s;
                    break;
                }
            }
            // Local position, rotation and scale are reset after parenting, so the row sits at the
            // scroll parent's origin with unit scale.
            go.transform.parent = this.ScrollParent;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            this.ConnectedPlayers.Add(ID, scrollItem);
        }

    }
    public void SetGameInfo(string world, string circuit)
    {
        SelectedWorld.text = LocalizationMgr.Singleton.GetLocalizatedKey(world);
        // User circuits show the raw circuit name, random circuits hide it as "???", and other
        // worlds show the localized circuit key.
        if (GameDatabase.Singleton.WorldsDictionary["User Circuits"].Name == world)
        {
            SelectedCircuit.text = circuit;
        }
        else if (GameDatabase.Singleton.WorldsDictionary["Random Circuits"].Name == world)
        {
            SelectedCircuit.text = "???";
        }
        else
        {
            SelectedCircuit.text = LocalizationMgr.Singleton.GetLocalizatedKey(circuit);
        }

    }
    public void RemovePlayer(string playerID)
    {
        if (this.ConnectedPlayers.ContainsKey(playerID))
        {
            Destroy(this.ConnectedPlayers[playerID].gameObject);
            this.ConnectedPlayers.Remove(playerID);
        }

    }
    public void RemoveConnected()
    {
        // Clear runs after the loop because removing keys while enumerating the dictionary throws
        // InvalidOperationException.
        foreach (string s in this.ConnectedPlayers.Keys)
        {
            Destroy(this.ConnectedPlayers[s].gameObject);
        }
        this.ConnectedPlayers.Clear();
    }
    
    protected override void Start()
    {
        base.Start();

        // SetStateAutomatic uses this component, so it is fetched before that call.
        this.discovery = this.GetComponent<OverriddenNetworkDiscovery>();

        this.localization = GameObject.FindObjectOfType<LocalizationMgr>();

        SetStateAutomatic();
        net.StartClient();
        net.StopClient();
        net.EvtOnClientConnect += new MyNetworkManager.ServerEvtConnection(Net_EvtOnClientConnect);
        net.EvtOnClientDisconnect += new MyNetworkManager.ServerEvtConnection(Net_EvtOnClientDisconnect);
        net.EvtOnServerDisconnect += new MyNetworkManager.ServerEvtConnection(Net_EvtOnServerDisconnect);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if(net != null)
        {
            net.EvtOnServerDisconnect -= new MyNetworkManager.ServerEvtConnection(Net_EvtOnServerDisconnect);
            net.EvtOnClientConnect -= new MyNetworkManager.ServerEvtConnection(Net_EvtOnClientConnect);
            net.EvtOnClientDisconnect -= new MyNetworkManager.ServerEvtConnection(Net_EvtOnClientDisconnect);
            
        }
    }
    private void ActiveLight(bool yes)
    {
        foreach (GameObject a in RedButton)
        {
            if (a != null)
            {
                a.SetActive(yes);
            }
        }
    }
    private void Net_EvtOnClientDisconnect(NetworkConnection connection, MyNetworkManager mgr)
    {
        ActiveLight(true);
        RemoveConnected();
    }
    private void Net_EvtOnClientConnect(NetworkConnection connection, MyNetworkManager mgr)
    {
    
    }

    private void SetStateAutomatic()
    {

        this.net.EvtOnStartClient -= new MyNetworkManager.ServerEvtConnection(Net_EvtOnStartClient);
        this.discovery.enabled = true;

        this.discovery.IntranetMode = true;
        ActiveLight(true);
    }

    public void OnPressBack()
    {
        Destroy(this.net.gameObject);

        ScreenMgr.LoadScreen("Multiplayer_Selection");
    }

    private void Net_EvtOnStartClient(NetworkConnection connection, MyNetworkManager mgr)
    {
        this.net.EvtOnStartClient -= new MyNetworkManager.ServerEvtConnection(Net_EvtOnStartClient);
    }

    public void StartGame()
    {
        // DontDestroyOnLoad only applies to root objects, so the manager is unparented first;
        // MainMenu.Start destroys it when the menu loads again.
        net.transform.parent = null;
        DontDestroyOnLoad(net.gameObject);
        
        
        OverriddenNetworkDiscovery o = GameObject.FindObjectOfType<OverriddenNetworkDiscovery>();
        if(o)
        {
            // The flag goes on whichever discovery component FindObjectOfType returns, which need
            // not be the one on this object.
            o.ignoreDisconection = true;
        }
    }

}
