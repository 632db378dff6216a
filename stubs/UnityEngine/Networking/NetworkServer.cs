// Stand-in for UnityEngine.Networking.NetworkServer (UNet): the server side of this process, started by
// NetworkManager.StartHost. It listens on the manager's port for clients (TCP), keeps the connections (the host's
// own local one at index 0, then each client by its connection id), gives spawned objects their netIds and sends
// them to the ready clients, adds player objects to connections, keeps the clients' ready state, runs the
// Commands that clients send and sends ClientRpcs. Each frame it takes in new clients and their messages.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        static readonly List<NetworkConnection> connectionList = new List<NetworkConnection>();
        static readonly Dictionary<NetworkInstanceId, NetworkIdentity> objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();
        static uint nextNetId = 1;
        static Socket listener;

        public static bool active { get; private set; }

        // Indexed by connection id; an entry is null once its client has gone.
        public static ReadOnlyCollection<NetworkConnection> connections { get; } = new ReadOnlyCollection<NetworkConnection>(connectionList);

        // The server side of the host's own client (address "localClient", connection id 0, host id -1).
        internal static NetworkConnection localConnection { get; private set; }

        internal static bool Listen(int port)
        {
            try
            {
                listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // A port that an earlier server of this machine used can be listened on again at once.
                if (!OperatingSystem.IsWindows()) listener.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                listener.Bind(new IPEndPoint(IPAddress.Any, port));
                listener.Listen(16);
                listener.Blocking = false;
            }
            catch (SocketException e)
            {
                Debug.LogError("StartServer listen failed on port " + port + ": " + e.Message);
                listener.Close();
                listener = null;
                return false;
            }
            active = true;
            return true;
        }

        internal static NetworkConnection AddLocalConnection()
        {
            localConnection = new NetworkConnection("localClient", 0, -1);
            if (connectionList.Count == 0) connectionList.Add(localConnection);
            else connectionList[0] = localConnection;
            return localConnection;
        }

        // Stops the server: the clients are let go; the objects stay in the scene, no longer spawned.
        internal static void Shutdown()
        {
            active = false;
            listener?.Close();
            listener = null;
            foreach (var conn in connectionList)
                if (conn != null && conn.link != null) conn.link.Close();
            localConnection = null;
            connectionList.Clear();
            objects.Clear();
        }

        // Once a frame: new clients connect, and the messages of each client are handled in order.
        internal static void Pump(NetworkManager manager)
        {
            while (active && listener.Poll(0, SelectMode.SelectRead))
            {
                Socket socket;
                try { socket = listener.Accept(); }
                catch (SocketException) { break; }
                var link = Link.Accepted(socket);
                var conn = new NetworkConnection(link.RemoteAddress, connectionList.Count, 0) { link = link };
                connectionList.Add(conn);
                Wire.Guard(() => manager.OnServerConnect(conn));
            }
            foreach (var conn in connectionList.ToArray())
            {
                if (!active) return;
                if (conn == null || conn.link == null) continue;
                foreach (var message in conn.link.Receive())
                    if (active && connectionList.Contains(conn)) Wire.Guard(() => Handle(manager, conn, message));
                if (conn.link.Closed && connectionList.Contains(conn))
                {
                    connectionList[conn.connectionId] = null;
                    Wire.Guard(() => manager.OnServerDisconnect(conn));
                }
            }
        }

        static void Handle(NetworkManager manager, NetworkConnection conn, byte[] message)
        {
            using var r = Wire.Reader(message);
            switch (r.ReadByte())
            {
                case Wire.Ready:
                    if (!conn.isReady) manager.OnServerReady(conn);
                    break;
                case Wire.AddPlayer:
                    short playerControllerId = r.ReadInt16();
                    int length = r.ReadInt32();
                    if (length < 0) manager.OnServerAddPlayer(conn, playerControllerId);
                    else manager.OnServerAddPlayer(conn, playerControllerId, new NetworkReader(r.ReadBytes(length)));
                    break;
                case Wire.Command:
                    Wire.Dispatch(r, Find, behaviour =>
                    {
                        var owner = behaviour.GetComponent<NetworkIdentity>().connectionToClient;
                        if (owner != conn) Debug.LogWarning("Command for object without authority from connection " + conn.connectionId + ": " + behaviour.name);
                        return owner == conn;
                    });
                    break;
                case Wire.Ping:
                    long stamp = r.ReadInt64();
                    conn.link.Send(Wire.Message(Wire.Pong, w => w.Write(stamp)));
                    break;
            }
        }

        static NetworkIdentity Find(NetworkInstanceId netId)
        {
            return objects.TryGetValue(netId, out var identity) && identity != null ? identity : null;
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
            foreach (var conn in connectionList)
                if (conn != null && conn.link != null && conn.isReady) SendSpawn(conn, identity);
        }

        // The object goes to a client: netId, prefab, pose, and the player slot when it is that client's player.
        static void SendSpawn(NetworkConnection conn, NetworkIdentity identity)
        {
            if (!conn.visible.Add(identity.netId)) return;
            var player = identity.connectionToClient == conn ? conn.playerControllers.FirstOrDefault(pc => pc.gameObject == identity.gameObject) : null;
            var t = identity.transform;
            conn.link.Send(Wire.Message(Wire.Spawn, w =>
            {
                w.Write(identity.netId.Value);
                w.Write(identity.assetId ?? "");
                Wire.Write(w, t.position);
                Wire.Write(w, t.rotation);
                w.Write(player != null ? player.playerControllerId : (short)-1);
            }));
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
            else if (conn.link != null)
            {
                // Sent again, now as that client's player.
                conn.visible.Remove(identity.netId);
                SendSpawn(conn, identity);
            }
            return true;
        }

        // The client is ready: it gets every spawned object it does not have yet.
        public static void SetClientReady(NetworkConnection conn)
        {
            if (conn == null || conn.isReady) return;
            conn.isReady = true;
            if (conn.link == null) return;
            foreach (var identity in objects.Values.ToArray())
                if (identity != null) SendSpawn(conn, identity);
        }

        // Across a scene change: no client gets anything until it is ready again, and then it gets every object again.
        public static void SetAllClientsNotReady()
        {
            foreach (var conn in connectionList)
            {
                if (conn == null) continue;
                conn.isReady = false;
                conn.visible.Clear();
                conn.link?.Send(Wire.Message(Wire.NotReady, null));
            }
        }

        // A ClientRpc: to every ready client that has the object; the host's own client gets it on its next update.
        internal static void SendRpc(NetworkBehaviour behaviour, MethodInfo method, object[] args)
        {
            var netId = behaviour.netId;
            if (Find(netId) == null)
            {
                Debug.LogWarning("ClientRpc " + method.Name + " called on " + behaviour.name + ", which is not spawned.");
                return;
            }
            byte[] message = Wire.Call(Wire.Rpc, behaviour, method, args);
            foreach (var conn in connectionList)
            {
                if (conn == null || !conn.isReady) continue;
                if (conn == localConnection) NetworkManager.current?.client?.Queue(message);
                else if (conn.visible.Contains(netId)) conn.link.Send(message);
            }
        }

        // The server's part of a client leaving: its player objects go, on the server and on every other client.
        internal static void DestroyPlayersForConnection(NetworkConnection conn)
        {
            foreach (var pc in conn.playerControllers)
            {
                if (pc.gameObject == null) continue;
                var netId = pc.gameObject.GetComponent<NetworkIdentity>().netId;
                foreach (var other in connectionList)
                    if (other != null && other != conn && other.link != null && other.visible.Remove(netId))
                        other.link.Send(Wire.Message(Wire.Destroy, w => w.Write(netId.Value)));
                Object.Destroy(pc.gameObject);
            }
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
