// Stand-in for the Unity engine (IMGUI: GUI, GUILayout, GUIUtility, Event, GUIStyle, GUISkin): each control is recorded on the PlayerScreen, nothing is drawn.
namespace UnityEngine
{
    public enum EventType { MouseDown = 0, MouseUp = 1, KeyDown = 4, KeyUp = 5, Repaint = 7, Ignore = 11 }

    /// <summary>The input event of the current OnGUI pass, made from the frame's Input; mousePosition has its origin top left, local inside a window or area.</summary>
    public class Event
    {
        public static Event current { get; internal set; }
        public EventType type { get; set; }
        public Vector2 mousePosition { get; set; }
        public int button { get; set; }
        public KeyCode keyCode { get; set; }
        public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp; } }
        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
    }

    public enum TextAnchor { UpperLeft, MiddleCenter }

    public class GUIStyle
    {
        public string name { get; set; } = "";
        public TextAnchor alignment { get; set; }
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { name = other.name; alignment = other.alignment; }
        /// <summary>A style of the current skin by name.</summary>
        public static implicit operator GUIStyle(string str) { return new GUIStyle { name = str }; }
    }

    public sealed class GUISkin : Object { }

    /// <summary>A size hint; recorded controls have no size.</summary>
    public sealed class GUILayoutOption { internal GUILayoutOption() { } }

    public static class GUIUtility
    {
        public static int hotControl { get; set; }
        public static int keyboardControl { get; set; }
        /// <summary>Numbers the controls of a pass in the order they ask, so a control keeps its id from pass to pass.</summary>
        public static int GetControlID(FocusType focus) { return PlayerScreen.ControlID(); }
    }

    public enum FocusType { Keyboard = 1, Passive = 2 }

    public static class GUI
    {
        public delegate void WindowFunction(int id);
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        /// <summary>True once a control's value was changed by the player in this pass.</summary>
        public static bool changed { get; set; }

        public static void Label(Rect position, string text) { PlayerScreen.Show("label", text); }
        public static void Box(Rect position, string text) { PlayerScreen.Show("box", text); }
        public static void Box(Rect position, string text, GUIStyle style) { PlayerScreen.Show("box", text); }
        public static void Box(Rect position, Texture image) { PlayerScreen.Show("box", image); }
        /// <summary>
        /// The window function runs inside this call and the rect comes back unchanged, whereas
        /// Unity calls window functions later in the GUI pass.
        /// </summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { return PlayerScreen.Window(id, clientRect, func, text); }
        /// <summary>
        /// Dragging, ordering and focusing windows do nothing here.
        /// </summary>
        public static void DragWindow(Rect position) { }
        public static void BringWindowToFront(int windowID) { }
        public static void FocusWindow(int windowID) { }
    }

    public static class GUILayout
    {
        /// <summary>
        /// The sizes given are dropped: these options carry no values.
        /// </summary>
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
        public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption(); }

        public static void Label(string text, params GUILayoutOption[] options) { PlayerScreen.Show("label", text); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { PlayerScreen.Show("label", text); }
        public static void Box(string text, params GUILayoutOption[] options) { PlayerScreen.Show("box", text); }
        public static void Box(Texture image, params GUILayoutOption[] options) { PlayerScreen.Show("box", image); }
        public static bool Button(string text, params GUILayoutOption[] options) { return PlayerScreen.Button(text); }
        public static string TextField(string text, params GUILayoutOption[] options) { return PlayerScreen.Field(text); }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return PlayerScreen.Toggle(value, text); }
        public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) { return PlayerScreen.Choice("toolbar", selected, texts); }
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return PlayerScreen.Choice("grid", selected, texts); }
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return PlayerScreen.Slider(value, leftValue, rightValue); }

        public static void Space(float pixels) { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { PlayerScreen.Group(); }
        public static void EndHorizontal() { PlayerScreen.Group(); }
        public static void BeginVertical(params GUILayoutOption[] options) { PlayerScreen.Group(); }
        public static void EndVertical() { PlayerScreen.Group(); }
        /// <summary>
        /// The position comes back as given, so nothing ever scrolls.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void BeginArea(Rect screenRect) { PlayerScreen.Offset(screenRect.position); }
        public static void EndArea() { PlayerScreen.Offset(null); }
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options) { return PlayerScreen.Window(id, screenRect, func, text); }
    }
}
