// Stand-in for the Unity engine: the screen the player and tests read (IMGUI controls recorded in OnGUI and the uGUI state).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class PlayerScreen
    {
        /// <summary>An IMGUI control drawn in a pass: name is its caption (or the label drawn just before a captionless one), text its value.</summary>
        sealed class Ctl { public string kind, window, name, text = "", key; public string[] items; public int index; }

        static List<Ctl> s_pass = new List<Ctl>(), s_last = new List<Ctl>();
        static readonly Dictionary<string, int> s_seen = new Dictionary<string, int>();
        // What the player did since the last pass, applied in the next one: clicks by control key (entry index or -1), typed texts and slider values by index.
        static readonly Dictionary<string, int> s_clicks = new Dictionary<string, int>();
        static readonly Dictionary<int, string> s_typed = new Dictionary<int, string>();
        static readonly Dictionary<int, float> s_slid = new Dictionary<int, float>();
        static readonly Stack<Vector2> s_offsets = new Stack<Vector2>();
        static readonly Dictionary<GameObject, PointerEventData> s_held = new Dictionary<GameObject, PointerEventData>();
        static readonly Regex s_tags = new Regex("</?(b|i|size|color|material|quad)\\b[^>]*>");
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static string s_window, s_label = "";
        static int s_fields, s_sliders, s_controls;

        static PlayerScreen() { StandInPlayer.WorldReset += Reset; }
        static void Reset()
        {
            s_pass = new List<Ctl>(); s_last = new List<Ctl>();
            s_clicks.Clear(); s_typed.Clear(); s_slid.Clear(); s_held.Clear();
            EventSystem.current = null; Event.current = null;
        }

        /// <summary>Called by the player loop right before the OnGUI pass of a frame.</summary>
        public static void BeginGUI()
        {
            s_pass = new List<Ctl>();
            s_seen.Clear(); s_offsets.Clear();
            s_window = null; s_label = ""; s_fields = s_sliders = s_controls = 0;
            GUI.changed = false; GUI.color = GUI.backgroundColor = Color.white;
            Vector3 m = Input.mousePosition;
            var e = new Event { type = EventType.Repaint, mousePosition = new Vector2(m.x, Screen.height - m.y) };
            // One event a pass: a press (mouse before key) before a release.
            foreach (bool press in new[] { true, false })
            {
                for (int i = 0; i < 3 && e.type == EventType.Repaint; i++)
                    if (press ? Input.GetMouseButtonDown(i) : Input.GetMouseButtonUp(i)) { e.type = press ? EventType.MouseDown : EventType.MouseUp; e.button = i; }
                foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
                    if (e.type == EventType.Repaint && k != KeyCode.None && k < KeyCode.Mouse0 && (press ? Input.GetKeyDown(k) : Input.GetKeyUp(k))) { e.type = press ? EventType.KeyDown : EventType.KeyUp; e.keyCode = k; }
            }
            Event.current = e;
        }

        /// <summary>Called by the player loop right after the OnGUI pass of a frame.</summary>
        public static void EndGUI()
        {
            s_last = s_pass;
            s_clicks.Clear(); s_typed.Clear(); s_slid.Clear();
        }

        internal static int ControlID() { return ++s_controls; }
        static string Plain(string s) { return s_tags.Replace(s ?? "", ""); }
        static string Flat(string s) { return Plain(s).Replace("\r", "").Replace("\n", "\\n"); }
        static string Take() { string l = s_label; s_label = ""; return l; }

        static Ctl Add(string kind, string name)
        {
            var c = new Ctl { kind = kind, window = s_window, name = Flat(name) };
            string k = kind + "\n" + s_window + "\n" + c.name;
            s_seen.TryGetValue(k, out c.index);
            s_seen[k] = c.index + 1;
            c.key = k + "\n" + c.index;
            s_pass.Add(c);
            return c;
        }
        static bool Hit(Ctl c, out int entry)
        {
            if (!s_clicks.TryGetValue(c.key, out entry)) return false;
            s_clicks.Remove(c.key);
            GUI.changed = true;
            return true;
        }

        internal static void Show(string kind, string text) { if (!string.IsNullOrEmpty(text)) { Ctl c = Add(kind, text); if (kind == "label") s_label = c.name; } }
        internal static void Show(string kind, Texture image) { if (image != null) Add(kind, "[" + image.name + "]"); }
        internal static void Group() { s_label = ""; }
        internal static bool Button(string text) { return Hit(Add("button", text), out _); }
        internal static bool Toggle(bool value, string text)
        {
            Ctl c = Add("toggle", string.IsNullOrEmpty(text) ? Take() : text);
            if (Hit(c, out _)) value = !value;
            c.text = value ? "[x]" : "[ ]";
            return value;
        }
        internal static int Choice(string kind, int selected, string[] texts)
        {
            Ctl c = Add(kind, string.Join(" | ", texts));
            c.items = texts.Select(Flat).ToArray();
            if (Hit(c, out int i)) selected = i;
            c.text = string.Join(" | ", c.items.Select((s, j) => j == selected ? "[" + s + "]" : s));
            return selected;
        }
        internal static string Field(string text)
        {
            Ctl c = Add("field", Take());
            c.index = ++s_fields;
            if (s_typed.TryGetValue(c.index, out string t)) { text = t; GUI.changed = true; }
            c.text = Flat(text);
            return text;
        }
        internal static float Slider(float value, float min, float max)
        {
            Ctl c = Add("slider", Take());
            c.index = ++s_sliders;
            if (s_slid.TryGetValue(c.index, out float v)) { value = Mathf.Clamp(v, Mathf.Min(min, max), Mathf.Max(min, max)); GUI.changed = true; }
            c.text = string.Format(Inv, "{0:0.##} ({1:0.##}..{2:0.##})", value, min, max);
            return value;
        }
        /// <summary>Records a window and runs its function at once, so its controls are recorded under its title; a mouse event outside it is Ignore there.</summary>
        internal static Rect Window(int id, Rect rect, GUI.WindowFunction func, string title)
        {
            Ctl c = Add("window", title);
            string outer = s_window, label = s_label;
            s_window = c.text = c.index == 0 ? c.name : c.name + " (" + (c.index + 1) + ")";
            s_label = "";
            Event e = Event.current;
            EventType type = e.type;
            if (e.isMouse && !rect.Contains(e.mousePosition)) e.type = EventType.Ignore;
            Offset(rect.position);
            try { func(id); }
            finally { Offset(null); s_window = outer; s_label = label; e.type = type; }
            return rect;
        }
        /// <summary>Enters (a point) or leaves (null) a window or area: the event's mouse position is local to it.</summary>
        internal static void Offset(Vector2? origin)
        {
            if (origin.HasValue) { s_offsets.Push(origin.Value); Event.current.mousePosition -= origin.Value; }
            else if (s_offsets.Count > 0) Event.current.mousePosition += s_offsets.Pop();
        }

        /// <summary>Text of the whole screen: IMGUI windows and controls of the last OnGUI, then active uGUI elements.</summary>
        public static string Dump()
        {
            var sb = new StringBuilder("IMGUI:\n");
            string cur = "";
            foreach (Ctl c in s_last)
            {
                string group = c.kind == "window" ? c.text : c.window;
                if (group != cur) sb.Append(group == null ? "  screen\n" : "  window \"" + group + "\"\n");
                cur = group;
                if (c.kind != "window") sb.Append("    ").AppendLine(Line(c));
            }
            if (GL.Summary() is string gl) sb.AppendLine(gl);
            sb.Append("uGUI:\n");
            foreach (GameObject go in GameObject.s_scene.ToArray()) if (go.transform.parent == null) UGui(go.transform, false, sb);
            return sb.ToString();
        }
        static string Line(Ctl c)
        {
            switch (c.kind)
            {
                case "field": case "slider": return c.kind + " " + c.index + (c.name.Length > 0 ? " (" + c.name + ")" : "") + ": " + c.text;
                case "toggle": return "toggle " + c.text + " " + c.name;
                case "toolbar": case "grid": return c.kind + ": " + c.text;
                default: return c.kind + ": " + c.name;
            }
        }
        static void UGui(Transform t, bool underCanvas, StringBuilder sb)
        {
            if (!t.gameObject.activeSelf) return;
            underCanvas = underCanvas || t.GetComponent<Canvas>() != null;
            if (underCanvas)
                foreach (Component c in t.GetComponents<Component>())
                {
                    string v = Value(c);
                    if (v != null) sb.Append("  ").Append(t.Path()).Append("  ").AppendLine(v);
                }
            for (int i = 0; i < t.childCount; i++) UGui(t.GetChild(i), underCanvas, sb);
        }
        static string Value(Component c)
        {
            if (c is Behaviour b && !b.enabled) return null;
            switch (c)
            {
                case Text x: return "Text: " + Flat(x.text);
                case InputField x: return "InputField: " + Flat(x.text) + (x.interactable ? "" : " (not interactable)");
                case Slider x: return "Slider: " + x.value.ToString("0.##", Inv);
                case UI.Button x: return "Button" + (x.interactable ? "" : " (not interactable)");
                case Image x: return "Image: " + (x.sprite == null ? "-" : x.sprite.name) + (x.fillAmount < 1f ? " fill " + x.fillAmount.ToString("0.##", Inv) : "");
                case RawImage x: return "RawImage: " + (x.texture == null ? "-" : x.texture.name);
            }
            return null;
        }

        /// <summary>True when TEXT is on the screen.</summary>
        public static bool Contains(string text) { return Dump().Contains(Plain(text)); }

        /// <summary>Clicks the IMGUI button (or toggle, or toolbar/grid entry) whose caption contains text (taking effect in the next OnGUI), else the active interactable uGUI Button whose path ends with text.</summary>
        public static bool Click(string text)
        {
            text = Plain(text);
            foreach (bool exact in new[] { true, false })
                foreach (Ctl c in s_last)
                {
                    if (c.kind == "button" || c.kind == "toggle") { if (exact ? c.name == text : c.name.Contains(text)) { s_clicks[c.key] = -1; return true; } }
                    else if (c.items != null)
                        for (int i = 0; i < c.items.Length; i++) if (exact ? c.items[i] == text : c.items[i].Contains(text)) { s_clicks[c.key] = i; return true; }
                }
            UI.Button button = Find<UI.Button>(text, x => x.interactable);
            if (button == null) return false;
            Run(() => button.onClick.Invoke());
            return true;
        }

        /// <summary>IMGUI: where is the 1-based index of a text field in the last OnGUI; uGUI: the path of an InputField.</summary>
        public static bool Type(string where, string text)
        {
            if (int.TryParse(where, out int n))
            {
                if (n < 1 || n > s_last.Count(c => c.kind == "field")) return false;
                s_typed[n] = text;
                return true;
            }
            InputField f = Find<InputField>(where, x => x.interactable);
            if (f == null) return false;
            f.text = text;
            return true;
        }

        /// <summary>IMGUI: where is the 1-based index of a slider in the last OnGUI (taking effect in the next OnGUI); uGUI: the path of a Slider.</summary>
        public static bool Slide(string where, float value)
        {
            if (int.TryParse(where, out int n))
            {
                if (n < 1 || n > s_last.Count(c => c.kind == "slider")) return false;
                s_slid[n] = value;
                return true;
            }
            Slider s = Find<Slider>(where, x => x.interactable);
            if (s == null) return false;
            s.value = value;
            return true;
        }

        /// <summary>PointerDown / PointerUp to the EventTrigger (and every pointer handler) at path, or above it.</summary>
        public static bool Pointer(string path, bool down)
        {
            GameObject go = Target(path);
            if (go == null) return false;
            if (down)
            {
                if (s_held.ContainsKey(go)) return true;
                PointerEventData p = Press(go);
                return Send<IPointerDownHandler>(go, h => h.OnPointerDown(p));
            }
            if (!s_held.TryGetValue(go, out PointerEventData e)) return false;
            e.delta = Vector2.zero;
            bool sent = Send<IPointerUpHandler>(go, h => h.OnPointerUp(e));
            if (e.dragging) { e.dragging = false; Send<IEndDragHandler>(go, h => h.OnEndDrag(e)); }
            s_held.Remove(go);
            return sent;
        }

        /// <summary>Press (unless held), drag by dx,dy pixels and hold the EventTrigger at path.</summary>
        public static bool Drag(string path, float dx, float dy)
        {
            GameObject go = Target(path);
            if (go == null) return false;
            if (!s_held.TryGetValue(go, out PointerEventData e)) { e = Press(go); Send<IPointerDownHandler>(go, h => h.OnPointerDown(e)); }
            e.delta = new Vector2(dx, dy);
            e.position += e.delta;
            if (!e.dragging) { e.dragging = true; Send<IBeginDragHandler>(go, h => h.OnBeginDrag(e)); }
            return Send<IDragHandler>(go, h => h.OnDrag(e));
        }

        /// <summary>Screen position of a pointer the player holds down.</summary>
        internal static bool PointerPosition(int pointerId, out Vector2 position)
        {
            foreach (PointerEventData e in s_held.Values) if (e.pointerId == pointerId) { position = e.position; return true; }
            position = Vector2.zero;
            return false;
        }

        static GameObject Target(string path)
        {
            foreach (GameObject go in s_held.Keys) if (go && go.activeInHierarchy && Ends(go.transform.Path(), path) > 0) return go;
            Transform t = Find<Transform>(path, x => x.GetComponentInParent<IEventSystemHandler>() != null);
            return t == null ? null : t.gameObject;
        }
        /// <summary>A new pointer on go at its centre on screen, with the lowest free pointer id (a finger).</summary>
        static PointerEventData Press(GameObject go)
        {
            int id = 0;
            while (s_held.Values.Any(d => d.pointerId == id)) id++;
            RectTransform rt = go.transform as RectTransform;
            Vector2 p = RectTransformUtility.WorldToScreenPoint(Graphic.CameraOf(go.transform), rt == null ? go.transform.position : rt.TransformPoint(rt.rect.center));
            var e = new PointerEventData(EventSystem.current) { pointerId = id, position = p };
            s_held[go] = e;
            return e;
        }
        /// <summary>Sends to the enabled handlers of the first object from go upwards that has any, as the event system does.</summary>
        static bool Send<T>(GameObject go, Action<T> call)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                T[] hs = t.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
                if (hs.Length == 0) continue;
                foreach (T h in hs) Run(() => call(h));
                return true;
            }
            return false;
        }
        static void Run(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }
        /// <summary>2 when path is the whole of p or its tail after a '/', 1 when p merely ends with it, else 0.</summary>
        static int Ends(string p, string path)
        {
            if (!p.EndsWith(path, StringComparison.Ordinal)) return 0;
            return p.Length == path.Length || p[p.Length - path.Length - 1] == '/' || path[0] == '/' ? 2 : 1;
        }
        static T Find<T>(string path, Func<T, bool> ok) where T : Component
        {
            T best = null;
            foreach (T c in Object.FindObjectsOfType<T>())
            {
                int e = Ends(c.transform.Path(), path);
                if (e == 0 || (c is Behaviour b && !b.enabled) || !ok(c)) continue;
                if (e == 2) return c;
                if (best == null) best = c;
            }
            return best;
        }
    }
}
