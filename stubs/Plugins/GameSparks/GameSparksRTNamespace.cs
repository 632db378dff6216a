// Stand-in for the GameSparks real-time SDK (namespace GameSparks.RT): the game's scripts only import the
// namespace (`using GameSparks.RT;`) and call none of its members. A namespace exists in a referenced
// assembly only through a type in it, so this holds one internal, unused type.
namespace GameSparks.RT
{
    internal static class NamespaceAnchor
    {
    }
}
