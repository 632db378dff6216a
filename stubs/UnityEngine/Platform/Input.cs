// Stand-in for UnityEngine.Input and KeyCode (Unity engine): reads the input state that the host or a test set through
// EngineHost. Keys and mouse buttons are taken in at the start of each frame, so GetKeyDown/GetKeyUp and
// GetMouseButtonDown/Up are the changes between the previous frame and this one; axes, the mouse position and the
// acceleration are read as they are set.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        // What the host holds down now; what this frame and the previous frame saw.
        internal static readonly HashSet<KeyCode> HeldKeys = new HashSet<KeyCode>();
        internal static readonly HashSet<int> HeldMouseButtons = new HashSet<int>();
        internal static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        static HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
        static HashSet<int> mouseButtons = new HashSet<int>(), lastMouseButtons = new HashSet<int>();

        public static Vector3 mousePosition { get; internal set; }

        public static Vector3 acceleration { get; internal set; }

        internal static void BeginFrame()
        {
            lastKeys = keys;
            keys = new HashSet<KeyCode>(HeldKeys);
            lastMouseButtons = mouseButtons;
            mouseButtons = new HashSet<int>(HeldMouseButtons);
        }

        internal static void Reset()
        {
            HeldKeys.Clear();
            HeldMouseButtons.Clear();
            Axes.Clear();
            keys = new HashSet<KeyCode>();
            lastKeys = new HashSet<KeyCode>();
            mouseButtons = new HashSet<int>();
            lastMouseButtons = new HashSet<int>();
            mousePosition = Vector3.zero;
            acceleration = Vector3.zero;
        }

        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !lastKeys.Contains(key); }

        public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && lastKeys.Contains(key); }

        // An axis the host never set reads 0.
        public static float GetAxis(string axisName)
        {
            return Axes.TryGetValue(axisName, out var value) ? value : 0f;
        }

        public static bool GetMouseButton(int button) { return mouseButtons.Contains(button); }

        public static bool GetMouseButtonDown(int button) { return mouseButtons.Contains(button) && !lastMouseButtons.Contains(button); }

        public static bool GetMouseButtonUp(int button) { return !mouseButtons.Contains(button) && lastMouseButtons.Contains(button); }

        // Any key or mouse button held this frame.
        public static bool anyKey { get { return keys.Count > 0 || mouseButtons.Count > 0; } }

        // Any key or mouse button pressed this frame.
        public static bool anyKeyDown
        {
            get
            {
                foreach (var key in keys) if (!lastKeys.Contains(key)) return true;
                foreach (var button in mouseButtons) if (!lastMouseButtons.Contains(button)) return true;
                return false;
            }
        }
    }

    public enum KeyCode
    {
        Escape = 27,
        BackQuote = 96,
        B = 98,
        C = 99,
        V = 118,
        W = 119,
        X = 120,
        Z = 122,
        RightArrow = 275,
        LeftArrow = 276,
        F3 = 284
    }
}
