// Stand-in for UnityEngine.Mathf (Unity engine): the members the game's scripts call.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        // Used by Vector3 and Quaternion for degree/radian conversion.
        public const float Deg2Rad = (float)(Math.PI / 180.0);
        public const float Rad2Deg = (float)(180.0 / Math.PI);

        public static float Abs(float f)
        {
            return Math.Abs(f);
        }

        public static float Min(float a, float b)
        {
            return a < b ? a : b;
        }

        public static int Min(int a, int b)
        {
            return a < b ? a : b;
        }

        public static float Max(float a, float b)
        {
            return a > b ? a : b;
        }

        public static float Clamp(float value, float min, float max)
        {
            if (value < min)
                value = min;
            else if (value > max)
                value = max;
            return value;
        }

        public static int Clamp(int value, int min, int max)
        {
            if (value < min)
                value = min;
            else if (value > max)
                value = max;
            return value;
        }

        public static float Clamp01(float value)
        {
            if (value < 0f)
                return 0f;
            if (value > 1f)
                return 1f;
            return value;
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }

        public static float Ceil(float f)
        {
            return (float)Math.Ceiling(f);
        }

        // Unity returns 1 for zero (and for +0/-0 alike).
        public static float Sign(float f)
        {
            return f >= 0f ? 1f : -1f;
        }

        // Equal to within a millionth of the larger value (near zero, within a few smallest floats).
        public static bool Approximately(float a, float b)
        {
            return Abs(b - a) < Max(1E-06f * Max(Abs(a), Abs(b)), float.Epsilon * 8f);
        }
    }
}
