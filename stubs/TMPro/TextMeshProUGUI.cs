// Stand-in for TextMeshPro (TMPro.TextMeshProUGUI): holds text and colour; nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }
}
