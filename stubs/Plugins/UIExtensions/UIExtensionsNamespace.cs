// Stand-in for the Unity UI Extensions package (namespace UnityEngine.UI.Extensions): the game's scripts
// only import the namespace (`using UnityEngine.UI.Extensions;`) and use none of its types. A namespace
// exists in a referenced assembly only through a type in it, so this holds one internal, unused type.
namespace UnityEngine.UI.Extensions
{
    internal static class NamespaceAnchor
    {
    }
}
