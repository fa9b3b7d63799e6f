// Stand-in for the Unity engine: legacy Input (fed by the host through StandIn), KeyCode, Cursor, Screen.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> releaseLater = new HashSet<KeyCode>();
        static float mouseDX, mouseDY, scroll;
        static Vector3 mousePos = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static Vector3 mousePosition => mousePos;

        // Keyboard axes are not smoothed: GetAxis equals GetAxisRaw.
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);
        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return Pair(KeyCode.D, KeyCode.RightArrow) - Pair(KeyCode.A, KeyCode.LeftArrow);
                case "Vertical": return Pair(KeyCode.W, KeyCode.UpArrow) - Pair(KeyCode.S, KeyCode.DownArrow);
                case "Mouse X": return mouseDX;
                case "Mouse Y": return mouseDY;
                case "Mouse ScrollWheel": return scroll;
                default: throw new System.ArgumentException($"Input Axis {axisName} is not setup.");
            }
        }
        static float Pair(KeyCode a, KeyCode b) => held.Contains(a) || held.Contains(b) ? 1f : 0f;

        // A key pressed and released before the same frame still reads as held in that frame.
        internal static void Press(KeyCode k)
        {
            releaseLater.Remove(k);
            if (held.Add(k)) down.Add(k);
        }
        internal static void Release(KeyCode k)
        {
            if (!held.Contains(k)) return;
            if (down.Contains(k)) { releaseLater.Add(k); return; }
            held.Remove(k);
            up.Add(k);
        }
        internal static void Move(float dx, float dy)
        {
            mouseDX += dx;
            mouseDY += dy;
            if (Cursor.lockState != CursorLockMode.Locked)
                mousePos = new Vector3(Mathf.Clamp(mousePos.x + dx, 0f, Screen.width), Mathf.Clamp(mousePos.y + dy, 0f, Screen.height), 0f);
        }
        internal static void AddScroll(float d) { scroll += d; }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            foreach (var k in releaseLater) { held.Remove(k); up.Add(k); }
            releaseLater.Clear();
            mouseDX = mouseDY = scroll = 0f;
        }

        internal static void Clear()
        {
            held.Clear(); down.Clear(); up.Clear(); releaseLater.Clear();
            mouseDX = mouseDY = scroll = 0f;
            mousePos = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
        }
    }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }
}
