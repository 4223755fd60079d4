// Stand-in for UnityEngine.UI (Text): holds the string shown; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = "";
    }
}
