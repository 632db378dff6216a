// Stand-in for UnityEngine.Networking.NetworkIdentity (UNet): marks an object as networked. NetworkServer.Spawn
// gives it its netId; AddPlayerForConnection makes it a connection's player, the local player when that is the
// host's own connection. localPlayerAuthority is the inspector value.
namespace UnityEngine.Networking
{
    public sealed class NetworkIdentity : MonoBehaviour
    {
        public bool localPlayerAuthority;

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
