// Stand-in for UnityEngine.Input: the state the host sets (mouse position and buttons; there is no
// keyboard). Presses and releases last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { Space = 32, A = 97 }

    public static class Input
    {
        static readonly HashSet<int> held = new HashSet<int>(), down = new HashSet<int>(), up = new HashSet<int>();

        public static Vector3 mousePosition { get; set; }

        public static bool anyKeyDown { get { return down.Count > 0; } }

        public static bool GetMouseButton(int button) { return held.Contains(button); }

        public static bool GetMouseButtonDown(int button) { return down.Contains(button); }

        public static bool GetMouseButtonUp(int button) { return up.Contains(button); }

        public static bool GetKey(KeyCode key) { return false; }

        public static bool GetKeyDown(KeyCode key) { return false; }

        /// <summary>The host presses (true) or releases (false) a mouse button for the next frame.</summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed && held.Add(button)) down.Add(button);
            if (!pressed && held.Remove(button)) up.Add(button);
        }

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
