// Stand-in for Unity's Physics2D module and core (ContactFilter2D, RaycastHit2D, LayerMask, Bounds):
// plain values read as Unity reads them.
namespace UnityEngine
{
    /// <summary>A default filter (new ContactFilter2D()) filters nothing out except trigger colliders.</summary>
    public struct ContactFilter2D
    {
        public bool useTriggers;

        internal bool Accepts(Collider2D c) => useTriggers || !c.isTrigger;
    }

    public struct RaycastHit2D
    {
        internal RaycastHit2D(Collider2D collider, float distance)
        {
            this.collider = collider;
            this.distance = distance;
        }

        public Collider2D collider { get; }
        /// <summary>How far the cast shape travelled before touching (0 when it started overlapping).</summary>
        public float distance { get; }
    }

    public struct LayerMask
    {
        int mask;

        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int value) => new LayerMask { mask = value };
    }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = new Vector3(size.x / 2f, size.y / 2f, size.z / 2f);
        }

        public Vector3 center { get; set; }
        public Vector3 extents { get; set; }
    }
}
