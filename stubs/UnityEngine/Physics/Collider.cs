// Stand-in for UnityEngine.Collider (Unity engine physics): the shape's switch, trigger flag and world bounds.
// Shapes are only boxes for ray tests and contacts (Contacts); nothing stops a body going through them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;

        // The colliders that Physics.IgnoreCollision paired with this one.
        internal readonly HashSet<Collider> ignored = new HashSet<Collider>();

        public Collider() { Contacts.all.Add(this); }

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        // The world-space axis-aligned box around the shape.
        public Bounds bounds
        {
            get
            {
                var corners = WorldPoints(out float pad);
                Vector3 min = corners[0], max = corners[0];
                foreach (var p in corners)
                {
                    min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                    max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
                }
                var padding = new Vector3(pad, pad, pad);
                min -= padding;
                max += padding;
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        // World points the shape's box is built around, and a radius to grow it by on every side.
        // A collider without a shape of its own is a point at its object's position.
        internal virtual Vector3[] WorldPoints(out float pad)
        {
            pad = 0f;
            return new[] { transform.position };
        }

        // The Rigidbody this collider moves with: on its own object or the nearest parent.
        internal Rigidbody attachedBody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        internal bool IsLive { get { return m_Enabled && !destroyed && gameObject != null && gameObject.activeInHierarchy; } }

        // The eight corners of a local box, in world space.
        internal Vector3[] BoxCorners(Vector3 center, Vector3 size)
        {
            var h = size * 0.5f;
            var points = new Vector3[8];
            for (int i = 0; i < 8; i++)
                points[i] = transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
            return points;
        }

        internal static float MaxAbs(float a, float b) { return Mathf.Max(Mathf.Abs(a), Mathf.Abs(b)); }
    }
}
