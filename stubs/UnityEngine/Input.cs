// Stand-in for UnityEngine.Input: a device whose key, button and axis state the host or a test sets.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Numbered in sequence from zero, so the values differ from Unity's KeyCode, where for example
    /// A is 97; only the names match.
    /// </summary>
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt,
        UpArrow, DownArrow, LeftArrow, RightArrow
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly HashSet<string> pressedButtons = new HashSet<string>();
        static readonly HashSet<int> pressedMouse = new HashSet<int>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        // ---- The device side: what the host or a test sets.
        /// <summary>Presses a key for the next frame (down that frame, held until released).</summary>
        public static void PressKey(KeyCode key) { pressed.Add(key); held.Add(key); }
        public static void ReleaseKey(KeyCode key) { held.Remove(key); }
        public static void PressButton(string button) { pressedButtons.Add(button); }
        public static void PressMouseButton(int button) { pressedMouse.Add(button); }
        public static void SetAxis(string axis, float value) { axes[axis] = value; }

        internal static void EndFrame() { pressed.Clear(); pressedButtons.Clear(); pressedMouse.Clear(); }
        internal static void Reset() { EndFrame(); held.Clear(); axes.Clear(); }

        // ---- What the game reads.
        public static bool anyKeyDown { get { return pressed.Count > 0 || pressedMouse.Count > 0; } }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
        public static bool GetButtonDown(string button) { return pressedButtons.Contains(button); }
        public static bool GetMouseButtonDown(int button) { return pressedMouse.Contains(button); }
        /// <summary>
        /// An axis that was never set gives 0 here, whereas Unity throws for an axis missing from
        /// the input settings.
        /// </summary>
        public static float GetAxis(string axis) { float v; return axes.TryGetValue(axis, out v) ? v : 0f; }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState = CursorLockMode.None;
    }
}
