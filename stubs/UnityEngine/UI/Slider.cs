// Stand-in for UnityEngine.UI (Slider): holds its value; nothing is drawn.
namespace UnityEngine.UI
{
    public class Slider : Behaviour
    {
        public float value { get; set; }
    }
}
