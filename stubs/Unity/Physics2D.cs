// Stand-in for Unity's 2D physics (not Unity's code): colliders whose bounds begin to overlap get OnTriggerEnter2D/OnCollisionEnter2D.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        internal virtual Vector2 Extents => Vector2.zero;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override Vector2 Extents => size * 0.5f;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Vector2 Extents => new Vector2(radius, radius);
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        internal override Vector2 Extents
        {
            get
            {
                Vector2 e = Vector2.zero;
                foreach (Vector2 p in points)
                {
                    e = new Vector2(Math.Max(e.x, Math.Abs(p.x)), Math.Max(e.y, Math.Abs(p.y)));
                }
                return e;
            }
        }
    }

    public class Collision2D
    {
        internal Collision2D(Collider2D other)
        {
            collider = other;
        }

        public Collider2D collider { get; }
        public GameObject gameObject => collider.gameObject;
    }

    public class Collider : Component
    {
    }

    public class Collision
    {
    }

    internal static class Physics2D
    {
        static HashSet<long> touching = new HashSet<long>();

        internal static void Clear() => touching.Clear();

        internal static void Step(List<GameObject> objects)
        {
            List<Collider2D> all = new List<Collider2D>();
            List<float> box = new List<float>();
            foreach (GameObject go in objects)
            {
                foreach (Component c in go.components)
                {
                    if (c is Collider2D col && col.enabled && go.activeInHierarchy)
                    {
                        // Rotation is ignored and each shape is tested as its axis-aligned box
                        // here. A circle of radius 0.5 at the origin therefore reaches the point
                        // (0.45, 0.45), which lies outside the circle. Unity tests the true,
                        // rotated shape.
                        Vector3 p = c.transform.position, e = Vector3.Scale(col.Extents, c.transform.lossyScale);
                        all.Add(col);
                        box.AddRange(new[] { p.x, p.y, Mathf.Abs(e.x), Mathf.Abs(e.y) });
                    }
                }
            }
            float[] f = box.ToArray();
            HashSet<long> now = new HashSet<long>();
            List<(Collider2D, Collider2D)> began = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    // Pairs are reported here without any Rigidbody2D and are never pushed apart.
                    // In Unity, contacts need a Rigidbody2D on at least one of the pair.
                    if (Math.Abs(f[4 * i] - f[4 * j]) < f[4 * i + 2] + f[4 * j + 2] && Math.Abs(f[4 * i + 1] - f[4 * j + 1]) < f[4 * i + 3] + f[4 * j + 3]
                        && !ReferenceEquals(a.go, b.go))
                    {
                        long key = (long)Mathf.Min(a.id, b.id) << 32 | (uint)Mathf.Max(a.id, b.id);
                        now.Add(key);
                        if (!touching.Contains(key))
                        {
                            began.Add((a, b));
                        }
                    }
                }
            }
            touching = now;
            foreach ((Collider2D a, Collider2D b) in began)
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Notify(a.go, "OnTriggerEnter2D", b);
                    Notify(b.go, "OnTriggerEnter2D", a);
                }
                else
                {
                    Notify(a.go, "OnCollisionEnter2D", new Collision2D(b));
                    Notify(b.go, "OnCollisionEnter2D", new Collision2D(a));
                }
            }
        }

        static void Notify(GameObject go, string message, object arg)
        {
            if (go && go.activeInHierarchy)
            {
                foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
                {
                    if (b.awoken && !b.destroyed)
                    {
                        Host.Send(b, message, arg);
                    }
                }
            }
        }
    }
}
