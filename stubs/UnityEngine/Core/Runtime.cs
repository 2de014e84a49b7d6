// Stand-in for the Unity engine (Time, Debug, Application, PlayerPrefs, LayerMask, attributes): not Unity, written from the project's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    /// <summary>Simulated time: every frame lasts 0.02 s.</summary>
    public static class Time
    {
        internal const float FrameLength = 0.02f;
        internal static bool s_inFixed;
        static float s_deltaTime = FrameLength;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime { get { return s_inFixed ? fixedDeltaTime : s_deltaTime; } }
        public static float unscaledDeltaTime { get; private set; } = FrameLength;
        public static float time { get; private set; }
        /// <summary>
        /// In this stub, fixedTime is the same as time. In Unity it is the start time of the latest
        /// fixed step, so it moves in steps of fixedDeltaTime.
        /// </summary>
        public static float fixedTime { get { return time; } }
        /// <summary>
        /// This value is simulated here and grows by 0.02 s per frame whatever the wall clock does.
        /// Unity reports the real time elapsed since startup.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        internal static void Advance()
        {
            frameCount++;
            s_deltaTime = FrameLength * timeScale;
            unscaledDeltaTime = FrameLength;
            time += s_deltaTime; realtimeSinceStartup += FrameLength;
        }
        internal static void Reset() { frameCount = 0; time = realtimeSinceStartup = 0f; timeScale = 1f; fixedDeltaTime = 0.02f; s_inFixed = false; }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        /// <summary>
        /// This is always true in this stub. Unity returns true only in the editor and in
        /// development builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { LogException(exception, null); }
        public static void LogException(Exception exception, Object context)
        {
            Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        static void Write(LogType type, object message)
        {
            Application.Log(message == null ? "Null" : message.ToString(), new System.Diagnostics.StackTrace(2, false).ToString(), type);
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum SystemLanguage { Chinese = 6, English = 10, ChineseSimplified = 40, Unknown = 42 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        /// <summary>Where the player prints every log line, prefixed by its LogType.</summary>
        internal static TextWriter s_output;
        internal static bool s_printStacks = true;
        internal static readonly object s_lock = new object();

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            lock (s_lock)
            {
                if (s_output != null)
                {
                    s_output.WriteLine(type + ": " + condition);
                    if (type == LogType.Exception && s_printStacks && stackTrace.Length > 0)
                        foreach (string l in stackTrace.Split('\n')) if (!l.Contains("UnityEngine.PlayerLoop.")) s_output.WriteLine("    " + l.Trim());
                    s_output.Flush();
                }
            }
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
            if (Thread.CurrentThread == PlayerLoop.s_mainThread) logMessageReceived?.Invoke(condition, stackTrace, type);
            else PlayerLoop.s_context.Post(_ => logMessageReceived?.Invoke(condition, stackTrace, type), null);
        }
        internal static void ResetEvents() { logMessageReceived = null; logMessageReceivedThreaded = null; }

        static string s_root;
        /// <summary>The repository: the first folder up from the working directory (else the program) holding data/ or src/.</summary>
        internal static string RepositoryRoot
        {
            get
            {
                if (s_root != null) return s_root;
                foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                        if (Directory.Exists(Path.Combine(d.FullName, "data")) || Directory.Exists(Path.Combine(d.FullName, "src")))
                            return s_root = d.FullName.Replace('\\', '/');
                return s_root = Directory.GetCurrentDirectory().Replace('\\', '/');
            }
        }
        /// <summary>&lt;repository&gt;/Assets, so that the persistent data folder (its parent + "data/") is the repository's data/.</summary>
        public static string dataPath { get { return RepositoryRoot + "/Assets"; } }
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        public static string persistentDataPath
        {
            get
            {
                string p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "unity3d", companyName, productName);
                Directory.CreateDirectory(p);
                return p.Replace('\\', '/');
            }
        }
        /// <summary>
        /// This stub fixes companyName, productName, version and identifier. Unity reads them from
        /// the project's player settings.
        /// </summary>
        public static string companyName { get { return "DefaultCompany"; } }
        public static string productName { get { return "Assembly-CSharp"; } }
        public static string version { get { return "1.0"; } }
        public static string identifier { get { return "com.DefaultCompany.Assembly-CSharp"; } }
        /// <summary>
        /// This stub fixes platform, isMobilePlatform, systemLanguage and internetReachability.
        /// Unity reports the real platform, the operating system's language and the current network
        /// state.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isMobilePlatform { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>The player quits after the current frame.</summary>
        public static void Quit() { PlayerLoop.s_quitRequested = true; }
    }

    /// <summary>Kept in a text file (key, tab, value a line) under persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
        static Dictionary<string, string> Values
        {
            get
            {
                if (s_values != null) return s_values;
                s_values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) s_values[line.Substring(0, tab)] = line.Substring(tab + 1);
                    }
                return s_values;
            }
        }
        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        }
        /// <summary>
        /// Each SetFloat here rewrites the whole file at once. Unity keeps changes in memory until
        /// Save is called or the application quits normally.
        /// </summary>
        public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", CultureInfo.InvariantCulture); Save(); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void Save() { File.WriteAllLines(FilePath, Values.Select(kv => kv.Key + "\t" + kv.Value)); }
        internal static void Reload() { s_values = null; }
    }

    [Serializable]
    public struct LayerMask
    {
        // Unity's built-in layers and the layers the project's assets and code name.
        static readonly string[] s_layers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "ground", "role", "effect", "bullet", "camera", "battlemap" };
        int m_mask;
        public int value { get { return m_mask; } set { m_mask = value; } }
        public static implicit operator int(LayerMask m) { return m.m_mask; }
        public static implicit operator LayerMask(int i) { return new LayerMask { m_mask = i }; }
        public static int NameToLayer(string layerName) { return Array.IndexOf(s_layers, layerName); }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)] public abstract class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }
}
