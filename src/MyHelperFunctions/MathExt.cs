namespace MyHelperFunctions
{
    public static class MathExt
    {
        /// <summary>
        /// A modulo that is never negative: (-1).MOD(8) is 7.
        /// </summary>
        public static int MOD(this int a, int n)
        {
            int r = a % n;
            return r < 0 ? r + n : r;
        }

        /// <summary>
        /// A modulo that is never negative: (-90f).MOD(360f) is 270.
        /// </summary>
        public static float MOD(this float a, float n)
        {
            float r = a % n;
            return r < 0 ? r + n : r;
        }

        /// <summary>
        /// a + (b - a) * t, unclamped.
        /// </summary>
        public static float Lerp(this float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        /// <summary>
        /// The inverse of Lerp: where v lies between a and b, unclamped (below a gives less than 0).
        /// </summary>
        public static float LerpT(this float a, float b, float v)
        {
            return (v - a) / (b - a);
        }
    }
}
