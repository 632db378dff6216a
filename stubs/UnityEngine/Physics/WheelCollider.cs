// Stand-in for UnityEngine.WheelCollider (Unity engine physics): only switched on and off by the game; it has no
// shape here, so rays pass through it.
namespace UnityEngine
{
    public class WheelCollider : Collider
    {
    }
}
