// Stand-in for UnityEngine.Networking.PlayerController (UNet): a player slot of a connection, by its
// controller id, and the player object added to it (none yet while a slot only pads the list).
namespace UnityEngine.Networking
{
    public class PlayerController
    {
        internal readonly short playerControllerId;
        internal GameObject gameObject;

        internal PlayerController(short playerControllerId, GameObject gameObject)
        {
            this.playerControllerId = playerControllerId;
            this.gameObject = gameObject;
        }
    }
}
