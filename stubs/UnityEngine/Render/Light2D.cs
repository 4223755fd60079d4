// Stand-in for Unity's Universal Render Pipeline package (Light2D): holds its colour; nothing is lit.
namespace UnityEngine.Rendering.Universal
{
    public sealed class Light2D : Behaviour
    {
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }
}
