// Stand-in for the Unity engine (not Unity): 2-D physics queries over collider bounds (axis aligned: size,
// offset and the transform's position and scale), layers, and trigger enter/exit sent as objects move.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        [SerializeField] Vector2 m_Offset;
        public Vector2 offset { get => m_Offset; set { m_Offset = value; transform?.Moved(); } }
        internal virtual Vector2 LocalSize => Vector2.one;
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 c = transform.TransformPoint(offset);
                Vector2 l = LocalSize;
                return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(Mathf.Abs(l.x * s.x), Mathf.Abs(l.y * s.y), 0));
            }
        }
        public bool OverlapPoint(Vector2 p) { Bounds b = bounds; return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y; }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;
        public Vector2 size { get => m_Size; set { m_Size = value; transform?.Moved(); } }
        internal override Vector2 LocalSize => m_Size;
    }

    /// <summary>Its bounds are those of the object's sprite (SpriteRenderer), as Unity's generated outline.</summary>
    public class PolygonCollider2D : Collider2D
    {
        internal override Vector2 LocalSize
        {
            get
            {
                SpriteRenderer r = GetComponent<SpriteRenderer>();
                return r != null ? r.LocalSize : Vector2.one;
            }
        }
    }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    /// <summary>
    /// Only bodyType is kept here, while Unity's Rigidbody2D also has velocity, mass, gravityScale
    /// and the like.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType;
    }

    /// <summary>
    /// Only collider and point are filled here, while Unity's hit also reports distance, normal,
    /// fraction and rigidbody.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public struct LayerMask
    {
        /// <summary>Layer names by number; the scene building names its layers here (Unity's project settings).</summary>
        public static readonly string[] layerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };
        public int value;
        public static int GetMask(params string[] names) => names.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
        public static int NameToLayer(string name) => System.Array.IndexOf(layerNames, name);
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static bool queriesHitTriggers = true;

        static IEnumerable<Collider2D> Colliders(int layerMask) =>
            Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0 && (queriesHitTriggers || !c.isTrigger));

        // Nearest to the camera first (smallest z), then the last drawn.
        static IEnumerable<Collider2D> Ordered(IEnumerable<Collider2D> cs) => cs.Reverse().OrderBy(c => c.transform.position.z);

        /// <summary>A ray along direction; a zero direction is a point query, as the project uses it.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit2D>();
            if (direction == Vector2.zero)
            {
                foreach (Collider2D c in Ordered(Colliders(layerMask)))
                    if (c.OverlapPoint(origin)) hits.Add(new RaycastHit2D { collider = c, point = origin });
                return hits.ToArray();
            }
            Vector2 d = direction.normalized;
            foreach (Collider2D c in Colliders(layerMask))
            {
                Bounds b = c.bounds;
                float tmin = 0, tmax = distance;
                bool miss = false;
                for (int i = 0; i < 2 && !miss; i++)
                {
                    float o = origin[i], v = d[i], lo = b.min[i], hi = b.max[i];
                    if (Mathf.Abs(v) < 1e-8f) { if (o < lo || o > hi) miss = true; continue; }
                    float t1 = (lo - o) / v, t2 = (hi - o) / v;
                    tmin = Mathf.Max(tmin, Mathf.Min(t1, t2)); tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
                    if (tmin > tmax) miss = true;
                }
                if (!miss) hits.Add(new RaycastHit2D { collider = c, point = origin + d * tmin });
            }
            return hits.OrderBy(h => Vector2.Distance(origin, h.point)).ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();

        /// <summary>
        /// The angle is ignored and the box stays axis aligned, while Unity rotates the query box
        /// by it.
        /// </summary>
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
        {
            var box = new Bounds(point, size);
            return Colliders(layerMask).Where(c => c.bounds.Intersects(box)).ToArray();
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) =>
            Ordered(Colliders(layerMask)).FirstOrDefault(c => c.OverlapPoint(point));

        #region Triggers
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        /// <summary>Trigger enter/exit between a trigger and another collider, one of them with a Rigidbody2D.</summary>
        internal static void UpdateTriggers()
        {
            var all = Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject) continue;
                    if (a.GetComponentInParent<Rigidbody2D>() == null && b.GetComponentInParent<Rigidbody2D>() == null) continue;
                    if (a.bounds.Intersects(b.bounds)) now.Add((a, b));
                }
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToList()) Send(pair, "OnTriggerEnter2D");
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToList()) if (pair.Item1 && pair.Item2) Send(pair, "OnTriggerExit2D");
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Send((Collider2D a, Collider2D b) pair, string message)
        {
            Engine.Call(pair.a.gameObject, message, pair.b);
            if (pair.a && pair.b) Engine.Call(pair.b.gameObject, message, pair.a);
        }
        #endregion
    }
}
