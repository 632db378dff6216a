// Stand-in for UnityEngine.Networking.NetworkServer (UNet): the server side of this process, started by
// NetworkManager.StartHost. It keeps the connections (the host's own local one at index 0), gives spawned
// objects their netIds, adds player objects to connections and keeps the clients' ready state.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        static readonly List<NetworkConnection> connectionList = new List<NetworkConnection>();
        static readonly Dictionary<NetworkInstanceId, NetworkIdentity> objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();
        static uint nextNetId = 1;

        public static bool active { get; private set; }

        // Indexed by connection id; an entry is null once its client has gone.
        public static ReadOnlyCollection<NetworkConnection> connections { get; } = new ReadOnlyCollection<NetworkConnection>(connectionList);

        // The server side of the host's own client (address "localClient", connection id 0, host id -1).
        internal static NetworkConnection localConnection { get; private set; }

        internal static void Listen()
        {
            active = true;
        }

        internal static NetworkConnection AddLocalConnection()
        {
            localConnection = new NetworkConnection("localClient", 0, -1);
            if (connectionList.Count == 0) connectionList.Add(localConnection);
            else connectionList[0] = localConnection;
            return localConnection;
        }

        // Stops the server; the objects stay in the scene, no longer spawned.
        internal static void Shutdown()
        {
            active = false;
            localConnection = null;
            connectionList.Clear();
            objects.Clear();
        }

        public static void Spawn(GameObject obj)
        {
            if (!active)
            {
                Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server.");
                return;
            }
            var identity = obj == null ? null : obj.GetComponent<NetworkIdentity>();
            if (identity == null)
            {
                Debug.LogError("SpawnObject " + obj + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj);
                return;
            }
            if (identity.spawned && objects.ContainsKey(identity.netId)) return;
            identity.SetNetId(new NetworkInstanceId(nextNetId++));
            objects[identity.netId] = identity;
            // The host's own client has every object as soon as the server spawns it.
            if (NetworkClient.active && localConnection != null) ClientScene.Spawned(identity);
        }

        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            var identity = player == null ? null : player.GetComponent<NetworkIdentity>();
            if (conn == null || identity == null)
            {
                Debug.LogError("AddPlayerForConnection: " + (conn == null ? "no connection" : "player object has no NetworkIdentity"));
                return false;
            }
            if (playerControllerId < 0)
            {
                Debug.LogError("AddPlayerForConnection: playerControllerId of " + playerControllerId + " is negative");
                return false;
            }
            foreach (var pc in conn.playerControllers)
                if (pc.playerControllerId == playerControllerId && pc.gameObject != null)
                {
                    Debug.LogError("AddPlayerForConnection: playerControllerId of " + playerControllerId + " already in use.");
                    return false;
                }
            conn.playerControllers.RemoveAll(pc => pc.playerControllerId == playerControllerId);
            conn.playerControllers.Add(new PlayerController(playerControllerId, player));
            identity.connectionToClient = conn;
            SetClientReady(conn);
            Spawn(player);
            if (conn == localConnection)
            {
                identity.isLocalPlayer = true;
                ClientScene.SetLocalPlayer(playerControllerId, player);
            }
            return true;
        }

        public static void SetClientReady(NetworkConnection conn)
        {
            if (conn != null) conn.isReady = true;
        }

        public static void SetAllClientsNotReady()
        {
            foreach (var conn in connectionList)
                if (conn != null) conn.isReady = false;
        }

        // The server's part of a client leaving: its player objects go.
        internal static void DestroyPlayersForConnection(NetworkConnection conn)
        {
            foreach (var pc in conn.playerControllers)
                if (pc.gameObject != null) Object.Destroy(pc.gameObject);
            conn.playerControllers.Clear();
        }

        internal static void Forget(NetworkIdentity identity)
        {
            if (objects.TryGetValue(identity.netId, out var known) && ReferenceEquals(known, identity)) objects.Remove(identity.netId);
        }

        internal static void Reset()
        {
            Shutdown();
            nextNetId = 1;
        }
    }
}
