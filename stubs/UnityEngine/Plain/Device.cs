// Stand-in for the Unity engine (Screen, SystemInfo, WWW): fixed values of one stand-in device; WWW reads local files.
using System.IO;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static Resolution[] resolutions { get { return new[] { new Resolution { width = 1280, height = 720 } }; } }
        public static int sleepTimeout = -2;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return "standin-device-0001"; } }
        public static string operatingSystem { get { return "Linux (stand-in)"; } }
        public static string deviceModel { get { return "Stand-in PC"; } }
        public static string deviceName { get { return "standin"; } }
        public static int systemMemorySize { get { return 8192; } }
        public static string processorType { get { return "Stand-in CPU"; } }
        public static string graphicsDeviceVersion { get { return "OpenGL 4.5 (stand-in)"; } }
        public static int graphicsShaderLevel { get { return 50; } }
        public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
        public static int graphicsMemorySize { get { return 2048; } }
    }

    // Only local files ("file://" or "jar:file://...!/" URLs and plain paths) are read, at once.
    public class WWW
    {
        public byte[] bytes { get; private set; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public bool isDone { get { return true; } }
        /// <summary>Null once the file is read; the reason, with no bytes, when it cannot be.</summary>
        public string error { get; private set; }
        public WWW(string url)
        {
            string path = url.StartsWith("jar:file://") ? url.Substring(11).Replace("!/", "/") : url.StartsWith("file://") ? url.Substring(7) : url;
            try { bytes = File.ReadAllBytes(path); }
            catch (IOException e) { bytes = new byte[0]; error = e.Message; }
        }
    }
}
