// Stand-in for the MasterAudio audio plug-in (DarkTonic): the game's scripts only import its namespace
// (`using DarkTonic.MasterAudio;`) and call none of its members. A namespace exists in a referenced
// assembly only through a type in it, so this holds one internal, unused type.
namespace DarkTonic.MasterAudio
{
    internal static class NamespaceAnchor
    {
    }
}
