/*
 * Finds and joins games over the local network, with one component acting as host broadcaster or
 * client listener depending on server. A server instance starts broadcasting when the network
 * manager starts a host, and asks UPnP for the external address. A client instance listens while
 * enabled, connects to the first broadcaster it hears, then disables itself; in IntranetMode it
 * re-enables to listen again after a disconnect. Started tracks whether discovery is initialized,
 * and autoswitchoff tells OnDisable that the component turned itself off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class OverriddenNetworkDiscovery : NetworkDiscoveryMine
{
    /// <summary>
    /// Shared port used both for the UPnP mapping query and as the game port a client connects to
    /// after hearing a broadcast.
    /// </summary>
    public static int port = 4325;
    public Text text;
    public string myPublicIp;
    LocalizationMgr localization;
    public List<GameObject> RedLight = new List<GameObject>();
    bool Started = false;
    MyNetworkManager net;
    public bool server = true;
    public bool IntranetMode = true;
    /// <summary>
    /// Set by the connect, disconnect and error handlers so that OnDisable, when it runs because of
    /// them, does not stop the client a second time or drop a fresh connection.
    /// </summary>
    bool autoswitchoff;

    public bool ignoreDisconection = false;

    void Awake()
    {
        localization = FindObjectOfType<LocalizationMgr>();
        net = FindObjectOfType<MyNetworkManager>();
        // The server and client roles subscribe to different manager events here; all of them are
        // removed in OnDestroy.
        if (net && server)
        {
            RefreshIp();
            net.EvtOnStartHost += Net_EvtOnStartHost;
            UPnP.NAT.OnInitialized += NAT_OnInitialized;
            UPnP.NAT.OnFailed += NAT_OnFailed;
            UPnP.NAT.Discover(this);
        }
        else if (net && !server)
        {
            net.EvtOnClientConnect += Net_EvtOnClientConnect;
            net.EvtOnClientDisconnect += Net_EvtOnClientDisconnect;
            net.EvtOnClientError += Net_EvtOnClientError;
        }
    }

    private void NAT_OnFailed()
    {
        Debug.Log("OnFailed");
        myPublicIp = localization.GetLocalizatedKey("NotAccesible");
        RefreshIp();
        // Both NAT callbacks unsubscribe both handlers, so only the first outcome, success or
        // failure, is handled.
        UPnP.NAT.OnInitialized -= NAT_OnInitialized;
        UPnP.NAT.OnFailed -= NAT_OnFailed;
    }
    private void NAT_OnInitialized()
    {
        string ip = string.Empty;

        // The public address is kept only when the router reports one; otherwise myPublicIp keeps
        // its earlier value.
        if (UPnP.NAT.GetExternalIP(ref ip))
        {
            myPublicIp = ip;
            RefreshIp();
        }
        UPnP.NAT.SpecificMapEntryResponse response = new UPnP.NAT.SpecificMapEntryResponse();
        UPnP.NAT.GetSpecificMapEntry(port, System.Net.Sockets.ProtocolType.Udp, ref response);
        
        StartCoroutine(TestPublicIp(myPublicIp, port));
        UPnP.NAT.OnInitialized -= NAT_OnInitialized;
        UPnP.NAT.OnFailed -= NAT_OnFailed;

    }

    private void Net_EvtOnStartClient(NetworkConnection connection, MyNetworkManager mgr)
    {
    }

    private void Net_EvtOnClientDisconnect(NetworkConnection connection, MyNetworkManager mgr)
    {
        ActiveLight(true);
        autoswitchoff = true;
        if (net.isNetworkActive && !ignoreDisconection)
        {
            net.StopClient();
        }
        if (IntranetMode)
        {
            if (Started)
            {
                StopBroadcast();
                Started = false;
            }
            // Re-enabling runs OnEnable, which initializes discovery again and listens for the
            // next broadcast; if the component was already enabled, OnEnable does not run.
            enabled = true;
        }
    }

    private void Net_EvtOnClientConnect(NetworkConnection connection, MyNetworkManager mgr)
    {
        if (!server)
        {
            ActiveLight(false);
            autoswitchoff = true;
            // Disabling runs OnDisable, which stops the broadcast listener, while the
            // autoswitchoff set just above keeps it from stopping the new client.
            enabled = false;
        }
    }

    private void ActiveLight(bool yes)
    {
        foreach (GameObject obj in RedLight)
        {
            if (obj != null)
            {
                obj.SetActive(yes);
            }
        }
    }

    private void Net_EvtOnClientError(NetworkConnection connection, MyNetworkManager mgr)
    {
        ActiveLight(true);
        autoswitchoff = true;
        if (net.isNetworkActive && !ignoreDisconection)
        {
            net.StopClient();
        }
    }
    private void Net_EvtOnServerDisconnect(NetworkConnection connection, MyNetworkManager mgr)
    {
        if (Started && server)
        {
            StopBroadcast();
        }
    }
    private void Net_EvtOnStartHost(MyNetworkManager mgr)
    {
        if (!Started)
        {
            // Started holds Initialize's result, and StartAsServer runs whether or not it
            // succeeded.
            Started = Initialize();
            
            StartAsServer();
        }
    }
    IEnumerator CheckPublicIP()
    {
        WWW www = new WWW("http://checkip.dyndns.org");
        yield return www;
        string ip = string.Empty;
        if (string.IsNullOrEmpty(www.error))
        {
            ip = www.text;
            // The address is taken as the text after the first colon in the response, up to the
            // next '<', so it may keep a leading space.
            ip = ip.Substring(ip.IndexOf(":") + 1);
            ip = ip.Substring(0, ip.IndexOf("<"));
            Debug.Log("MyIp:" + ip);
            myPublicIp = ip;
        }
        if (!string.IsNullOrEmpty(myPublicIp))
        {
            yield return StartCoroutine(TestPublicIp(myPublicIp, port));
        }
    }

    void RefreshIp()
    {
    }
    void OnDestroy()
    {
        UPnP.NAT.OnInitialized -= NAT_OnInitialized;
        UPnP.NAT.OnFailed -= NAT_OnFailed;
        if (net != null && net.isNetworkActive && !ignoreDisconection)
        {
            net.StopClient();
        }
        if (net != null)
        {
            net.EvtOnStartHost -= Net_EvtOnStartHost;
            net.EvtOnClientConnect -= Net_EvtOnClientConnect;
            net.EvtOnClientDisconnect -= Net_EvtOnClientDisconnect;
            net.EvtOnClientError -= Net_EvtOnClientError;
            net.EvtOnServerDisconnect -= Net_EvtOnServerDisconnect;
            net.EvtOnStartClient -= Net_EvtOnStartClient;
        }
        if (Started)
            StopBroadcast();
    }

    private void OnEnable()
    {
        autoswitchoff = false;
        if (!server)
        {
            ActiveLight(true);
            if (net != null && net.isNetworkActive && !ignoreDisconection)
            {
                net.StopClient();
            }
            if (!Started)
            {
                Started = Initialize();
                StartAsClient();
            }
            if (net)
            {
                net.EvtOnServerDisconnect += Net_EvtOnServerDisconnect;
                net.EvtOnStartClient += Net_EvtOnStartClient;
            }
        }
    }
    private void OnDisable()
    {
        if (Started)
        {
            StopBroadcast();
            Started = false;
            // The client is stopped here only when something outside this component disabled it.
            if (!autoswitchoff && net.isNetworkActive && !ignoreDisconection)
            {
                net.StopClient();
            }
        }
        autoswitchoff = false;
        if (net)
        {
            net.EvtOnServerDisconnect -= Net_EvtOnServerDisconnect;
            net.EvtOnStartClient -= Net_EvtOnStartClient;
        }
    }
    public override void OnReceivedBroadcast(string fromAddress, string data)
    {
        if (!server)
        {
            MyNetworkManager net = FindObjectOfType<MyNetworkManager>();
            if (net != null)
            {
                net.networkAddress = fromAddress;
                net.networkPort = port;
                // Starting only when the network is inactive means repeated broadcasts, or
                // broadcasts from a second host, do not restart an existing connection.
                if (!net.isNetworkActive)
                {
                    net.StartClient();
                }
            }
        }
    }
    IEnumerator TestPublicIp(string ip, int port)
    {
        yield return null;
    }
}
