using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

/// <summary>
/// LAN discovery: a host broadcasts that it is there and listening clients hear it. A server sends
/// the data it was initialized with over UDP to BroadcastAddress on broadcastPort, once per
/// broadcast interval; a client listens on broadcastPort and, from its own Update, hears every
/// broadcast that has arrived with the address it came from (the host to join).
/// Subclasses override OnReceivedBroadcast; they may declare Awake, OnEnable, OnDisable and
/// OnDestroy, which this class leaves to them.
/// </summary>
public class NetworkDiscoveryMine : MonoBehaviour
{
    /// <summary>
    /// Where servers send their broadcasts: every machine of the LAN. The host may point it at
    /// this machine only.
    /// </summary>
    public static IPAddress BroadcastAddress = IPAddress.Broadcast;

    public int broadcastPort = 47777;
    /// <summary>
    /// Milliseconds between two broadcasts of a server.
    /// </summary>
    public int broadcastInterval = 1000;
    public string broadcastData = "HELLO";

    byte[] message;
    UdpClient socket;
    bool isServer;
    float nextBroadcast;

    /// <summary>
    /// Prepares the message that StartAsServer will broadcast: broadcastData as it is now.
    /// </summary>
    public bool Initialize()
    {
        message = Encoding.UTF8.GetBytes(broadcastData);
        return true;
    }

    public bool StartAsServer()
    {
        if (socket != null)
            return false;
        socket = new UdpClient(AddressFamily.InterNetwork);
        socket.EnableBroadcast = true;
        isServer = true;
        nextBroadcast = Time.unscaledTime;
        return true;
    }

    public bool StartAsClient()
    {
        if (socket != null)
            return false;
        try
        {
            socket = new UdpClient(new IPEndPoint(IPAddress.Any, broadcastPort));
        }
        catch (SocketException e)
        {
            Debug.LogError("NetworkDiscovery: cannot listen on port " + broadcastPort + ": " + e.Message);
            return false;
        }
        return true;
    }

    public void StopBroadcast()
    {
        if (socket != null)
            socket.Close();
        socket = null;
        isServer = false;
    }

    public virtual void OnReceivedBroadcast(string fromAddress, string data)
    {
    }

    void Update()
    {
        if (socket == null)
            return;
        if (isServer)
        {
            if (Time.unscaledTime < nextBroadcast)
                return;
            nextBroadcast = Time.unscaledTime + broadcastInterval / 1000f;
            try
            {
                socket.Send(message, message.Length, new IPEndPoint(BroadcastAddress, broadcastPort));
            }
            catch (SocketException e)
            {
                Debug.LogWarning("NetworkDiscovery: broadcast failed: " + e.Message);
            }
            return;
        }
        // Hearing a host may stop the listening (the client connects), so the socket is checked each time.
        while (socket != null && socket.Available > 0)
        {
            IPEndPoint from = null;
            byte[] data = socket.Receive(ref from);
            OnReceivedBroadcast(from.Address.ToString(), Encoding.UTF8.GetString(data));
        }
    }
}
