// Stand-in for UnityEngine.Networking.ClientScene (UNet): the client side of this process. It registers the
// prefabs the client can spawn, asks the server for players (on the host the request reaches the
// NetworkManager's OnServerAddPlayer at once), keeps the local player slots and finds spawned objects by netId.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public static class ClientScene
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<NetworkInstanceId, NetworkIdentity> objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();

        public static List<PlayerController> localPlayers { get; } = new List<PlayerController>();

        public static void RegisterPrefab(GameObject prefab)
        {
            if (prefab == null)
            {
                Debug.LogError("Could not register prefab: it is null");
                return;
            }
            if (prefab.GetComponent<NetworkIdentity>() == null)
            {
                Debug.LogError("Could not register '" + prefab.name + "' since it contains no NetworkIdentity component");
                return;
            }
            prefabs[prefab.name] = prefab;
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
            readyConn.isReady = true;

            // On the host the server side of this client is the local connection; a remote server is not reachable yet.
            var manager = NetworkManager.current;
            if (!NetworkServer.active || manager == null || manager.client == null || readyConn != manager.client.connection) return true;
            var serverConn = NetworkServer.localConnection;
            serverConn.isReady = true;
            if (extraMessage == null)
            {
                manager.OnServerAddPlayer(serverConn, playerControllerId);
            }
            else
            {
                var writer = new NetworkWriter();
                extraMessage.Serialize(writer);
                manager.OnServerAddPlayer(serverConn, playerControllerId, new NetworkReader(writer.ToArray()));
            }
            return true;
        }

        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            return objects.TryGetValue(netId, out var identity) && identity != null ? identity.gameObject : null;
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

        // The client stopped: its local players and its view of the spawned objects go.
        internal static void Shutdown()
        {
            localPlayers.Clear();
            objects.Clear();
        }

        internal static void Reset()
        {
            Shutdown();
            prefabs.Clear();
        }
    }
}
