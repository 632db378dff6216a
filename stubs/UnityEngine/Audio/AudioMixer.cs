// Stand-in for UnityEngine.Audio.AudioMixer and AudioMixerGroup (Unity engine): the mixer stores the values set
// on it, and its groups are made on demand, one per path segment, the first time a path is looked up.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        readonly Dictionary<string, AudioMixerGroup> groups = new Dictionary<string, AudioMixerGroup>();

        AudioMixer() { }

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        // False for a value never set.
        public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }

        // The groups whose path ends with subPath ("FX", "Master/FX"); the path's groups are made if missing.
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            var segments = (subPath ?? "").Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
            string path = "";
            foreach (var segment in segments)
            {
                path = path.Length == 0 ? segment : path + "/" + segment;
                if (!groups.ContainsKey(path)) groups[path] = new AudioMixerGroup(this, segment);
            }
            var wanted = string.Join("/", segments);
            var found = new List<AudioMixerGroup>();
            foreach (var pair in groups)
                if (wanted.Length == 0 || pair.Key == wanted || pair.Key.EndsWith("/" + wanted)) found.Add(pair.Value);
            return found.ToArray();
        }
    }

    public class AudioMixerGroup : Object
    {
        AudioMixer m_AudioMixer;

        AudioMixerGroup() { }

        internal AudioMixerGroup(AudioMixer mixer, string name)
        {
            m_AudioMixer = mixer;
            this.name = name;
        }

        public AudioMixer audioMixer { get { return m_AudioMixer; } }
    }
}
