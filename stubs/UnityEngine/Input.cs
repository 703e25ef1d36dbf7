// Stand-in for Unity's legacy Input class, fed by the host through FrameLoop.KeyDown/KeyUp/MouseDown/MouseUp/
// SetMousePosition/SetScrollDelta/SetAxis/TypeText. A key pressed (or released) between two ticks reads as
// GetKeyDown (GetKeyUp) for the one frame that follows. Also Screen and Cursor, which keep what is set.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_PendingDown = new HashSet<KeyCode>(), s_PendingUp = new HashSet<KeyCode>();
        internal static Vector3 s_MousePosition;
        static Vector3 s_LastMousePosition, s_MouseDelta;
        internal static Vector2 s_PendingScroll;
        static Vector2 s_Scroll;
        internal static string s_PendingString = "";
        static string s_InputString = "";
        internal static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        internal static void Press(KeyCode key) { if (s_Held.Add(key)) s_PendingDown.Add(key); }
        internal static void Release(KeyCode key) { if (s_Held.Remove(key) || s_PendingDown.Contains(key)) s_PendingUp.Add(key); }

        internal static void BeginFrame()
        {
            s_Down = s_PendingDown; s_PendingDown = new HashSet<KeyCode>();
            s_Up = s_PendingUp; s_PendingUp = new HashSet<KeyCode>();
            s_Scroll = s_PendingScroll; s_PendingScroll = Vector2.zero;
            s_InputString = s_PendingString; s_PendingString = "";
            s_MouseDelta = s_MousePosition - s_LastMousePosition;
            s_LastMousePosition = s_MousePosition;
        }
        internal static void ResetAll()
        {
            s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); s_PendingDown.Clear(); s_PendingUp.Clear(); s_Axes.Clear();
            s_MousePosition = s_LastMousePosition = s_MouseDelta = Vector3.zero;
            s_Scroll = s_PendingScroll = Vector2.zero; s_InputString = s_PendingString = "";
        }

        static KeyCode Parse(string name)
        {
            switch (name)
            {
                case "space": return KeyCode.Space;
                case "return": case "enter": return KeyCode.Return;
                case "escape": return KeyCode.Escape;
                case "tab": return KeyCode.Tab;
                case "backspace": return KeyCode.Backspace;
                case "left shift": return KeyCode.LeftShift;
                case "right shift": return KeyCode.RightShift;
                case "left ctrl": return KeyCode.LeftControl;
                case "right ctrl": return KeyCode.RightControl;
                case "left alt": return KeyCode.LeftAlt;
                case "right alt": return KeyCode.RightAlt;
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
            }
            if (name.Length == 1 && char.IsLetter(name[0])) return (KeyCode)char.ToLowerInvariant(name[0]);
            if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
            if (Enum.TryParse(name, true, out KeyCode k)) return k;
            throw new ArgumentException($"Input Key named: {name} is unknown");
        }

        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKey(string name) => GetKey(Parse(name));
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyDown(string name) => GetKeyDown(Parse(name));
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
        public static bool GetKeyUp(string name) => GetKeyUp(Parse(name));
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool anyKeyDown => s_Down.Count > 0;
        public static string inputString => s_InputString;
        public static Vector3 mousePosition => s_MousePosition;
        public static Vector2 mouseScrollDelta => s_Scroll;

        public static float GetAxisRaw(string axisName)
        {
            if (s_Axes.TryGetValue(axisName, out var v)) return v;
            switch (axisName)
            {
                case "Horizontal": return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
                case "Vertical": return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
                case "Mouse X": return s_MouseDelta.x * 0.1f;
                case "Mouse Y": return s_MouseDelta.y * 0.1f;
                case "Mouse ScrollWheel": return s_Scroll.y * 0.1f;
                default: return 0f;
            }
        }
    }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }
}
