// Stand-in for UnityEngine.Networking.NetworkClient (UNet): the client that a NetworkManager starts. A host's
// local client has its connection from the start and gets the server's ClientRpcs from a queue, on its next
// update. A client started with StartClient dials serverIp on the manager's port (TCP); once connected it has its
// connection (address serverIp, connection id 1, host id 0) and handles the server's messages once a frame; it
// measures the round trip to the server every second.
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine.Networking
{
    public class NetworkClient
    {
        public static bool active { get; internal set; }

        public NetworkConnection connection { get; internal set; }

        public string serverIp { get; private set; }

        readonly NetworkConnection remote;
        internal readonly Link link;
        readonly Queue<byte[]> fromLocalServer = new Queue<byte[]>();
        bool lost;
        int rtt;
        float nextPing;

        internal NetworkClient(string serverIp, NetworkConnection connection)
        {
            this.serverIp = serverIp;
            this.connection = connection;
        }

        internal NetworkClient(string serverIp, int port)
        {
            this.serverIp = serverIp;
            remote = new NetworkConnection(serverIp, 1, 0);
            link = Link.Connect(serverIp, port);
        }

        // Round-trip time to the server in milliseconds (the host's own client: none).
        public int GetRTT() { return rtt; }

        internal void Send(byte[] message) { link?.Send(message); }

        internal void Queue(byte[] message) { fromLocalServer.Enqueue(message); }

        internal void Answered(long stamp) { rtt = (int)((Stopwatch.GetTimestamp() - stamp) * 1000 / Stopwatch.Frequency); }

        // Once a frame: the connect completes (OnClientConnect), the server's messages are handled, and a link that
        // is lost, or a connect that failed, ends in OnClientDisconnect.
        internal void Pump(NetworkManager manager)
        {
            if (link == null)
            {
                for (int n = fromLocalServer.Count; n > 0 && manager.client == this; n--) 
                {
                    var queued = fromLocalServer.Dequeue();
                    Wire.Guard(() => ClientScene.Handle(this, queued));
                }
                return;
            }
            if (link.ConnectCompleted())
            {
                connection = remote;
                Wire.Guard(() => manager.OnClientConnect(connection));
            }
            if (connection != null && manager.client == this)
            {
                if (Time.unscaledTime >= nextPing)
                {
                    nextPing = Time.unscaledTime + 1f;
                    long stamp = Stopwatch.GetTimestamp();
                    Send(Wire.Message(Wire.Ping, w => w.Write(stamp)));
                }
                foreach (var message in link.Receive())
                    if (manager.client == this) Wire.Guard(() => ClientScene.Handle(this, message));
            }
            if (link.Closed && !lost && manager.client == this)
            {
                lost = true;
                Wire.Guard(() => manager.OnClientDisconnect(remote));
            }
        }
    }
}
