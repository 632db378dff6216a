// Stand-in for UnityEngine.Networking.NetworkIdentity (UNet): marks an object as networked. NetworkServer.Spawn
// gives it its netId; AddPlayerForConnection makes it a connection's player, the local player on the peer that
// owns it. localPlayerAuthority is the inspector value; the asset id names the prefab a client spawns it from
// (set when the prefab is registered, and copied to its instances).
namespace UnityEngine.Networking
{
    public sealed class NetworkIdentity : MonoBehaviour
    {
        public bool localPlayerAuthority;

        [SerializeField] internal string assetId;

        NetworkInstanceId id;
        internal bool isLocalPlayer;
        internal NetworkConnection connectionToClient;

        public NetworkInstanceId netId { get { return id; } }

        internal bool spawned { get { return id.Value != 0; } }

        internal void SetNetId(NetworkInstanceId value) { id = value; }

        void OnDestroy()
        {
            NetworkServer.Forget(this);
            ClientScene.Forget(this);
        }
    }
}
