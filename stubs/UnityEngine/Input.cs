// Stand-in for the Unity engine: pointer and key input, set by the host for the next frame(s).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Space = 32
    }

    // Only mouse button 0 exists: the host's pointer. Down and up are the edges between the
    // previous frame and this one.
    public static class Input
    {
        private static bool held;
        private static bool heldBefore;
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetMouseButton(int button) => button == 0 && held;

        public static bool GetMouseButtonDown(int button) => button == 0 && held && !heldBefore;

        public static bool GetMouseButtonUp(int button) => button == 0 && !held && heldBefore;

        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

        /// <summary>
        /// Host API: the pointer from the next frame on, kept until changed.
        /// </summary>
        public static void SetPointer(Vector3 screenPosition, bool held)
        {
            mousePosition = screenPosition;
            Input.held = held;
        }

        /// <summary>
        /// Host API: the key is down during the next frame only.
        /// </summary>
        public static void PressKey(KeyCode key) => pressed.Add(key);

        internal static void EndFrame()
        {
            heldBefore = held;
            pressed.Clear();
        }

        internal static void Reset()
        {
            held = false;
            heldBefore = false;
            pressed.Clear();
            mousePosition = Vector3.zero;
            multiTouchEnabled = true;
        }
    }
}
