// Stand-in for the Unity engine (UnityEngine): 2D colliders, Rigidbody2D (nothing moves by itself), Physics2D queries and trigger enter/exit, LayerMask. Not the engine: no rendering, audio or physics simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A circle (radius r) or an axis-aligned box (half size h) in world space.</summary>
    internal struct Shape
    {
        public bool circle;
        public Vector2 c, h;
        public float r;

        public bool Contains(Vector2 p) => circle ? (p - c).sqrMagnitude <= r * r : Math.Abs(p.x - c.x) <= h.x && Math.Abs(p.y - c.y) <= h.y;

        public bool Overlaps(Shape o)
        {
            if (circle && o.circle) return (c - o.c).magnitude <= r + o.r;
            if (!circle && !o.circle) return Math.Abs(c.x - o.c.x) <= h.x + o.h.x && Math.Abs(c.y - o.c.y) <= h.y + o.h.y;
            Shape box = circle ? o : this, round = circle ? this : o;
            var nearest = new Vector2(Mathf.Clamp(round.c.x, box.c.x - box.h.x, box.c.x + box.h.x), Mathf.Clamp(round.c.y, box.c.y - box.h.y, box.c.y + box.h.y));
            return (nearest - round.c).magnitude <= round.r;
        }

        /// <summary>The fraction (0..1) of segment a-b where it first touches the shape; 0 if a is inside; -1 if never.</summary>
        public float Enter(Vector2 a, Vector2 b)
        {
            if (Contains(a)) return 0;
            Vector2 d = b - a;
            if (circle)
            {
                Vector2 f = a - c;
                float qa = Vector2.Dot(d, d), qb = 2 * Vector2.Dot(f, d), qc = Vector2.Dot(f, f) - r * r;
                float disc = qb * qb - 4 * qa * qc;
                if (qa == 0 || disc < 0) return -1;
                float t = (-qb - MathF.Sqrt(disc)) / (2 * qa);
                return t >= 0 && t <= 1 ? t : -1;
            }
            float tMin = 0, tMax = 1;
            if (!Slab(a.x, d.x, c.x - h.x, c.x + h.x, ref tMin, ref tMax) || !Slab(a.y, d.y, c.y - h.y, c.y + h.y, ref tMin, ref tMax)) return -1;
            return tMin;
        }

        static bool Slab(float a, float d, float min, float max, ref float tMin, ref float tMax)
        {
            if (d == 0) return a >= min && a <= max;
            float t1 = (min - a) / d, t2 = (max - a) / d;
            if (t1 > t2) (t1, t2) = (t2, t1);
            tMin = Math.Max(tMin, t1);
            tMax = Math.Min(tMax, t2);
            return tMin <= tMax;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;

        internal Vector2 WorldCenter => transform.position;

        internal abstract Shape WorldShape { get; }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        /// <summary>
        /// The radius scales by the x scale alone, and the centre is always the transform position.
        /// Unity's CircleCollider2D scales by the larger of the x and y scales and adds its offset.
        /// </summary>
        internal override Shape WorldShape => new Shape { circle = true, c = WorldCenter, r = radius * Math.Abs(transform.lossyScale.x) };
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Shape WorldShape
        {
            get
            {
                Vector3 s = transform.lossyScale;
                // The box always stays on the world axes. Unity's BoxCollider2D turns with its
                // object's rotation.
                return new Shape { c = WorldCenter, h = new Vector2(size.x * Math.Abs(s.x) / 2, size.y * Math.Abs(s.y) / 2) };
            }
        }
    }

    /// <summary>Keeps velocity; AddForce changes it by force (mass 1) unless kinematic. Nothing moves by itself.</summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool isKinematic;

        public void AddForce(Vector2 force)
        {
            // The whole force goes into velocity at once. In Unity the default force mode spreads
            // it over a physics step and divides it by mass.
            if (!isKinematic) velocity += force;
        }
    }

    public class Collision2D
    {
        public Vector2 relativeVelocity;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;

        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public struct LayerMask
    {
        public static int NameToLayer(string layerName)
        {
            switch (layerName)
            {
                case "Default": return 0;
                case "TransparentFX": return 1;
                case "Ignore Raycast": return 2;
                case "Water": return 4;
                case "UI": return 5;
                // Only Unity's built-in layer names are known here. A layer added in a project
                // gives -1 in this stub, where Unity gives its index.
                default: return -1;
            }
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        internal static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        internal static readonly List<(Collider2D, Collider2D)> dropped = new List<(Collider2D, Collider2D)>();

        /// <summary>A collider was disabled or deactivated: its overlaps end (exits come in the next step).</summary>
        internal static void Drop(Collider2D c)
        {
            foreach (var pair in touching)
            {
                if (pair.Item1 == (object)c || pair.Item2 == (object)c) dropped.Add(pair);
            }
            foreach (var pair in dropped) touching.Remove(pair);
        }

        /// <summary>Enabled colliders on active objects whose layer is in the mask, in creation order.</summary>
        static List<Collider2D> Colliders(int layerMask)
        {
            var list = new List<Collider2D>();
            foreach (GameObject go in EngineHost.objects)
            {
                if ((layerMask & (1 << go.layer)) == 0 || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (c is Collider2D col && col.enabled && !col.destroyed) list.Add(col);
                }
            }
            return list;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            var circle = new Shape { circle = true, c = point, r = radius };
            return Colliders(layerMask).FindAll(c => c.WorldShape.Overlaps(circle)).ToArray();
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit2D> hits = Cast(start, end, layerMask);
            return hits.Count > 0 ? hits[0] : default;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit2D> hits = Ray(origin, direction, distance, layerMask);
            return hits.Count > 0 ? hits[0] : default;
        }

        /// <summary>Fills results nearest first; a zero direction gives every collider containing the origin.</summary>
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit2D> hits = Ray(origin, direction, distance, layerMask);
            int n = Math.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, n);
            return n;
        }

        static List<RaycastHit2D> Ray(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            if (direction == Vector2.zero) return Cast(origin, origin, layerMask);
            return Cast(origin, origin + direction.normalized * Math.Min(distance, 100000f), layerMask);
        }

        static List<RaycastHit2D> Cast(Vector2 a, Vector2 b, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Colliders(layerMask))
            {
                float t = c.WorldShape.Enter(a, b);
                if (t < 0) continue;
                hits.Add(new RaycastHit2D { collider = c, point = a + (b - a) * t, distance = (b - a).magnitude * t });
            }
            // A stable sort keeps creation order between equal distances.
            var sorted = new List<RaycastHit2D>();
            foreach (RaycastHit2D hit in hits)
            {
                int i = sorted.FindLastIndex(h => h.distance <= hit.distance);
                sorted.Insert(i + 1, hit);
            }
            return sorted;
        }

        /// <summary>One frame's trigger step: exits for pairs that no longer overlap, then enters for new ones.</summary>
        internal static void Step()
        {
            List<Collider2D> all = Colliders(~0);
            var now = new HashSet<(Collider2D, Collider2D)>();
            var entered = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    // A pair counts even when neither object has a Rigidbody2D. Unity sends
                    // trigger messages only when at least one of the two has one.
                    if ((!a.isTrigger && !b.isTrigger) || a.gameObject == b.gameObject || !a.WorldShape.Overlaps(b.WorldShape)) continue;
                    var pair = a.instanceId < b.instanceId ? (a, b) : (b, a);
                    now.Add(pair);
                    if (!touching.Contains(pair)) entered.Add(pair);
                }
            }
            var exited = new List<(Collider2D, Collider2D)>(dropped);
            dropped.Clear();
            foreach (var pair in touching)
            {
                if (!now.Contains(pair)) exited.Add(pair);
            }
            touching = now;
            foreach (var (a, b) in exited)
            {
                if (a.destroyed || b.destroyed) continue;
                Notify(a, "OnTriggerExit2D", b);
                Notify(b, "OnTriggerExit2D", a);
            }
            foreach (var (a, b) in entered)
            {
                Notify(a, "OnTriggerEnter2D", b);
                Notify(b, "OnTriggerEnter2D", a);
            }
        }

        /// <summary>Calls the message on every behaviour of the collider's object, if that object is still active.</summary>
        static void Notify(Collider2D self, string message, Collider2D other)
        {
            GameObject go = self.gameObject;
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b && !b.destroyed) EngineHost.Send(b, message, other);
            }
        }
    }
}
