// Part of the Unity engine stand-in: the host-only API for physics. The host sets the project's layer collision
// matrix, as the project's physics settings would; every pair of layers collides until it says otherwise.
namespace UnityEngine
{
    public static partial class EngineHost
    {
        // Colliders on the two named layers never touch (no collision or trigger messages between them).
        public static void IgnoreLayerCollision(string layer1, string layer2)
        {
            Contacts.IgnoreLayers(LayerMask.NameToLayer(layer1), LayerMask.NameToLayer(layer2), true);
        }
    }
}
