// Stand-in for Unity's Standard Assets car package (namespace UnityStandardAssets.Vehicles.Car): the game's
// scripts only import the namespace (`using UnityStandardAssets.Vehicles.Car;`) and use none of its types
// (the CarController they use is the game's own, in the global namespace). A namespace exists in a
// referenced assembly only through a type in it, so this holds one internal, unused type.
namespace UnityStandardAssets.Vehicles.Car
{
    internal static class NamespaceAnchor
    {
    }
}
