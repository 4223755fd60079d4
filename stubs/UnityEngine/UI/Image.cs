// Stand-in for UnityEngine.UI (Image): holds colour, sprite and fill amount; nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        private float _fillAmount = 1f;

        public Color color { get; set; } = Color.white;
        public Sprite sprite { get; set; }
        /// <summary>Clamped to 0..1, as Unity does.</summary>
        public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
    }
}
