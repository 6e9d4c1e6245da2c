// Stand-in for UnityEngine (Unity engine): 2D physics: Collider2D, CircleCollider2D, PolygonCollider2D, Rigidbody2D, Physics2D.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        internal bool Active => enabled && !destroyed && gameObject.Live;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal Vector2 Center => transform.position + transform.rotation * (Vector3)offset;
    }

    // Only a type here: it never overlaps anything.
    public class PolygonCollider2D : Collider2D
    {
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
    }

    public static class Physics2D
    {
        public const int AllLayers = -1;

        // Pairs (by object id) that overlapped at the last check.
        static HashSet<long> touching = new HashSet<long>();
        // The layer collision matrix: pairs of layers that send each other no trigger messages.
        static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) ignoredLayers.Add(Layers(layer1, layer2));
            else ignoredLayers.Remove(Layers(layer1, layer2));
        }

        static (int, int) Layers(int a, int b) => a < b ? (a, b) : (b, a);

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = AllLayers)
        {
            foreach (CircleCollider2D c in Circles())
                if (Hits(c, point, radius, layerMask)) return c;
            return null;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = AllLayers)
        {
            return Circles().FindAll(c => Hits(c, point, radius, layerMask)).ToArray();
        }

        static bool Hits(CircleCollider2D c, Vector2 point, float radius, int mask)
        {
            float r = c.radius + radius;
            return ((1 << c.gameObject.layer) & mask) != 0 && (c.Center - point).sqrMagnitude < r * r;
        }

        static List<CircleCollider2D> Circles()
        {
            var list = new List<CircleCollider2D>();
            foreach (GameObject go in Engine.objects)
                if (go.Live)
                    foreach (Component c in go.components)
                        if (c is CircleCollider2D circle && circle.enabled) list.Add(circle);
            return list;
        }

        // One physics step: bodies move by their velocity, then new overlaps send OnTriggerEnter2D.
        internal static void Step()
        {
            foreach (GameObject go in Engine.objects.ToArray())
                if (go.Live && go.GetComponent<Rigidbody2D>() is Rigidbody2D body && body.velocity != Vector2.zero)
                    go.transform.position += (Vector3)(body.velocity * Time.fixedDeltaTime);

            List<CircleCollider2D> all = Circles();
            float cell = 1f;
            foreach (CircleCollider2D c in all) cell = Math.Max(cell, 2f * c.radius);
            // A cell hash: overlapping circles sit in the same or a neighbouring cell.
            var grid = new Dictionary<(int, int), List<int>>();
            var centers = new Vector2[all.Count];
            // As in Unity, a pair sends trigger messages only when one side has a Rigidbody2D.
            bool[] bodied = all.ConvertAll(HasBody).ToArray();
            var now = new HashSet<long>();
            var fresh = new List<(CircleCollider2D, CircleCollider2D)>();
            for (int i = 0; i < all.Count; i++)
            {
                Vector2 p = centers[i] = all[i].Center;
                int cx = (int)MathF.Floor(p.x / cell), cy = (int)MathF.Floor(p.y / cell);
                for (int dx = -1; dx <= 1; dx++)
                    for (int dy = -1; dy <= 1; dy++)
                        if (grid.TryGetValue((cx + dx, cy + dy), out List<int> near))
                            foreach (int j in near)
                            {
                                float r = all[i].radius + all[j].radius;
                                if (all[i].gameObject == all[j].gameObject || !bodied[i] && !bodied[j] || (centers[i] - centers[j]).sqrMagnitude >= r * r
                                    || ignoredLayers.Contains(Layers(all[i].gameObject.layer, all[j].gameObject.layer))) continue;
                                long key = Key(all[i], all[j]);
                                now.Add(key);
                                if (!touching.Contains(key)) fresh.Add((all[j], all[i]));
                            }
                if (!grid.TryGetValue((cx, cy), out List<int> here)) grid[(cx, cy)] = here = new List<int>();
                here.Add(i);
            }
            touching = now;
            foreach (var (a, b) in fresh)
            {
                // A pair broken by an earlier message counts again once both are back.
                if (!a.Active || !b.Active)
                {
                    touching.Remove(Key(a, b));
                    continue;
                }
                Send(a, b);
                // The second side still hears of it unless the first call took it away.
                if (b.Active) Send(b, a);
            }
        }

        static bool HasBody(Component c)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
                if (t.GetComponent<Rigidbody2D>() != null) return true;
            return false;
        }

        static long Key(Collider2D a, Collider2D b) => a.id < b.id ? (long)a.id << 32 | (uint)b.id : (long)b.id << 32 | (uint)a.id;

        static void Send(Collider2D to, Collider2D other)
        {
            foreach (Component c in to.gameObject.components.ToArray()) Engine.Message(c, "OnTriggerEnter2D", other);
        }

        internal static void Reset() => touching.Clear();
    }
}
