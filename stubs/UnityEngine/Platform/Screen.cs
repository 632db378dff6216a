// Stand-in for UnityEngine.Screen, Resolution and QualitySettings (Unity engine): a fixed 1280x720 screen and the
// quality settings the game sets, kept as plain values.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 1280; } }

        public static int height { get { return 720; } }

        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }

        // -2: the system's own setting.
        public static int sleepTimeout { get; set; } = -2;

        internal static void Reset() { sleepTimeout = -2; }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class QualitySettings
    {
        static int level;

        public static int vSyncCount { get; set; } = 1;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }

        internal static void Reset()
        {
            level = 0;
            vSyncCount = 1;
        }
    }
}
