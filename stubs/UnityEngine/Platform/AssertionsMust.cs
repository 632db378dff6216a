// Stand-in for the UnityEngine.Assertions.Must namespace (Unity engine). The game only names the namespace in a using
// directive, so it holds one empty class for the namespace to exist.
namespace UnityEngine.Assertions.Must
{
    public static class MustExtensions { }
}
