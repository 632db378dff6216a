// Stand-in for UnityEngine.Networking.NetworkConnection (UNet): one end of a link between the server and a
// client, named by address, connection id and host id; the server side keeps the player objects added for it,
// whether the client is ready and which spawned objects it has; a remote client's end has its TCP link.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class NetworkConnection
    {
        public string address;
        public int connectionId;
        public int hostId;

        public bool isReady;
        internal readonly List<PlayerController> playerControllers = new List<PlayerController>();
        internal readonly HashSet<NetworkInstanceId> visible = new HashSet<NetworkInstanceId>();
        internal Link link;

        internal NetworkConnection(string address, int connectionId, int hostId)
        {
            this.address = address;
            this.connectionId = connectionId;
            this.hostId = hostId;
        }
    }
}
