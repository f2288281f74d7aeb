// Stand-in for UnityEngine.Input: the state the host sets (mouse position, mouse buttons and keys).
// Presses and releases last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { Space = 32 }

    public static class Input
    {
        // Mouse buttons by number, keys by their KeyCode value, which no mouse button shares.
        static readonly HashSet<int> held = new HashSet<int>(), down = new HashSet<int>(), up = new HashSet<int>();

        public static Vector3 mousePosition { get; set; }

        public static bool anyKeyDown { get { return down.Count > 0; } }

        public static bool GetMouseButton(int button) { return held.Contains(button); }

        public static bool GetMouseButtonDown(int button) { return down.Contains(button); }

        public static bool GetMouseButtonUp(int button) { return up.Contains(button); }

        public static bool GetKey(KeyCode key) { return held.Contains((int)key); }

        public static bool GetKeyDown(KeyCode key) { return down.Contains((int)key); }

        /// <summary>The host presses (true) or releases (false) a mouse button for the next frame.</summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed && held.Add(button)) down.Add(button);
            if (!pressed && held.Remove(button)) up.Add(button);
        }

        /// <summary>The host presses (true) or releases (false) a key for the next frame.</summary>
        public static void SetKey(KeyCode key, bool pressed) { SetMouseButton((int)key, pressed); }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            held.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
