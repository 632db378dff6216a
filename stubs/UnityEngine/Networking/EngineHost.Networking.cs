// Part of the Unity engine stand-in's host-only API: forgets the UNet stand-in's static state (server,
// client, spawned objects, registered prefabs, netId counter) and closes its sockets, for a fresh engine.
using UnityEngine.Networking;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        internal static void ResetNetworking()
        {
            NetworkServer.Reset();
            Link.CloseAll();
            ClientScene.Reset();
            NetworkClient.active = false;
            NetworkManager.current = null;
        }
    }
}
