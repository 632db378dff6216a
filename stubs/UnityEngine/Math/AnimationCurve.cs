// Stand-in for UnityEngine.AnimationCurve and UnityEngine.Keyframe (Unity engine): the members the game's scripts call.
using System;

namespace UnityEngine
{
    // One key of an AnimationCurve. Tangents are slopes (value per unit of time).
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    // Cubic Hermite curve through its keys. Outside the key range it holds the first or last value
    // (Unity's default ClampForever wrap mode). Weighted tangents are not supported.
    [Serializable]
    public class AnimationCurve
    {
        // Serialized, as Unity keeps a curve's keys in its scene and prefab files (an instantiated copy keeps them).
        [SerializeField] private Keyframe[] m_Keys;

        public AnimationCurve()
        {
            m_Keys = new Keyframe[0];
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        // Get returns a copy; set copies and sorts by time, as Unity does.
        public Keyframe[] keys
        {
            get { return (Keyframe[])m_Keys.Clone(); }
            set
            {
                Keyframe[] copy = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(copy, (k1, k2) => k1.time.CompareTo(k2.time));
                m_Keys = copy;
            }
        }

        public float Evaluate(float time)
        {
            Keyframe[] k = m_Keys;
            int n = k.Length;
            if (n == 0)
                return 0f;
            if (n == 1 || time <= k[0].time)
                return k[0].value;
            if (time >= k[n - 1].time)
                return k[n - 1].value;

            // Last key whose time is <= time; the segment runs from it to the next key.
            int lo = 0, hi = n - 1;
            while (hi - lo > 1)
            {
                int mid = (lo + hi) >> 1;
                if (k[mid].time <= time)
                    lo = mid;
                else
                    hi = mid;
            }
            Keyframe k0 = k[lo];
            Keyframe k1 = k[hi];

            float dt = k1.time - k0.time;
            if (dt <= 0f)
                return k1.value;
            // An infinite tangent means a stepped (constant) segment.
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
                return k0.value;

            float s = (time - k0.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float m0 = k0.outTangent * dt;
            float m1 = k1.inTangent * dt;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * k0.value + h10 * m0 + h01 * k1.value + h11 * m1;
        }
    }
}
