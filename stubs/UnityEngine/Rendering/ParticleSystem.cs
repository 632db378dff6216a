// Stand-in for UnityEngine.ParticleSystem (Unity engine): playing as plain state over time, no particles.
// A played system emits for its duration (again and again while looping); once emission ends, its last
// particles live on for their lifetime, and then the system stops playing.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] bool m_Looping = true;
        [SerializeField] float m_Duration = 5f;
        [SerializeField] float m_StartLifetime = 5f;

        bool playing;
        bool emitting;
        float time;
        float emissionEnd;

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public bool loop { get { return system.m_Looping; } set { system.m_Looping = value; } }
        }

        public MainModule main { get { return new MainModule(this); } }

        public bool loop { get { return m_Looping; } set { m_Looping = value; } }

        public bool isPlaying { get { return playing; } }

        // Plays this system and the active ones below it.
        public void Play()
        {
            foreach (var system in GetComponentsInChildren<ParticleSystem>()) system.Begin();
        }

        // Whether this system or one below it still plays.
        public bool IsAlive()
        {
            foreach (var system in GetComponentsInChildren<ParticleSystem>()) if (system.playing) return true;
            return false;
        }

        void Begin()
        {
            if (playing && emitting) return;
            playing = emitting = true;
            time = 0f;
        }

        internal override void EngineUpdate()
        {
            if (!playing) return;
            time += Time.deltaTime;
            if (emitting && time >= m_Duration)
            {
                if (m_Looping && m_Duration > 0f) time %= m_Duration;
                else { emitting = false; emissionEnd = time; }
            }
            if (!emitting && time - emissionEnd >= m_StartLifetime) playing = false;
        }
    }
}
