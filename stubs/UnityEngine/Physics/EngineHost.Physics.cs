// Part of the Unity engine stand-in: the host-only API for physics contacts. There is no collision solver, so the
// host or a test says when two colliders touch, keep touching and come apart, and the messages go out at once.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        // OnTriggerEnter(other) when either collider is a trigger, else OnCollisionEnter(Collision), to both sides.
        // Nothing is sent for a disabled collider, an inactive object or a pair told to ignore each other.
        public static void Touch(Collider a, Collider b) { SendContact(a, b, "Enter", true); }

        // OnTriggerStay / OnCollisionStay to both sides, under the same conditions.
        public static void StayTouching(Collider a, Collider b) { SendContact(a, b, "Stay", true); }

        // OnTriggerExit / OnCollisionExit to both sides, even if a collider was switched off meanwhile.
        public static void Separate(Collider a, Collider b) { SendContact(a, b, "Exit", false); }

        static void SendContact(Collider a, Collider b, string phase, bool needLive)
        {
            if (a == null || b == null) return;
            if (needLive && (!a.IsLive || !b.IsLive || Physics.Ignoring(a, b))) return;
            bool trigger = a.isTrigger || b.isTrigger;
            Notify(a, b, phase, trigger);
            Notify(b, a, phase, trigger);
        }

        // Sends to the scripts on the collider's object and on its Rigidbody's object (disabled scripts too).
        static void Notify(Collider self, Collider other, string phase, bool trigger)
        {
            if (self.gameObject == null || !self.gameObject.activeInHierarchy) return;
            object arg = trigger ? (object)other : Describe(self, other);
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            var objects = new List<GameObject> { self.gameObject };
            var body = self.attachedBody;
            if (body != null && body.gameObject != self.gameObject) objects.Add(body.gameObject);
            foreach (var go in objects)
                foreach (var mb in go.GetComponents<MonoBehaviour>())
                    if (!mb.destroyed && go.activeInHierarchy) Messages.Send(mb, message, arg);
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
