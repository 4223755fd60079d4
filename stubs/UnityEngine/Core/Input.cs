// Stand-in for Unity's UnityEngine (engine core): the legacy Input manager, fed by the host with
// Input.SetKey. GetKeyDown holds for the first frame that runs after the press.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27, E = 101, F7 = 288,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        /// <summary>Host: presses (true) or releases (false) a key.</summary>
        public static void SetKey(KeyCode key, bool isDown)
        {
            if (isDown && held.Add(key)) pressed.Add(key);
            if (!isDown) held.Remove(key);
        }

        internal static void BeginFrame()
        {
            down = new HashSet<KeyCode>(pressed);
            pressed.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            pressed.Clear();
            down.Clear();
        }
    }
}
