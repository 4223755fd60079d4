using UnityEngine;

namespace VEC2
{
    public static class Vector2Ext
    {
        /// <summary>
        /// Degrees from the +x axis, counter-clockwise, in -180..180 (Atan2(y, x)).
        /// GameManager.ForceConvertVector negates it to walk its tables clockwise. The zero vector
        /// has no direction and gives NaN, which lies in none of ForceConvertVector's sectors, so
        /// it comes back unchanged as GameManager's comment there says.
        /// </summary>
        public static float Angle(this Vector2 v)
        {
            if (v.x == 0f && v.y == 0f)
            {
                return float.NaN;
            }
            return Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// The unit direction from one point toward another.
        /// </summary>
        public static Vector2 LineTo(this Vector2 from, Vector2 to)
        {
            return (to - from).normalized;
        }

        /// <summary>
        /// The average of the points.
        /// </summary>
        public static Vector2 MidPoint(this Vector2[] points)
        {
            Vector2 sum = Vector2.zero;
            foreach (Vector2 p in points)
            {
                sum += p;
            }
            return points.Length > 0 ? sum / points.Length : sum;
        }
    }
}
