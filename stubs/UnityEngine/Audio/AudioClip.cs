// Stand-in for UnityEngine.AudioClip (Unity engine): a named clip with no sound data, so its length is 0.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        AudioClip() { }

        public float length { get { return 0f; } }
    }
}
