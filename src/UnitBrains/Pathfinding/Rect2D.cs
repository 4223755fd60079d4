using UnityEngine;

namespace UnitBrains.Pathfinding
{
    /// <summary>
    /// The bounds of a set of points. AscenderComp reads only the vertical extent, so that is all
    /// it holds.
    /// </summary>
    public struct Rect2D
    {
        public float yMin;
        public float yMax;

        public static Rect2D From(Vector2[] points)
        {
            Rect2D rect = new Rect2D { yMin = float.PositiveInfinity, yMax = float.NegativeInfinity };
            foreach (Vector2 p in points)
            {
                rect.yMin = Mathf.Min(rect.yMin, p.y);
                rect.yMax = Mathf.Max(rect.yMax, p.y);
            }
            return rect;
        }
    }
}
