// Stand-in for UNet's script attributes (UnityEngine.Networking): [Command], [ClientRpc], [SyncVar],
// [ClientCallback] and [NetworkSettings]. They mark code: the weaver (stubs/Weaver) makes each Command and ClientRpc
// method send itself from the wrong side (see NetworkBehaviour); a SyncVar is a plain field and the send settings
// are not used.
using System;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CommandAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ClientRpcAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SyncVarAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ClientCallbackAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class NetworkSettingsAttribute : Attribute
    {
        public int channel;
        public float sendInterval;
    }
}
