// Stand-in for UnityEngine.AudioSource (Unity engine): the settings as plain state, and playing over time
// with no sound: a played clip plays until Stop or until its length is over (never, while looping); a one-shot
// plays for its clip's length. time advances with unscaled time and pitch. playOnAwake is only stored.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] AudioMixerGroup m_OutputAudioMixerGroup;

        bool playing;
        bool paused;
        float position;
        readonly List<float> oneShotsLeft = new List<float>();

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }

        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }

        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }

        public bool loop { get { return m_Loop; } set { m_Loop = value; } }

        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

        public AudioMixerGroup outputAudioMixerGroup { get { return m_OutputAudioMixerGroup; } set { m_OutputAudioMixerGroup = value; } }

        // Seconds into the clip.
        public float time { get { return position; } }

        public bool isPlaying { get { return isActiveAndEnabled && !paused && (playing || oneShotsLeft.Count > 0); } }

        // Plays the clip from its start; without a clip nothing plays.
        public void Play()
        {
            if (m_Clip == null) return;
            playing = true;
            paused = false;
            position = 0f;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null) return;
            oneShotsLeft.Add(clip.length);
        }

        public void Stop()
        {
            playing = paused = false;
            position = 0f;
            oneShotsLeft.Clear();
        }

        public void Pause() { paused = true; }

        public void UnPause() { paused = false; }

        internal override void EngineUpdate()
        {
            if (paused) return;
            float step = Time.unscaledDeltaTime * Mathf.Abs(m_Pitch);
            for (int i = oneShotsLeft.Count - 1; i >= 0; i--)
            {
                oneShotsLeft[i] -= step;
                if (oneShotsLeft[i] <= 0f) oneShotsLeft.RemoveAt(i);
            }
            if (!playing) return;
            if (m_Clip == null) { Stop(); return; }
            position += step;
            float length = m_Clip.length;
            if (position < length) return;
            if (m_Loop) position = length > 0f ? position % length : 0f;
            else { playing = false; position = 0f; }
        }
    }
}
