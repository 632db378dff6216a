// Stand-in for UnityEngine.Physics and UnityEngine.RaycastHit (Unity engine physics): gravity, rays against the
// world bounds of the enabled colliders on active objects, and pairs of colliders told to ignore each other.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal Vector3 m_Point;
        internal Vector3 m_Normal;
        internal float m_Distance;

        public Collider collider { get { return m_Collider; } }
        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }
        public float distance { get { return m_Distance; } }

        // The Rigidbody's transform when the collider moves with one, else the collider's own.
        public Transform transform
        {
            get
            {
                if (m_Collider == null) return null;
                var body = m_Collider.attachedBody;
                return body != null ? body.transform : m_Collider.transform;
            }
        }
    }

    public static class Physics
    {
        // Every layer but "Ignore Raycast" (2).
        const int DefaultRaycastLayers = ~(1 << 2);

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            var hits = Cast(ray.origin, ray.direction, float.PositiveInfinity, DefaultRaycastLayers);
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        // Every hit along the ray, nearest first.
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            // Unity leaves the order of RaycastAll results undefined. This stub always returns
            // them sorted by distance.
            return Cast(origin, direction, maxDistance, layerMask).ToArray();
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore) { collider1.ignored.Add(collider2); collider2.ignored.Add(collider1); }
            else { collider1.ignored.Remove(collider2); collider2.ignored.Remove(collider1); }
        }

        internal static bool Ignoring(Collider a, Collider b) { return a.ignored.Contains(b) || b.ignored.Contains(a); }

        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            var dir = direction.normalized;
            if (dir == Vector3.zero) return hits;
            foreach (Collider c in PlayerLoop.ActiveObjects(typeof(Collider)))
            {
                if (!c.enabled || c is WheelCollider || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (RayBox(origin, dir, c.bounds, out float distance, out Vector3 normal) && distance <= maxDistance)
                    hits.Add(new RaycastHit { m_Collider = c, m_Point = origin + dir * distance, m_Normal = normal, m_Distance = distance });
            }
            hits.Sort((a, b) => a.m_Distance.CompareTo(b.m_Distance));
            return hits;
        }

        // Slab test of a ray against a box. A ray that starts inside the box does not hit it.
        internal static bool RayBox(Vector3 origin, Vector3 dir, Bounds box, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            Vector3 min = box.min, max = box.max;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = Get(origin, axis), d = Get(dir, axis), lo = Get(min, axis), hi = Get(max, axis);
                if (Mathf.Abs(d) < 1e-12f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) { float swap = t1; t1 = t2; t2 = swap; }
                if (t1 > near)
                {
                    near = t1;
                    normal = Vector3.zero;
                    Set(ref normal, axis, d > 0f ? -1f : 1f);
                }
                if (t2 < far) far = t2;
                if (near > far) return false;
            }
            if (near < 0f) return false;
            distance = near;
            return true;
        }

        static float Get(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }

        static void Set(ref Vector3 v, int axis, float value)
        {
            if (axis == 0) v.x = value; else if (axis == 1) v.y = value; else v.z = value;
        }
    }
}
