// Part of the Unity engine stand-in: the host-only API for input. The host or a test holds keys and mouse buttons down
// (seen from the next frame on), moves axes, the mouse and the device's acceleration.
namespace UnityEngine
{
    public static partial class EngineHost
    {
        public static void SetKey(KeyCode key, bool down)
        {
            if (down) Input.HeldKeys.Add(key); else Input.HeldKeys.Remove(key);
        }

        public static void SetAxis(string axisName, float value) { Input.Axes[axisName] = value; }

        // 0 left, 1 right, 2 middle.
        public static void SetMouseButton(int button, bool down)
        {
            if (down) Input.HeldMouseButtons.Add(button); else Input.HeldMouseButtons.Remove(button);
        }

        public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }

        public static void SetAcceleration(Vector3 acceleration) { Input.acceleration = acceleration; }

        static void ResetInput() { Input.Reset(); }
    }
}
