// Stand-in for Unity's Physics2D module (Collider2D and its shapes): each shape is reduced to an
// axis-aligned box around its transform (circles stay true circles for overlaps); no solver.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A collider's shape in world space: an axis-aligned box, with the circle or polygon it bounds.</summary>
    internal struct Shape
    {
        public float x0, y0, x1, y1;      // axis-aligned bounds
        public bool circle;
        public float cx, cy, r;           // circle centre and radius when circle
        public Vector2[] poly;            // world points of a polygon, else null

        public static Shape Box(IEnumerable<Vector2> pts)
        {
            var s = new Shape { x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue };
            foreach (Vector2 p in pts)
            {
                s.x0 = Math.Min(s.x0, p.x); s.y0 = Math.Min(s.y0, p.y);
                s.x1 = Math.Max(s.x1, p.x); s.y1 = Math.Max(s.y1, p.y);
            }
            return s;
        }

        public static Shape Circle(float cx, float cy, float r) =>
            new Shape { x0 = cx - r, y0 = cy - r, x1 = cx + r, y1 = cy + r, circle = true, cx = cx, cy = cy, r = r };

        /// <summary>Interiors overlap (shapes that only touch at an edge do not).</summary>
        public static bool Overlap(Shape a, Shape b)
        {
            if (a.circle && b.circle)
            {
                float dx = a.cx - b.cx, dy = a.cy - b.cy, rr = a.r + b.r;
                return dx * dx + dy * dy < rr * rr;
            }
            if (a.circle) return b.CircleHits(a.cx, a.cy, a.r);
            if (b.circle) return a.CircleHits(b.cx, b.cy, b.r);
            return a.x0 < b.x1 && b.x0 < a.x1 && a.y0 < b.y1 && b.y0 < a.y1;
        }

        /// <summary>A circle overlaps this shape (its box, or its circle).</summary>
        public bool CircleHits(float px, float py, float radius)
        {
            float qx = circle ? cx : Math.Clamp(px, x0, x1), qy = circle ? cy : Math.Clamp(py, y0, y1);
            float reach = circle ? radius + r : radius;
            float dx = px - qx, dy = py - qy;
            return dx * dx + dy * dy < reach * reach || (!circle && px >= x0 && px <= x1 && py >= y0 && py <= y1);
        }

        public bool Contains(float px, float py)
        {
            if (circle) return (px - cx) * (px - cx) + (py - cy) * (py - cy) <= r * r;
            if (px < x0 || px > x1 || py < y0 || py > y1) return false;
            if (poly == null) return true;
            bool inside = false;   // even-odd rule over the polygon's edges
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
            {
                Vector2 a = poly[i], b = poly[j];
                if ((a.y > py) != (b.y > py) && px < (b.x - a.x) * (py - a.y) / (b.y - a.y) + a.x)
                    inside = !inside;
            }
            return inside;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        /// <summary>The shape in world space, from the transform's position, z rotation and lossy scale.</summary>
        internal abstract Shape WorldShape();

        /// <summary>Maps a point of the collider's local space to world x/y.</summary>
        internal Vector2 ToWorld(Vector2 local)
        {
            Transform t = transform;
            Vector3 p = t.position, s = t.lossyScale;
            Quaternion q = t.rotation;
            float vx = local.x * s.x, vy = local.y * s.y;
            // v' = v + w*u + q.xyz × u, with u = 2 (q.xyz × v) and v.z = 0
            float ux = -2f * q.z * vy, uy = 2f * q.z * vx, uz = 2f * (q.x * vy - q.y * vx);
            return new Vector2(p.x + vx + q.w * ux + (q.y * uz - q.z * uy),
                               p.y + vy + q.w * uy + (q.z * ux - q.x * uz));
        }

        internal Shape BoxShape(Vector2 size) =>
            Shape.Box(new[] { -1f, 1f }.SelectMany(sx => new[] { -1f, 1f }.Select(sy =>
                ToWorld(new Vector2(sx * size.x / 2f, sy * size.y / 2f)))));

        internal bool Live => this != null && isActiveAndEnabled;

        public Bounds bounds
        {
            get
            {
                Shape s = WorldShape();
                return new Bounds(new Vector3((s.x0 + s.x1) / 2f, (s.y0 + s.y1) / 2f, transform.position.z),
                                  new Vector3(s.x1 - s.x0, s.y1 - s.y0, 0f));
            }
        }

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        /// <summary>Same body: both are attached to one Rigidbody2D, so they never touch each other.</summary>
        internal static bool Siblings(Rigidbody2D a, Rigidbody2D b) => !ReferenceEquals(a, null) && ReferenceEquals(a, b);

        /// <summary>Touching now: both enabled and active, shapes overlapping, not parts of one body.</summary>
        public bool IsTouching(Collider2D collider)
        {
            if (ReferenceEquals(collider, null) || ReferenceEquals(collider, this) || !Live || !collider.Live) return false;
            if (Siblings(attachedRigidbody, collider.attachedRigidbody)) return false;
            return Shape.Overlap(WorldShape(), collider.WorldShape());
        }

        public bool OverlapPoint(Vector2 point) => Live && WorldShape().Contains(point.x, point.y);

        /// <summary>Fills results with the colliders overlapping this one that pass the filter (a default filter leaves triggers out).</summary>
        public int OverlapCollider(ContactFilter2D contactFilter, List<Collider2D> results)
        {
            results.Clear();
            if (!Live) return 0;
            Shape me = WorldShape();
            foreach (Collider2D c in Physics2D.Colliders())
                if (c != this && contactFilter.Accepts(c) && Shape.Overlap(me, c.WorldShape()))
                    results.Add(c);
            return results.Count;
        }

        /// <summary>
        /// Moves this shape's bounds along direction up to distance and reports every collider in the
        /// way, nearest first. Colliders already overlapping at the start are hit at distance 0.
        /// </summary>
        public int Cast(Vector2 direction, ContactFilter2D contactFilter, List<RaycastHit2D> results, float distance = float.PositiveInfinity, bool ignoreSiblingColliders = true)
        {
            results.Clear();
            if (!Live) return 0;
            float len = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
            float dx = len > 1e-5f ? direction.x / len : 0f, dy = len > 1e-5f ? direction.y / len : 0f;
            Shape a = WorldShape();
            Rigidbody2D body = attachedRigidbody;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Physics2D.Colliders())
            {
                if (c == this || !contactFilter.Accepts(c)) continue;
                if (ignoreSiblingColliders && Siblings(body, c.attachedRigidbody)) continue;
                Shape b = c.WorldShape();
                // Slab test: the times at which the moving box overlaps b along each axis.
                if (!Slab(a.x0, a.x1, b.x0, b.x1, dx, out float inX, out float outX)) continue;
                if (!Slab(a.y0, a.y1, b.y0, b.y1, dy, out float inY, out float outY)) continue;
                float enter = Math.Max(inX, inY), exit = Math.Min(outX, outY);
                if (enter >= exit || exit <= 0f || enter > distance) continue;
                float t = Math.Max(enter, 0f);
                hits.Add(new RaycastHit2D(c, t));
            }
            results.AddRange(hits.OrderBy(h => h.distance));
            return results.Count;
        }

        static bool Slab(float a0, float a1, float b0, float b1, float d, out float enter, out float exit)
        {
            if (d == 0f)
            {
                enter = float.NegativeInfinity; exit = float.PositiveInfinity;
                return a0 < b1 && a1 > b0;
            }
            float t0 = (b0 - a1) / d, t1 = (b1 - a0) / d;
            enter = Math.Min(t0, t1); exit = Math.Max(t0, t1);
            return true;
        }

        void OnEnable() => Physics2D.Register(this);
        void OnDisable() => Physics2D.Unregister(this);
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
        internal override Shape WorldShape() => BoxShape(size);
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override Shape WorldShape()
        {
            Vector2 c = ToWorld(Vector2.zero);
            Vector3 s = transform.lossyScale;
            return Shape.Circle(c.x, c.y, radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
        }
    }

    /// <summary>Overlaps use the polygon's bounding box; OverlapPoint uses the polygon itself.</summary>
    public sealed class PolygonCollider2D : Collider2D
    {
        /// <summary>Local points (default: a unit square).</summary>
        public Vector2[] points { get; set; } =
            { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        internal override Shape WorldShape()
        {
            Vector2[] world = points.Select(ToWorld).ToArray();
            if (world.Length == 0) world = new[] { ToWorld(Vector2.zero) };
            Shape s = Shape.Box(world);
            s.poly = world.Length >= 3 ? world : null;
            return s;
        }
    }
}
