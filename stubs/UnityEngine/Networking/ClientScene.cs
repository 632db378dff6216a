// Stand-in for UnityEngine.Networking.ClientScene (UNet): the client side of this process. It registers the
// prefabs the client can spawn, asks the server for players (the host's own requests reach the NetworkManager's
// OnServerAddPlayer at once; a remote client sends them, ready first), is made ready again after a scene change,
// keeps the local player slots, finds spawned objects by netId, and handles what the server sends: objects spawned
// from their registered prefab (and which of them are this client's players), objects destroyed, ClientRpcs, and the
// not-ready of a scene change.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Networking
{
    public static class ClientScene
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<NetworkInstanceId, NetworkIdentity> objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();
        public static bool ready { get; private set; }

        public static List<PlayerController> localPlayers { get; } = new List<PlayerController>();

        public static void RegisterPrefab(GameObject prefab)
        {
            if (prefab == null)
            {
                Debug.LogError("Could not register prefab: it is null");
                return;
            }
            var identity = prefab.GetComponent<NetworkIdentity>();
            if (identity == null)
            {
                Debug.LogError("Could not register '" + prefab.name + "' since it contains no NetworkIdentity component");
                return;
            }
            if (string.IsNullOrEmpty(identity.assetId)) identity.assetId = prefab.name;
            prefabs[identity.assetId] = prefab;
        }

        // Asks the server for a player in slot playerControllerId; extraMessage (may be null) goes along, serialized.
        public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId, MessageBase extraMessage)
        {
            if (playerControllerId < 0)
            {
                Debug.LogError("ClientScene::AddPlayer: playerControllerId of " + playerControllerId + " is negative");
                return false;
            }
            if (readyConn == null)
            {
                Debug.LogError("ClientScene::AddPlayer: a connection is needed to add a player");
                return false;
            }
            while (localPlayers.Count <= playerControllerId) localPlayers.Add(new PlayerController((short)localPlayers.Count, null));
            if (localPlayers[playerControllerId].gameObject != null)
            {
                Debug.LogError("ClientScene::AddPlayer: playerControllerId of " + playerControllerId + " already in use.");
                return false;
            }
            var manager = NetworkManager.current;
            if (manager == null || manager.client == null || readyConn != manager.client.connection) return true;
            byte[] extra = null;
            if (extraMessage != null)
            {
                var writer = new NetworkWriter();
                extraMessage.Serialize(writer);
                extra = writer.ToArray();
            }

            // On the host the server side of this client is the local connection.
            if (NetworkServer.active)
            {
                var serverConn = NetworkServer.localConnection;
                if (!serverConn.isReady) manager.OnServerReady(serverConn);
                if (extra == null) manager.OnServerAddPlayer(serverConn, playerControllerId);
                else manager.OnServerAddPlayer(serverConn, playerControllerId, new NetworkReader(extra));
                return true;
            }
            if (!ready) Ready(readyConn);
            manager.client.Send(Wire.Message(Wire.AddPlayer, w =>
            {
                w.Write(playerControllerId);
                w.Write(extra == null ? -1 : extra.Length);
                if (extra != null) w.Write(extra);
            }));
            return true;
        }

        // The client tells the server it is ready: from then on it gets the spawned objects and the ClientRpcs.
        public static bool Ready(NetworkConnection conn)
        {
            var manager = NetworkManager.current;
            if (ready || manager == null || manager.client == null || conn != manager.client.connection) return false;
            ready = true;
            manager.client.Send(Wire.Message(Wire.Ready, null));
            return true;
        }

        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            var identity = Find(netId);
            return identity != null ? identity.gameObject : null;
        }

        static NetworkIdentity Find(NetworkInstanceId netId)
        {
            return objects.TryGetValue(netId, out var identity) && identity != null ? identity : null;
        }

        internal static void SendCommand(NetworkBehaviour behaviour, System.Reflection.MethodInfo method, object[] args)
        {
            NetworkManager.current.client.Send(Wire.Call(Wire.Command, behaviour, method, args));
        }

        // A message from the server (for the host's own client: a ClientRpc it queued).
        internal static void Handle(NetworkClient client, byte[] message)
        {
            using var r = Wire.Reader(message);
            switch (r.ReadByte())
            {
                case Wire.Spawn:
                    var netId = new NetworkInstanceId(r.ReadUInt32());
                    string assetId = r.ReadString();
                    var position = Wire.ReadVector3(r);
                    var rotation = Wire.ReadQuaternion(r);
                    short player = r.ReadInt16();
                    var identity = Find(netId);
                    if (identity == null)
                    {
                        if (!prefabs.TryGetValue(assetId, out var prefab))
                        {
                            Debug.LogError("Failed to spawn server object, did you forget to add it to the NetworkManager? assetId=" + assetId + " netId=" + netId);
                            return;
                        }
                        identity = ((GameObject)Object.Instantiate(prefab, position, rotation)).GetComponent<NetworkIdentity>();
                        identity.SetNetId(netId);
                        Spawned(identity);
                    }
                    if (player >= 0)
                    {
                        identity.isLocalPlayer = true;
                        SetLocalPlayer(player, identity.gameObject);
                    }
                    break;
                case Wire.Destroy:
                    var gone = Find(new NetworkInstanceId(r.ReadUInt32()));
                    if (gone != null) Object.Destroy(gone.gameObject);
                    break;
                case Wire.Rpc:
                    Wire.Dispatch(r, Find, behaviour => true);
                    break;
                case Wire.NotReady:
                    ready = false;
                    break;
                case Wire.Pong:
                    client.Answered(r.ReadInt64());
                    break;
            }
        }

        // The object has reached this client: it is registered and starts here.
        internal static void Spawned(NetworkIdentity identity)
        {
            objects[identity.netId] = identity;
            foreach (var behaviour in identity.GetComponents<NetworkBehaviour>())
            {
                try { behaviour.OnStartClient(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void SetLocalPlayer(short playerControllerId, GameObject player)
        {
            while (localPlayers.Count <= playerControllerId) localPlayers.Add(new PlayerController((short)localPlayers.Count, null));
            localPlayers[playerControllerId] = new PlayerController(playerControllerId, player);
        }

        internal static void Forget(NetworkIdentity identity)
        {
            if (objects.TryGetValue(identity.netId, out var known) && ReferenceEquals(known, identity)) objects.Remove(identity.netId);
        }

        // The client stopped: its local players and its view of the spawned objects go; a remote client's copies
        // of the server's objects are destroyed.
        internal static void Shutdown(bool remote)
        {
            if (remote)
                foreach (var identity in objects.Values)
                    if (identity != null) Object.Destroy(identity.gameObject);
            localPlayers.Clear();
            objects.Clear();
            ready = false;
        }

        internal static void Reset()
        {
            Shutdown(false);
            prefabs.Clear();
        }
    }
}
