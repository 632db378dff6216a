/*
 * Turns a local detach on one client into a detach on every client. When OnCollideDetach raises
 * OnDettach, the handler unhooks itself and sends CmdDettach to the server. The server's
 * RpcDettach then detaches the object on each client and hands its transform to MyNetworkTransform
 * for syncing.
 */
using UnityEngine;
using UnityEngine.Networking;

[NetworkSettings(channel = 0, sendInterval = 0.1F)]
public class NetworkSyncPosAtDettach : NetworkBehaviour
{
    public OnCollideDetach OnCollide;
    public Transform Parent;
    public Transform Trans;
    public MyNetworkTransform NetWorkTransf;
    public Transform LastParent;
    
    void Start () {
        if (OnCollide != null)
        {
            AddDelegates();
        }
        Parent = Trans.parent;
    }
    public void OnDestroy()
    {
        if (OnCollide!= null)
        {
            RemoveDelegates();
        }
    }
    void OnCollide_OnDettach(OnCollideDetach dettach)
    {
        Debug.Log("Local Detatch");
        // Unsubscribing first makes the command fire at most once per subscription, even if the
        // event is raised again.
        dettach.OnDettach -= OnCollide_OnDettach;
        CmdDettach();
    }
    public void RemoveDelegates()
    {
        OnCollide.OnDettach -= OnCollide_OnDettach;
    }
    public void AddDelegates()
    {
        OnCollide.OnDettach += OnCollide_OnDettach;
    }
    [Command]
    public void CmdDettach()
    {
        Debug.Log("Sending Server Detatch");
        RpcDettach();
    }

    [ClientRpc]
    public void RpcDettach()
    {
        Debug.Log("Server Detatch");
        OnCollide.Dettach();
        NetWorkTransf.enabled = true;
        NetWorkTransf.Active = true;
        NetWorkTransf.myTransform = Trans;

    }
}
