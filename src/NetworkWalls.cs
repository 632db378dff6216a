/*
 * Keeps the selected wall obstacle in step across the network. Each frame it repoints
 * NetworkSyncPosAtDettach and MyNetworkTransform at the selected obstacle's transform, body and
 * detach component. While the server is active, it also sends the selected index through
 * CmdSetSelectedWall to every client.
 */
using UnityEngine;
using UnityEngine.Networking;

[NetworkSettings(channel = 0, sendInterval = 0.1F)]
public class NetworkWalls : NetworkBehaviour
{
    public Walls walls;
    public NetworkSyncPosAtDettach syncPos;
    public MyNetworkTransform netTrans;
    bool firstFrame = true;
    private void Start()
    {
        if (walls == null)
        {
             walls = GetComponent<Walls>();
        }
        if (syncPos.Trans != null)
        {
            netTrans.myTransform = syncPos.Trans;
            netTrans.body = netTrans.myTransform.GetComponent<Rigidbody>();
            syncPos.OnCollide = syncPos.Trans.GetComponentInChildren<OnCollideDetach>();
            syncPos.AddDelegates();
            
        }
        
    }
    [Command]
    public void CmdSetSelectedWall(int index)
    {
        RpcSetSelectedWall(index);
    }
    [ClientRpc]
    public void RpcSetSelectedWall(int index)
    {
        // The server side, including a host, skips this because its own Walls supplied the index
        // it sent.
        if (NetworkServer.active == false && walls != null)
        {
            walls.ActivateSelected(index);
        }
        
    }
    void Update()
    {
        
        if (syncPos.Trans != walls.Obstacles[walls.Selected].transform)
        {
            syncPos.Trans = walls.Obstacles[walls.Selected].transform;
            syncPos.Parent = walls.Obstacles[walls.Selected].transform.parent;
            netTrans.body = syncPos.Trans.GetComponent<Rigidbody>();
            // Unhooking before OnCollide changes stops the previous obstacle's detach from still
            // sending CmdDettach.
            syncPos.RemoveDelegates();
            syncPos.OnCollide = walls.Obstacles[walls.Selected].GetComponentInChildren<OnCollideDetach>();
            syncPos.AddDelegates();
            netTrans.myTransform = syncPos.Trans;
        }
        if (NetworkServer.active)
        {
            CmdSetSelectedWall(walls.Selected);
        }
    }
}
