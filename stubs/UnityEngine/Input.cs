// Stand-in for UnityEngine.Input (Unity engine): the mouse and key state that the console sets
// (SetMousePosition, SetMouseButton, SetKey: not Unity's API). A button or key reads Down or Up
// during the one frame after its change.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly bool[] buttons = new bool[3];
        static readonly int[] buttonFrames = new int[3];
        static readonly Dictionary<KeyCode, int> keyFrames = new Dictionary<KeyCode, int>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        public static bool multiTouchEnabled { get; set; } = true;

        public static void SetMousePosition(Vector3 position) { mousePosition = position; }
        public static void SetMouseButton(int button, bool down)
        {
            if (buttons[button] == down) return;
            buttons[button] = down;
            buttonFrames[button] = Time.frameCount + 1;
        }
        public static void SetKey(KeyCode key, bool down)
        {
            if (keys.Contains(key) == down) return;
            if (down) keys.Add(key); else keys.Remove(key);
            keyFrames[key] = Time.frameCount + 1;
        }

        public static bool GetMouseButton(int button) { return buttons[button]; }
        public static bool GetMouseButtonDown(int button) { return buttons[button] && buttonFrames[button] == Time.frameCount; }
        public static bool GetMouseButtonUp(int button) { return !buttons[button] && buttonFrames[button] == Time.frameCount; }
        static bool Changed(KeyCode key) { return keyFrames.TryGetValue(key, out var f) && f == Time.frameCount; }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && Changed(key); }
        public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && Changed(key); }
    }

    /// <summary>The keys that the code reads, with Unity's values.</summary>
    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Menu = 319, Mouse0 = 323 }
}
