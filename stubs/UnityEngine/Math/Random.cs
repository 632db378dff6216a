// Stand-in for UnityEngine.Random (Unity engine): the members the game's scripts call.
using System;

namespace UnityEngine
{
    // Xorshift128 generator. It starts from a time-based seed, as Unity does; InitState (or
    // seed) makes the sequence repeatable.
    public static class Random
    {
        private static uint s0, s1, s2, s3;
        private static int s_Seed;

        static Random()
        {
            InitState(Environment.TickCount);
        }

        public static void InitState(int seed)
        {
            s_Seed = seed;
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
        }

        public static int seed
        {
            get { return s_Seed; }
            set { InitState(value); }
        }

        private static uint NextUInt()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        // Uniform in 0..1, both ends included.
        private static float NextFloat()
        {
            return (NextUInt() & 0x7FFFFFu) / 8388607f;
        }

        // Both ends included.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = NextFloat();
            return t * maxInclusive + (1f - t) * minInclusive;
        }

        // max is excluded; returns min when min == max. With min > max the result lies in
        // (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
            {
                uint span = (uint)((long)maxExclusive - minInclusive);
                return (int)(minInclusive + (long)(NextUInt() % span));
            }
            if (minInclusive > maxExclusive)
            {
                uint span = (uint)((long)minInclusive - maxExclusive);
                return (int)(minInclusive - (long)(NextUInt() % span));
            }
            return minInclusive;
        }
    }
}
