// Stand-in for Unity's core rendering types (Renderer, SpriteRenderer, Sprite, Material, Canvas):
// they hold the values set on them; nothing is drawn, and everything counts as on screen.
namespace UnityEngine
{
    public class Material : Object
    {
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }

    public sealed class Sprite : Object
    {
    }

    /// <summary>
    /// Visible while enabled on an active object. As in Unity, OnBecameVisible is sent to its object
    /// when it is first drawn (here: at the end of a frame, after LateUpdate's pass reaches it), and
    /// OnBecameInvisible as soon as it is disabled or its object is deactivated.
    /// </summary>
    public class Renderer : Component
    {
        bool on = true;
        bool visible;
        Material mat;

        public bool enabled
        {
            get => on;
            set
            {
                on = value;
                if (!on) OnDisable();
            }
        }

        /// <summary>This renderer's own material (one per renderer, also returned by sharedMaterial).</summary>
        public Material material => mat ??= new Material();
        public Material sharedMaterial => material;

        void LateUpdate()
        {
            if (!on || visible) return;
            visible = true;
            gameObject.SendMessage("OnBecameVisible");
        }

        void OnDisable()
        {
            if (!visible) return;
            visible = false;
            Engine.SendMessage(gameObject, "OnBecameInvisible", null, evenInactive: true);
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public Sprite sprite { get; set; }
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public sealed class Canvas : Behaviour
    {
    }
}
