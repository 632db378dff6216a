// Stand-in for UnityEngine.Networking.NetworkClient (UNet): the client that a NetworkManager starts. A host's
// local client has its connection from the start; a client started with StartClient dials serverIp and, with no
// transport in this stand-in yet, stays unconnected (connection null).
namespace UnityEngine.Networking
{
    public class NetworkClient
    {
        public static bool active { get; internal set; }

        public NetworkConnection connection { get; internal set; }

        public string serverIp { get; private set; }

        internal NetworkClient(string serverIp, NetworkConnection connection)
        {
            this.serverIp = serverIp;
            this.connection = connection;
        }

        // Round-trip time in milliseconds: the link is in-process, so none.
        public int GetRTT() { return 0; }
    }
}
