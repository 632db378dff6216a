// Stand-in for NetworkTransmitter, a UNet script for sending large data between peers that the game keeps a
// reference to (MultiplayerSC.sender) but never calls: a plain networked script.
namespace UnityEngine.Networking
{
    public class NetworkTransmitter : NetworkBehaviour { }
}
