// Stand-in for UnityEngine.Physics2D (Unity engine), plain 2D physics without contact solving:
// each fixed step (PlayerLoop.physicsStep) moves the live Rigidbody2Ds by velocity, gravity and
// forces, holds their joints, and sends OnTrigger*2D / OnCollision*2D (Enter, Stay, Exit) to the
// objects of colliders that overlap, as Unity does: trigger messages when either is a trigger,
// collision messages when neither is and one of them has a non-kinematic body.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        static readonly List<Collider2D> colliders = new List<Collider2D>();
        static readonly List<Joint2D> joints = new List<Joint2D>();
        /// <summary>The pairs touching after the last step, and whether as a trigger.</summary>
        static Dictionary<(Collider2D, Collider2D), bool> contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        static Physics2D() { PlayerLoop.physicsStep += Step; }
        internal static void Register(Rigidbody2D b) { bodies.Add(b); }
        internal static void Register(Collider2D c) { colliders.Add(c); }
        internal static void Register(Joint2D j) { joints.Add(j); }

        static bool Live(Component c)
        {
            return c && c.gameObject != null && !c.gameObject.asset && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
        }
        static T[] LiveOf<T>(List<T> list) where T : Component
        {
            list.RemoveAll(c => !c);
            return list.FindAll(Live).ToArray();
        }

        /// <summary>
        /// Every live collider is tested whatever its layer, unlike Unity, whose default mask for
        /// this query leaves out the Ignore Raycast layer.
        /// </summary>
        public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results)
        {
            int n = 0;
            foreach (var c in LiveOf(colliders))
            {
                if (n >= results.Length) break;
                var poly = c.Shape(out var center, out var r);
                if (poly != null ? Inside(poly, point) : (point - center).sqrMagnitude <= r * r) results[n++] = c;
            }
            return n;
        }

        static void Step()
        {
            float dt = Time.fixedDeltaTime;
            var liveJoints = LiveOf(joints);
            foreach (var j in liveJoints) { var b = Body(j); if (b != null) j.Pull(b, dt); }
            foreach (var b in LiveOf(bodies))
            {
                // Drag is not applied, unlike Unity, where a body's linear and angular drag slow
                // it each step.
                if (!b.isKinematic) b.velocity += (gravity * b.gravityScale + b.force * b.inverseMass) * dt;
                b.force = Vector2.zero;
                var t = b.transform;
                if (b.velocity != Vector2.zero) t.position += (Vector3)(b.velocity * dt);
                if (b.fixedAngle) b.angularVelocity = 0f;
                else if (b.angularVelocity != 0f) t.rotation = Quaternion.AngleAxis(b.angularVelocity * dt, Vector3.forward) * t.rotation;
            }
            foreach (var j in liveJoints) { var b = Body(j); if (b != null) j.Hold(b, dt); }
            Touch(liveJoints);
        }

        static Rigidbody2D Body(Joint2D j)
        {
            var b = j.gameObject.GetComponentInParent<Rigidbody2D>();
            return b != null && Live(b) ? b : null;
        }

        /// <summary>Finds the overlapping pairs and sends Enter, Stay and Exit.</summary>
        static void Touch(Joint2D[] liveJoints)
        {
            var apart = new HashSet<(Rigidbody2D, Rigidbody2D)>();
            foreach (var j in liveJoints)
                if (!j.collideConnected && j.connectedBody != null) { var b = Body(j); apart.Add((b, j.connectedBody)); apart.Add((j.connectedBody, b)); }
            var live = LiveOf(colliders);
            Array.Sort(live, (x, y) => x.GetInstanceID().CompareTo(y.GetInstanceID()));
            var shapes = new (Vector2[] poly, Vector2 c, float r, Rigidbody2D body)[live.Length];
            for (int i = 0; i < live.Length; i++)
            {
                var body = live[i].attachedRigidbody;
                shapes[i] = (live[i].Shape(out var c, out var r), c, r, body != null && Live(body) ? body : null);
            }
            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            for (int i = 0; i < live.Length; i++)
                for (int k = i + 1; k < live.Length; k++)
                {
                    var (pa, ca, ra, ba) = shapes[i];
                    var (pb, cb, rb, bb) = shapes[k];
                    // No layer collision matrix is consulted, so colliders on any two layers can
                    // meet, unlike Unity, which skips pairs whose layers are set to ignore each
                    // other.
                    if ((ba == null && bb == null) || ba == bb || apart.Contains((ba, bb))) continue;
                    bool trigger = live[i].isTrigger || live[k].isTrigger;
                    if (!trigger && (ba == null || ba.isKinematic) && (bb == null || bb.isKinematic)) continue;
                    if (Overlap(pa, ca, ra, pb, cb, rb)) now[(live[i], live[k])] = trigger;
                }
            var before = contacts;
            contacts = now;
            foreach (var p in before)
                if (!now.TryGetValue(p.Key, out var t) || t != p.Value) Send(p.Key, p.Value, "Exit");
            foreach (var p in now)
                Send(p.Key, p.Value, before.TryGetValue(p.Key, out var t) && t == p.Value ? "Stay" : "Enter");
        }

        static void Send((Collider2D, Collider2D) pair, bool trigger, string phase)
        {
            var (a, b) = pair;
            // A pair whose collider has been destroyed gets no Exit here, unlike Unity, which by
            // default (Physics2D.callbacksOnDisable) still sends the Exit message.
            if (!a || !b) return;
            string name = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            // Only the other collider and its body are given, unlike Unity's Collision2D, which
            // also reports contact points and relative velocity.
            SendTo(a, name, trigger ? (object)b : new Collision2D { collider = b, rigidbody = b.attachedRigidbody });
            SendTo(b, name, trigger ? (object)a : new Collision2D { collider = a, rigidbody = a.attachedRigidbody });
        }

        /// <summary>To the collider's object and to its body's object when that is another.</summary>
        static void SendTo(Collider2D c, string name, object arg)
        {
            var body = c.attachedRigidbody;
            foreach (var go in body != null && body.gameObject != c.gameObject ? new[] { c.gameObject, body.gameObject } : new[] { c.gameObject })
            {
                try { go.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver); }
                catch (System.Reflection.TargetInvocationException e) { PlayerLoop.Report(e.InnerException); }
            }
        }

        static bool Overlap(Vector2[] pa, Vector2 ca, float ra, Vector2[] pb, Vector2 cb, float rb)
        {
            if (pa == null && pb == null) return (ca - cb).sqrMagnitude <= (ra + rb) * (ra + rb);
            if (pa == null) return CircleTouches(ca, ra, pb);
            if (pb == null) return CircleTouches(cb, rb, pa);
            return !Separated(pa, pb) && !Separated(pb, pa);
        }

        /// <summary>Whether an edge normal of p separates the two convex polygons.</summary>
        static bool Separated(Vector2[] p, Vector2[] q)
        {
            for (int i = 0; i < p.Length; i++)
            {
                var e = p[(i + 1) % p.Length] - p[i];
                var axis = new Vector2(-e.y, e.x);
                float pmin = float.MaxValue, pmax = float.MinValue, qmin = float.MaxValue, qmax = float.MinValue;
                foreach (var v in p) { float d = Vector2.Dot(v, axis); pmin = Math.Min(pmin, d); pmax = Math.Max(pmax, d); }
                foreach (var v in q) { float d = Vector2.Dot(v, axis); qmin = Math.Min(qmin, d); qmax = Math.Max(qmax, d); }
                if (pmax < qmin || qmax < pmin) return true;
            }
            return false;
        }

        static bool CircleTouches(Vector2 c, float r, Vector2[] p)
        {
            if (Inside(p, c)) return true;
            for (int i = 0; i < p.Length; i++)
            {
                Vector2 a = p[i], e = p[(i + 1) % p.Length] - a;
                float t = e.sqrMagnitude > 0f ? Mathf.Clamp01(Vector2.Dot(c - a, e) / e.sqrMagnitude) : 0f;
                if ((a + e * t - c).sqrMagnitude <= r * r) return true;
            }
            return false;
        }

        /// <summary>Whether the point is inside the convex polygon (either winding).</summary>
        static bool Inside(Vector2[] p, Vector2 c)
        {
            bool pos = false, neg = false;
            for (int i = 0; i < p.Length; i++)
            {
                Vector2 e = p[(i + 1) % p.Length] - p[i], v = c - p[i];
                float cross = e.x * v.y - e.y * v.x;
                if (cross > 0f) pos = true; else if (cross < 0f) neg = true;
            }
            return !(pos && neg);
        }
    }
}
