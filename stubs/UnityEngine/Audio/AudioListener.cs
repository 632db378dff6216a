// Stand-in for UnityEngine.AudioListener (Unity engine): the game's scripts only turn it on and off.
namespace UnityEngine
{
    public class AudioListener : Behaviour { }
}
