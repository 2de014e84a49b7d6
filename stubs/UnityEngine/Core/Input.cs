// Stand-in for the Unity engine (Input, KeyCode, Touch): not Unity; the player's commands set the state.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Minus = 45, Equals = 61,
        LeftBracket = 91, RightBracket = 93,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Mouse0 = 323, Mouse1, Mouse2,
    }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>Keys, mouse and axes as the player's commands set them; a press queued between frames shows in the next frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
        static readonly List<KeyValuePair<KeyCode, bool>> s_queued = new List<KeyValuePair<KeyCode, bool>>();
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        internal static readonly List<Touch> s_touches = new List<Touch>();
        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount { get { return s_touches.Count; } }
        public static Touch GetTouch(int index) { return s_touches[index]; }
        public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        public static float GetAxis(string axisName) { return s_axes.TryGetValue(axisName, out float v) ? v : 0f; }

        /// <summary>Queues a press (down) or a release (up) for the next frame.</summary>
        internal static void Queue(KeyCode key, bool down) { s_queued.Add(new KeyValuePair<KeyCode, bool>(key, down)); }
        internal static void SetAxis(string name, float value) { s_axes[name] = value; }
        internal static void BeginFrame()
        {
            var later = new List<KeyValuePair<KeyCode, bool>>();
            var seen = new HashSet<KeyCode>();
            foreach (var e in s_queued)
            {
                // One change per key a frame; a release right after a press waits for the next frame.
                if (!seen.Add(e.Key)) { later.Add(e); continue; }
                if (e.Value && s_held.Add(e.Key)) s_down.Add(e.Key);
                if (!e.Value && s_held.Remove(e.Key)) s_up.Add(e.Key);
            }
            s_queued.Clear();
            s_queued.AddRange(later);
        }
        internal static void EndFrame() { s_down.Clear(); s_up.Clear(); }
        internal static void Reset() { s_held.Clear(); s_down.Clear(); s_up.Clear(); s_queued.Clear(); s_axes.Clear(); s_touches.Clear(); mousePosition = Vector3.zero; }
    }
}
