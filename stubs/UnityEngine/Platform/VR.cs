// Stand-in for the UnityEngine.VR namespace (Unity engine). The game only names the namespace in a using directive,
// so it holds one empty class for the namespace to exist.
namespace UnityEngine.VR
{
    public static class VRSettings { }
}
