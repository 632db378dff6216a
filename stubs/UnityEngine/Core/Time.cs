// Stand-in for UnityEngine.Time (Unity engine): fixed 1/60 s frames, scaled by timeScale, and fixed steps.
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameLength = 1f / 60f;
        static bool inFixedStep;
        static float frameDelta;

        /// <summary>
        /// Time.time keeps the frame's time inside fixed steps here. In Unity, reading it during
        /// FixedUpdate returns fixedTime.
        /// </summary>
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float fixedTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
        public static float unscaledDeltaTime { get { return FrameLength; } }

        internal static void BeginFrame()
        {
            frameCount++;
            frameDelta = FrameLength * timeScale;
            time += frameDelta;
            unscaledTime += FrameLength;
        }

        internal static void BeginFixedStep() { inFixedStep = true; fixedTime += fixedDeltaTime; }
        internal static void EndFixedStep() { inFixedStep = false; }

        internal static void Reset()
        {
            time = unscaledTime = fixedTime = frameDelta = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
