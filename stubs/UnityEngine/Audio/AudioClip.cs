// Stand-in for UnityEngine (AudioClip): a named sound with a length in seconds that the host sets (0 = unknown).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        /// <summary>Seconds; 0 means unknown, and a source playing it then stays playing until Stop.</summary>
        public float length { get; set; }

        public AudioClip(string name, float length = 0f) { this.name = name; this.length = length; }
    }
}
