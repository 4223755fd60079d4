// Stand-in for Unity's UnityEngine (engine core): the legacy Input manager, fed by the host with
// Input.SetKey. GetKeyDown / GetKeyUp hold for the first frame that runs after the change.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift = 304,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        /// <summary>Host: presses (true) or releases (false) a key.</summary>
        public static void SetKey(KeyCode key, bool isDown)
        {
            if (isDown && held.Add(key)) pressed.Add(key);
            if (!isDown && held.Remove(key)) released.Add(key);
        }

        internal static void BeginFrame()
        {
            down = new HashSet<KeyCode>(pressed);
            up = new HashSet<KeyCode>(released);
            pressed.Clear();
            released.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            pressed.Clear();
            released.Clear();
            down.Clear();
            up.Clear();
        }
    }
}
