using UnityEngine;

public static class SpriteRendererGroup
{
    public enum BlendMode
    {
        Multiply
    }

    /// <summary>
    /// Tints b with a at the given intensity: at 0 the result is b, at 1 it is a blended with b
    /// (Multiply, the only mode).
    /// </summary>
    public static Color ColorBlend(Color a, Color b, BlendMode mode, float intensity)
    {
        Color blended = a * b;
        return Color.Lerp(b, blended, intensity);
    }
}
