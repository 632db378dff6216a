// Stand-in for UnityEngine.FlareLayer (Unity engine): the game's scripts only look it up and destroy it.
namespace UnityEngine
{
    public class FlareLayer : Behaviour { }
}
