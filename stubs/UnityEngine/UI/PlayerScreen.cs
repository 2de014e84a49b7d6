// Stand-in for the Unity engine: the screen the player and tests read (IMGUI controls recorded in OnGUI and the uGUI state).
// SKELETON: contract between the player loop (Core) and the UI/IMGUI part; the UI owner fills the bodies.
namespace UnityEngine
{
    public static class PlayerScreen
    {
        /// <summary>Called by the player loop right before the OnGUI pass of a frame.</summary>
        public static void BeginGUI() { }
        /// <summary>Called by the player loop right after the OnGUI pass of a frame.</summary>
        public static void EndGUI() { }
        /// <summary>Text of the whole screen: IMGUI windows and controls of the last OnGUI, then active uGUI elements.</summary>
        public static string Dump() { return ""; }
        /// <summary>True when TEXT is on the screen.</summary>
        public static bool Contains(string text) { return false; }
        /// <summary>Clicks the IMGUI button whose caption contains text (taking effect in the next OnGUI), else the active interactable uGUI Button whose path ends with text.</summary>
        public static bool Click(string text) { return false; }
        /// <summary>IMGUI: where is the 1-based index of a text field in the last OnGUI; uGUI: the path of an InputField.</summary>
        public static bool Type(string where, string text) { return false; }
        /// <summary>PointerDown / PointerUp to the EventTrigger at path.</summary>
        public static bool Pointer(string path, bool down) { return false; }
        /// <summary>Press, drag by dx,dy pixels and hold the EventTrigger at path.</summary>
        public static bool Drag(string path, float dx, float dy) { return false; }
    }
}
