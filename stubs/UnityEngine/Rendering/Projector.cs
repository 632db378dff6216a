// Stand-in for UnityEngine.Projector (Unity engine): the game's scripts only look it up; it projects nothing.
namespace UnityEngine
{
    public class Projector : Behaviour { }
}
