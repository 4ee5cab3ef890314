// Stand-in for Unity's core engine (UnityEngine): 2D colliders, point and ray tests, layers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }
        internal virtual Vector2 Size => Vector2.one;

        // World-space box: the transform's position plus the scaled offset, scaled size, rotation ignored.
        internal Rect Box()
        {
            Vector3 c = transform.TransformPoint(offset), s = transform.lossyScale;
            float w = Math.Abs(Size.x * s.x), h = Math.Abs(Size.y * s.y);
            return new Rect(c.x - w / 2, c.y - h / 2, w, h);
        }

        public bool OverlapPoint(Vector2 point)
        {
            Rect r = Box();
            return point.x >= r.xMin && point.x <= r.xMax && point.y >= r.yMin && point.y <= r.yMax;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Vector2 Size => size;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        /// <summary>
        /// A circle is tested as the square that encloses it, so points in the square's corners
        /// count as hits, unlike Unity, which tests the true circle.
        /// </summary>
        internal override Vector2 Size => new Vector2(radius * 2, radius * 2);
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public float distance { get; set; }
        public Transform transform => collider?.transform;
        /// <summary>
        /// Only the collider's own GameObject is searched for a Rigidbody2D, unlike Unity, which
        /// returns the collider's attached body, and that body may sit on a parent object.
        /// </summary>
        public Rigidbody2D rigidbody => collider?.GetComponent<Rigidbody2D>();
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    /// <summary>
    /// The body is empty here, with no velocity, mass or simulation; Unity's Rigidbody2D drives
    /// physics motion.
    /// </summary>
    public class Rigidbody2D : Component
    {
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        static IEnumerable<Collider2D> Colliders(int layerMask) => Object.FindObjectsOfType(typeof(Collider2D)).Cast<Collider2D>()
            .Where(c => c.live && (layerMask & (1 << c.gameObject.layer)) != 0);

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) => Raycast(origin, direction, distance, DefaultRaycastLayers);

        // A zero direction tests the point; otherwise the nearest box the ray enters within distance.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var best = new RaycastHit2D();
            float bestT = float.PositiveInfinity;
            Vector2 d = direction.normalized;
            foreach (Collider2D c in Colliders(layerMask))
            {
                Rect r = c.Box();
                float t0 = 0, t1 = d == Vector2.zero ? 0 : distance;
                if (Slab(origin.x, d.x, r.xMin, r.xMax, ref t0, ref t1) && Slab(origin.y, d.y, r.yMin, r.yMax, ref t0, ref t1) && t0 < bestT)
                {
                    bestT = t0;
                    best = new RaycastHit2D { collider = c, point = origin + d * t0, distance = t0 };
                }
            }
            return best;
        }

        static bool Slab(float o, float d, float min, float max, ref float t0, ref float t1)
        {
            if (d == 0)
            {
                return o >= min && o <= max;
            }
            float a = (min - o) / d, b = (max - o) / d;
            t0 = Math.Max(t0, Math.Min(a, b));
            t1 = Math.Min(t1, Math.Max(a, b));
            return t0 <= t1;
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) => Colliders(layerMask).FirstOrDefault(c => c.OverlapPoint(point));
    }

    public struct LayerMask
    {
        internal static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };

        public static string LayerToName(int layer) => names.TryGetValue(layer, out string n) ? n : layer < builtIn.Length ? builtIn[layer] ?? "" : "";
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++)
            {
                if (LayerToName(i) == layerName)
                {
                    return i;
                }
            }
            return -1;
        }
        public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(i => i >= 0).Aggregate(0, (m, i) => m | (1 << i));
    }
}
