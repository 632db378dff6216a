// Stand-in for UnityEngine.Networking.NetworkManager (UNet): starts and stops the host or a client and raises
// the callbacks a subclass overrides. StartHost, in order: OnStartHost; the server listens on networkPort
// (isNetworkActive); OnServerConnect with the server side of the host's own client ("localClient", 0, -1);
// OnStartClient; then, on a later frame, OnClientConnect with the client side ("localServer", 0, -1). StartClient
// raises OnStartClient and dials networkAddress on networkPort; once connected the client gets OnClientConnect and
// the server OnServerConnect (a remote client's address is its IP), and when either end goes the other gets
// OnServerDisconnect or OnClientDisconnect. The network is pumped once a frame, before the scripts' updates.
using System.Collections;

namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        public int networkPort = 7777;
        public string networkAddress = "localhost";

        // The manager whose server or client is running (the host's OnServerAddPlayer goes to it).
        internal static NetworkManager current;

        Coroutine connecting;

        public bool isNetworkActive { get; private set; }

        public NetworkClient client { get; private set; }

        public NetworkClient StartHost()
        {
            if (NetworkServer.active || client != null)
            {
                Debug.LogError("StartHost: the network is already running");
                return null;
            }
            current = this;
            OnStartHost();
            if (!NetworkServer.Listen(networkPort)) return null;
            isNetworkActive = true;
            OnServerConnect(NetworkServer.AddLocalConnection());

            client = new NetworkClient(networkAddress, new NetworkConnection("localServer", 0, -1));
            NetworkClient.active = true;
            OnStartClient(client);
            connecting = StartCoroutine(ConnectLocalClient(client));
            return client;
        }

        // The host's own client connects on the frame after StartHost.
        IEnumerator ConnectLocalClient(NetworkClient localClient)
        {
            int startFrame = Time.frameCount;
            while (Time.frameCount == startFrame) yield return null;
            connecting = null;
            if (client == localClient) OnClientConnect(localClient.connection);
        }

        public NetworkClient StartClient()
        {
            if (client != null)
            {
                Debug.LogError("StartClient: a client is already running");
                return client;
            }
            current = this;
            client = new NetworkClient(networkAddress, networkPort);
            NetworkClient.active = true;
            isNetworkActive = true;
            OnStartClient(client);
            return client;
        }

        public void StopHost()
        {
            if (!NetworkServer.active && client == null && !isNetworkActive) return;
            OnStopHost();
            StopServer();
            StopClient();
        }

        public void StopServer()
        {
            if (!NetworkServer.active) return;
            OnStopServer();
            NetworkServer.Shutdown();
            isNetworkActive = false;
        }

        public void StopClient()
        {
            if (connecting != null)
            {
                StopCoroutine(connecting);
                connecting = null;
            }
            if (client != null)
            {
                bool remote = client.link != null;
                client.link?.Close();
                client = null;
                NetworkClient.active = false;
                ClientScene.Shutdown(remote);
            }
            isNetworkActive = false;
            if (!NetworkServer.active && current == this) current = null;
        }

        // The player loop's network step: the running server takes in clients and their messages, then the client
        // handles the server's.
        internal static void Pump()
        {
            var manager = current;
            if (manager == null) return;
            if (NetworkServer.active) NetworkServer.Pump(manager);
            manager.client?.Pump(manager);
        }

        // ---- server callbacks ----

        public virtual void OnStartHost() { }

        public virtual void OnServerConnect(NetworkConnection conn) { }

        public virtual void OnServerReady(NetworkConnection conn)
        {
            NetworkServer.SetClientReady(conn);
        }

        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId) { }

        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader) { }

        public virtual void OnServerRemovePlayer(NetworkConnection conn, PlayerController player)
        {
            conn.playerControllers.Remove(player);
            if (player.gameObject != null) Destroy(player.gameObject);
        }

        public virtual void OnServerDisconnect(NetworkConnection conn)
        {
            NetworkServer.DestroyPlayersForConnection(conn);
        }

        public virtual void OnServerError(NetworkConnection conn, int errorCode) { }

        public virtual void OnServerSceneChanged(string sceneName) { }

        public virtual void OnStopHost() { }

        public virtual void OnStopServer() { }

        // ---- client callbacks ----

        public virtual void OnStartClient(NetworkClient client) { }

        public virtual void OnClientConnect(NetworkConnection conn) { }

        public virtual void OnClientDisconnect(NetworkConnection conn)
        {
            StopClient();
        }

        public virtual void OnClientError(NetworkConnection conn, int errorCode) { }

        public virtual void OnClientSceneChanged(NetworkConnection conn) { }

        public virtual void OnDropConnection(bool success, string extendedInfo) { }
    }
}
