// Stand-in for Unity's Input (engine): keys, mouse and typed text fed by the host (HostKeyPress, HostType, HostMouse); no touches on this machine.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static partial class Input
    {
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>(), s_releaseNext = new HashSet<KeyCode>();
        static readonly List<KeyCode> s_pressQueue = new List<KeyCode>();
        static string s_typed = "", s_inputString = "";
        static Vector3 s_mouse, s_mousePending;
        static bool s_button, s_buttonPending, s_buttonDown, s_buttonUp;

        internal static void Reset()
        {
            s_held.Clear(); s_down.Clear(); s_up.Clear(); s_releaseNext.Clear(); s_pressQueue.Clear();
            s_typed = s_inputString = ""; s_mouse = s_mousePending = Vector3.zero;
            s_button = s_buttonPending = s_buttonDown = s_buttonUp = false;
            simulateMouseWithTouches = true; multiTouchEnabled = true;
        }

        public static void HostKeyPress(KeyCode key) { s_pressQueue.Add(key); }
        public static void HostType(string text) { s_typed += text; }
        public static void HostMouse(Vector3 position, bool pressed) { s_mousePending = position; s_buttonPending = pressed; }

        internal static void BeginFrame()
        {
            s_down.Clear(); s_up.Clear();
            foreach (var k in s_releaseNext) { s_held.Remove(k); s_up.Add(k); }
            s_releaseNext.Clear();
            s_inputString = s_typed; s_typed = "";
            foreach (var k in s_pressQueue)
            {
                s_down.Add(k); s_held.Add(k); s_releaseNext.Add(k);
                if (k == KeyCode.Return || k == KeyCode.KeypadEnter) s_inputString += "\n";
                else if (k == KeyCode.Backspace) s_inputString += "\b";
            }
            s_pressQueue.Clear();
            s_buttonDown = s_buttonPending && !s_button;
            s_buttonUp = !s_buttonPending && s_button;
            s_button = s_buttonPending;
            s_mouse = s_mousePending;
        }

        /// <summary>
        /// Only Mouse0 is tied to the mouse here; Mouse1 to Mouse6 are never held. Each key fed by
        /// HostKeyPress is down in the next BeginFrame and up in the one after, so GetKey is true
        /// for exactly one frame however the key was held on the real keyboard.
        /// </summary>
        public static bool GetKey(KeyCode key) { return key == KeyCode.Mouse0 ? s_button : s_held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Mouse0 ? s_buttonDown : s_down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return key == KeyCode.Mouse0 ? s_buttonUp : s_up.Contains(key); }
        /// <summary>
        /// Always 0 here, for every name, unlike Unity, which returns the value of the axis set up
        /// in the input manager and throws an ArgumentException for a name that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) { return 0f; }

        /// <summary>
        /// Only button 0 is ever reported; buttons 1 and 2 are always false here, unlike Unity,
        /// which reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && s_button; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_buttonDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_buttonUp; }
        public static Vector3 mousePosition { get { return s_mouse; } }

        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static Touch GetTouch(int index) { throw new System.ArgumentException("Index out of bounds."); }
        public static bool simulateMouseWithTouches = true;
        public static bool multiTouchEnabled = true;

        public static string inputString { get { return s_inputString; } }
        public static bool anyKey { get { return s_held.Count > 0 || s_button; } }
        public static bool anyKeyDown { get { return s_down.Count > 0 || s_buttonDown; } }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Delete = 127, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293, F13 = 294, F14 = 295, F15 = 296,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41, Asterisk = 42,
        Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47, Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109, N = 110, O = 111, P = 112, Q = 113,
        R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        LeftCurlyBracket = 123, Pipe = 124, RightCurlyBracket = 125, Tilde = 126,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329,
        JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333, JoystickButton4 = 334, JoystickButton5 = 335,
        JoystickButton6 = 336, JoystickButton7 = 337, JoystickButton8 = 338, JoystickButton9 = 339,
    }
}
