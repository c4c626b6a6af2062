// Stand-in for Unity's Input: the device stand-in (Engine.SetTouches/SetMouse/PressKey) sets it for the next frame.
// As on a phone, the first touch also moves and presses the mouse.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static Touch[] pendingTouches;
        internal static (Vector3 position, bool down)? pendingMouse;
        internal static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        static HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        static bool mouseDown, mousePressed, mouseReleased;

        public static Touch[] touches { get; private set; } = new Touch[0];
        public static Vector3 mousePosition { get; private set; }

        internal static void BeginFrame()
        {
            touches = pendingTouches ?? new Touch[0];
            if (pendingTouches != null && pendingTouches.Length > 0)
            {
                var t = pendingTouches[0];
                pendingMouse = (new Vector3(t.position.x, t.position.y, 0), t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled);
            }
            pendingTouches = null;
            bool wasDown = mouseDown;
            if (pendingMouse != null) { mousePosition = pendingMouse.Value.position; mouseDown = pendingMouse.Value.down; }
            pendingMouse = null;
            mousePressed = mouseDown && !wasDown;
            mouseReleased = !mouseDown && wasDown;
            keysUp = keysDown;
            keysDown = new HashSet<KeyCode>(pendingKeys);
            pendingKeys.Clear();
        }

        internal static void Clear()
        {
            pendingTouches = null; pendingMouse = null; pendingKeys.Clear();
            touches = new Touch[0]; mousePosition = Vector3.zero;
            keysDown.Clear(); keysUp.Clear();
            mouseDown = mousePressed = mouseReleased = false;
        }

        /// <summary>
        /// Only button 0 is modelled, so buttons 1 and 2 are always false here, unlike Unity, where
        /// they report the right and middle mouse buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonDown(int button) => button == 0 && mousePressed;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseReleased;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetKeyDown(string name) => System.Enum.TryParse(name, true, out KeyCode k) && keysDown.Contains(k);
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
        /// <summary>
        /// Always 0 in this stub, whatever the axis, while Unity returns the value of the named
        /// input axis.
        /// </summary>
        public static float GetAxis(string axisName) => 0f;
    }
}
