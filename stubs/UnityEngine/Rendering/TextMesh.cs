// Stand-in for UnityEngine.TextMesh (Unity engine): the game's scripts only hold references to it.
namespace UnityEngine
{
    public class TextMesh : Component { }
}
