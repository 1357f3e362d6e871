// Stand-in for the Unity engine (not Unity itself): plain 2D physics. Axis-aligned boxes, gravity,
// landing on solid boxes, trigger and collision messages, and Raycast.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var rb = t.gameObject.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        internal virtual (Vector2 min, Vector2 max) Bounds => ((Vector2)transform.position, (Vector2)transform.position);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;

        internal override (Vector2 min, Vector2 max) Bounds
        {
            get
            {
                var c = (Vector2)transform.position + offset;
                return (c - size / 2f, c + size / 2f);
            }
        }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        const float Touch = 1e-3f;

        /// <summary>
        /// The hit holds only the collider, null on a miss; unlike Unity's RaycastHit2D it has no
        /// point, normal, distance or fraction, and no implicit conversion to bool.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hit = new RaycastHit2D();
            float best = float.MaxValue;
            foreach (var c in Engine.Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                var (min, max) = c.Bounds;
                float t0 = 0, t1 = distance;
                if (!Slab(origin.x, direction.x, min.x, max.x, ref t0, ref t1) || !Slab(origin.y, direction.y, min.y, max.y, ref t0, ref t1)) continue;
                if (t0 < best)
                {
                    best = t0;
                    hit = new RaycastHit2D { collider = c };
                }
            }
            return hit;
        }

        static bool Slab(float o, float d, float min, float max, ref float t0, ref float t1)
        {
            if (Math.Abs(d) < 1e-9f) return o >= min && o <= max;
            float a = (min - o) / d, b = (max - o) / d;
            if (a > b) (a, b) = (b, a);
            t0 = Math.Max(t0, a);
            t1 = Math.Min(t1, b);
            return t0 <= t1;
        }

        static bool Overlap((Vector2 min, Vector2 max) a, (Vector2 min, Vector2 max) b, float slack)
            => a.min.x <= b.max.x + slack && b.min.x <= a.max.x + slack && a.min.y <= b.max.y + slack && b.min.y <= a.max.y + slack;

        /// <summary>One fixed step: bodies move, then contacts give their messages.</summary>
        internal static void Simulate(float dt)
        {
            var colliders = Engine.Colliders().ToList();
            foreach (var rb in Engine.Bodies())
            {
                if (rb.bodyType == RigidbodyType2D.Static) continue;
                // Gravity is a fixed -9.81 on y times gravityScale, not read from a settable
                // Physics2D.gravity as in Unity.
                if (rb.bodyType == RigidbodyType2D.Dynamic) rb.velocity.y += -9.81f * rb.gravityScale * dt;
                var move = rb.velocity * dt;
                var own = colliders.Where(c => !c.isTrigger && c.attachedRigidbody == rb).ToList();
                // Only falling dynamic bodies are stopped, and only by landing on the top of
                // another solid box; sideways and upward motion passes through other colliders,
                // unlike Unity's solver.
                if (move.y < 0 && rb.bodyType == RigidbodyType2D.Dynamic)
                {
                    foreach (var mine in own)
                    {
                        var (min, max) = mine.Bounds;
                        foreach (var other in colliders)
                        {
                            if (other.isTrigger || other.attachedRigidbody == rb) continue;
                            var (omin, omax) = other.Bounds;
                            if (min.x + move.x >= omax.x || max.x + move.x <= omin.x) continue;
                            if (min.y >= omax.y - Touch && min.y + move.y < omax.y)
                            {
                                move.y = Math.Max(move.y, omax.y - min.y);
                                rb.velocity.y = 0;
                            }
                        }
                    }
                }
                rb.transform.position += (Vector3)move;
            }
            Contacts(colliders);
        }

        static void Contacts(List<Collider2D> colliders)
        {
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var a = colliders[i];
                    var b = colliders[j];
                    var ra = a.attachedRigidbody;
                    var rb = b.attachedRigidbody;
                    // Any pair with at least one rigidbody gets messages, including a kinematic
                    // body against static solid colliders, which Unity by default does not report
                    // as collisions.
                    if (ra == null && rb == null || ra == rb) continue;
                    if (!Overlap(a.Bounds, b.Bounds, Touch)) continue;
                    now.Add((a, b));
                }
            foreach (var pair in now)
            {
                bool stay = Engine.physicsContacts.ContainsKey(pair);
                Engine.physicsContacts[pair] = true;
                Message(pair.Item1, pair.Item2, stay ? "Stay" : "Enter");
            }
            foreach (var pair in Engine.physicsContacts.Keys.Where(p => !now.Contains(p)).ToList())
            {
                Engine.physicsContacts.Remove(pair);
                Message(pair.Item1, pair.Item2, "Exit");
            }
        }

        static void Message(Collider2D a, Collider2D b, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            string name = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            Deliver(a, b, name, trigger);
            Deliver(b, a, name, trigger);
        }

        static void Deliver(Collider2D self, Collider2D other, string name, bool trigger)
        {
            if (self.destroyed) return;
            object arg = trigger ? other : new Collision2D { collider = other };
            var targets = new List<GameObject> { self.gameObject };
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (var g in targets) Engine.SendToBehaviours(g, name, arg);
        }
    }
}
