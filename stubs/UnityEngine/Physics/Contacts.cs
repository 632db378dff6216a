// Part of the Unity engine stand-in (Unity engine physics): the contacts of each physics step. Colliders whose world
// boxes begin to overlap, keep overlapping and part get the Enter, Stay and Exit messages as Unity sends them. There is
// no collision solver: bodies pass through each other.
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Contacts
    {
        // Every collider made since the engine's reset; the destroyed ones and the prefabs' are dropped as met.
        internal static readonly List<Collider> all = new List<Collider>();
        // Bit b of entry a is set when layers a and b do not collide (the project's layer collision matrix).
        static readonly int[] ignoredLayers = new int[32];
        static List<(Collider a, Collider b)> touching = new List<(Collider, Collider)>();

        internal static void Reset()
        {
            System.Array.Clear(ignoredLayers, 0, ignoredLayers.Length);
            touching.Clear();
            all.Clear();
        }

        internal static void IgnoreLayers(int a, int b, bool ignore)
        {
            if (ignore) { ignoredLayers[a] |= 1 << b; ignoredLayers[b] |= 1 << a; }
            else { ignoredLayers[a] &= ~(1 << b); ignoredLayers[b] &= ~(1 << a); }
        }

        struct Shape
        {
            internal Collider collider;
            internal Rigidbody body;
            internal Vector3 min, max;
        }

        // One physics step: finds the overlapping pairs (sorted along x, so only neighbours are compared), then sends
        // Enter to the new pairs, Stay to the old ones and Exit to those that parted while both colliders are still on.
        internal static void Step()
        {
            all.RemoveAll(c => c.destroyed || c.gameObject == null || c.gameObject.isAsset);
            var shapes = new List<Shape>();
            foreach (var c in all)
            {
                if (!c.enabled || c is WheelCollider || !c.gameObject.activeInHierarchy) continue;
                var box = c.bounds;
                shapes.Add(new Shape { collider = c, body = c.attachedBody, min = box.min, max = box.max });
            }
            shapes.Sort((p, q) => p.min.x.CompareTo(q.min.x));

            var now = new List<(Collider, Collider)>();
            for (int i = 0; i < shapes.Count; i++)
                for (int j = i + 1; j < shapes.Count && shapes[j].min.x <= shapes[i].max.x; j++)
                    if (Meet(shapes[i], shapes[j])) now.Add(Ordered(shapes[i].collider, shapes[j].collider));
            if (now.Count == 0 && touching.Count == 0) return;

            var before = new HashSet<(Collider, Collider)>(touching);
            var current = new HashSet<(Collider, Collider)>(now);
            var old = touching;
            touching = now;
            foreach (var pair in now) Send(pair.Item1, pair.Item2, before.Contains(pair) ? "Stay" : "Enter");
            foreach (var pair in old)
                if (!current.Contains(pair) && pair.a.IsLive && pair.b.IsLive) Send(pair.a, pair.b, "Exit");
        }

        // Pairs are kept in creation order, so the same two colliders make the same key on every step.
        static (Collider, Collider) Ordered(Collider a, Collider b)
        {
            return a.gameObject.order < b.gameObject.order || (a.gameObject == b.gameObject && a.GetHashCode() < b.GetHashCode()) ? (a, b) : (b, a);
        }

        // Unity's rules: not two colliders of one body; a trigger needs a Rigidbody on one side, a collision a
        // non-kinematic one; the layer matrix and IgnoreCollision apply; the boxes overlap.
        static bool Meet(Shape p, Shape q)
        {
            if (p.body == q.body) return false;
            var a = p.collider;
            var b = q.collider;
            if (!a.isTrigger && !b.isTrigger && (p.body == null || p.body.isKinematic) && (q.body == null || q.body.isKinematic)) return false;
            if ((ignoredLayers[a.gameObject.layer] & (1 << b.gameObject.layer)) != 0 || Physics.Ignoring(a, b)) return false;
            return p.min.y <= q.max.y && q.min.y <= p.max.y && p.min.z <= q.max.z && q.min.z <= p.max.z;
        }

        // OnTrigger<phase>(other) when either collider is a trigger, else OnCollision<phase>(Collision), to both sides.
        static void Send(Collider a, Collider b, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            Notify(a, b, message, trigger);
            Notify(b, a, message, trigger);
        }

        // Sends to the scripts on the collider's object and on its Rigidbody's object (disabled scripts too) that have
        // the message.
        static void Notify(Collider self, Collider other, string message, bool trigger)
        {
            if (self.destroyed || other.destroyed || !self.gameObject.activeInHierarchy) return;
            var receivers = new List<MonoBehaviour>();
            Receivers(self.gameObject, message, receivers);
            var body = self.attachedBody;
            if (body != null && body.gameObject != self.gameObject) Receivers(body.gameObject, message, receivers);
            if (receivers.Count == 0) return;
            object arg = trigger ? (object)other : Describe(self, other);
            foreach (var mb in receivers)
                if (!mb.destroyed && mb.gameObject.activeInHierarchy) Messages.Send(mb, message, arg);
        }

        static void Receivers(GameObject go, string message, List<MonoBehaviour> into)
        {
            foreach (var c in go.RawComponents)
                if (c is MonoBehaviour mb && !mb.destroyed && (Messages.Find(mb.GetType(), message, 1) ?? Messages.Find(mb.GetType(), message, 0)) != null)
                    into.Add(mb);
        }

        // The contact is the point of the other collider's box nearest to this one's centre, with that box's
        // face normal there, pointing towards this collider.
        static Collision Describe(Collider self, Collider other)
        {
            var box = other.bounds;
            var p = self.bounds.center;
            Vector3 min = box.min, max = box.max;
            var q = new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
            var normal = Vector3.zero;
            var d = p - q;
            if (d.sqrMagnitude > 0f)
            {
                float ax = Mathf.Abs(d.x), ay = Mathf.Abs(d.y), az = Mathf.Abs(d.z);
                if (ax >= ay && ax >= az) normal = new Vector3(Mathf.Sign(d.x), 0f, 0f);
                else if (ay >= az) normal = new Vector3(0f, Mathf.Sign(d.y), 0f);
                else normal = new Vector3(0f, 0f, Mathf.Sign(d.z));
            }
            else
            {
                // Inside the box: out through the nearest face.
                float[] gaps = { p.x - min.x, max.x - p.x, p.y - min.y, max.y - p.y, p.z - min.z, max.z - p.z };
                int best = 0;
                for (int i = 1; i < 6; i++) if (gaps[i] < gaps[best]) best = i;
                float sign = best % 2 == 0 ? -1f : 1f;
                if (best < 2) { normal = new Vector3(sign, 0f, 0f); q.x = sign < 0f ? min.x : max.x; }
                else if (best < 4) { normal = new Vector3(0f, sign, 0f); q.y = sign < 0f ? min.y : max.y; }
                else { normal = new Vector3(0f, 0f, sign); q.z = sign < 0f ? min.z : max.z; }
            }
            var selfBody = self.attachedBody;
            var otherBody = other.attachedBody;
            var relative = (otherBody != null ? otherBody.velocity : Vector3.zero) - (selfBody != null ? selfBody.velocity : Vector3.zero);
            return new Collision(other, new ContactPoint { m_Point = q, m_Normal = normal }, relative);
        }
    }
}
