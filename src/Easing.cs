/// <summary>
/// Standard easing curves on k from 0 to 1 (see EasingFunction in ITimers.cs).
/// </summary>
public static class Easing
{
    public static class Quadratic
    {
        public static float In(float k)
        {
            return k * k;
        }

        /// <summary>
        /// Fast start, slow settle.
        /// </summary>
        public static float Out(float k)
        {
            return k * (2f - k);
        }
    }

    public static class Cubic
    {
        public static float In(float k)
        {
            return k * k * k;
        }
    }
}
