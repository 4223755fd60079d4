// Stand-in for Unity's Tilemap module (Tilemap, TilemapRenderer): holds the tint; nothing is drawn.
namespace UnityEngine.Tilemaps
{
    public sealed class Tilemap : Component
    {
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }

    public sealed class TilemapRenderer : Renderer
    {
    }
}
