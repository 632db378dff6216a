using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// LAN discovery: a host broadcasts that it is there and listening clients hear it. The broadcasts
/// go between the peers of this process (no sockets): a server is listed while it broadcasts, and
/// a client hears every listed server once per broadcast interval, from its own Update.
/// Subclasses override OnReceivedBroadcast; they may declare Awake, OnEnable, OnDisable and
/// OnDestroy, which this class leaves to them.
/// </summary>
public class NetworkDiscoveryMine : MonoBehaviour
{
    /// <summary>
    /// The address a broadcast of this process comes from: this machine.
    /// </summary>
    const string LocalAddress = "127.0.0.1";

    static readonly List<NetworkDiscoveryMine> servers = new List<NetworkDiscoveryMine>();

    /// <summary>
    /// Milliseconds between two broadcasts of a server.
    /// </summary>
    public int broadcastInterval = 1000;
    public string broadcastData = "HELLO";

    string message;
    bool running;
    bool isClient;
    float nextBroadcast;

    /// <summary>
    /// Prepares the message that StartAsServer will broadcast: broadcastData as it is now.
    /// </summary>
    public bool Initialize()
    {
        message = broadcastData;
        return true;
    }

    public bool StartAsServer()
    {
        if (running)
            return false;
        running = true;
        servers.Add(this);
        return true;
    }

    public bool StartAsClient()
    {
        if (running)
            return false;
        running = true;
        isClient = true;
        nextBroadcast = Time.unscaledTime;
        return true;
    }

    public void StopBroadcast()
    {
        servers.Remove(this);
        running = false;
        isClient = false;
    }

    public virtual void OnReceivedBroadcast(string fromAddress, string data)
    {
    }

    void Update()
    {
        if (!isClient || Time.unscaledTime < nextBroadcast)
            return;
        nextBroadcast = Time.unscaledTime + broadcastInterval / 1000f;

        foreach (NetworkDiscoveryMine server in servers.ToArray())
        {
            OnReceivedBroadcast(LocalAddress, server.message);
        }
    }
}
