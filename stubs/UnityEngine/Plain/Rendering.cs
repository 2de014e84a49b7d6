// Stand-in for the Unity engine (camera, lights, renderers, materials, meshes, textures, GL, Gizmos, lightmaps): plain, records state and draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        const float Near = 0.3f;
        public float fieldOfView = 60;
        public int cullingMask = -1;
        public RenderTexture targetTexture;

        public static Camera[] allCameras { get { return FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray(); } }
        public static Camera main { get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); } }

        int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        float focal { get { return 1f / (float)Math.Tan(fieldOfView * Math.PI / 360); } }
        float aspect { get { return (float)pixelWidth / pixelHeight; } }

        // Perspective projection from the transform (looking along +z) and the vertical field of view.
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((l.x * focal / aspect / l.z + 1) * 0.5f * pixelWidth, (l.y * focal / l.z + 1) * 0.5f * pixelHeight, l.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float x = (s.x / pixelWidth * 2 - 1) * aspect / focal, y = (s.y / pixelHeight * 2 - 1) / focal;
            return transform.position + transform.rotation * new Vector3(x * s.z, y * s.z, s.z);
        }

        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 o = ScreenToWorldPoint(new Vector3(s.x, s.y, Near));
            return new Ray(o, (o - transform.position).normalized);
        }
    }

    public class Light : Behaviour { }

    public class Renderer : Component
    {
        public int lightmapIndex = -1;
        public Vector4 lightmapScaleOffset;
        internal Material sharedMaterial;
        [NonSerialized] Material m_material;
        [NonSerialized] Renderer m_owner;

        // A copy of sharedMaterial made on first use, as Unity does; a clone makes its own.
        public Material material
        {
            get
            {
                if (m_owner != this) { m_material = new Material(sharedMaterial); m_owner = this; }
                return m_material;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public Color startColor = Color.white, endColor = Color.white;
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
        /// <summary>
        /// Any name gives a shader, made and cached on first ask, where Unity returns null for a
        /// shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader s;
            if (!s_shaders.TryGetValue(name, out s)) s_shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
        Material() { }
        internal Material(Material source)
        {
            if (source == null) return;
            name = source.name; shader = source.shader; m_values = new Dictionary<string, object>(source.m_values);
        }

        public Color color { get { object v; return m_values.TryGetValue("_Color", out v) ? (Color)v : Color.white; } set { SetColor("_Color", value); } }
        public void SetColor(string name, Color value) { m_values[name] = value; }
        public void SetFloat(string name, float value) { m_values[name] = value; }
        /// <summary>
        /// Every pass is accepted and nothing is set up for drawing; Unity's SetPass can return
        /// false.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }

    public enum MeshTopology { Triangles = 0, LineStrip = 4 }

    public class Mesh : Object
    {
        internal Vector3[] vertices = new Vector3[0];
        internal Color[] colors = new Color[0];
        internal int[] indices = new int[0];
        internal MeshTopology topology;
        public void SetVertices(List<Vector3> v) { vertices = v.ToArray(); }
        public void SetColors(List<Color> c) { colors = c.ToArray(); }
        /// <summary>
        /// The submesh argument is ignored: a mesh holds one index list and topology, and each call
        /// replaces them.
        /// </summary>
        public void SetIndices(int[] i, MeshTopology t, int submesh) { indices = (int[])i.Clone(); topology = t; }
        public void Clear() { vertices = new Vector3[0]; colors = new Color[0]; indices = new int[0]; }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public static class GL
    {
        public const int LINES = 1, QUADS = 7;
        // What the last frame drew: lines and quads counted by colour (a named Color or its hex).
        static readonly SortedDictionary<string, int> s_drawn = new SortedDictionary<string, int>();
        static int s_mode, s_vertices, s_frame = -1;
        static string s_color = "white";
        public static void Begin(int mode) { s_mode = mode; s_vertices = 0; }
        public static void End() { }
        public static void Color(Color c)
        {
            s_color = typeof(Color).GetProperties().FirstOrDefault(p => p.PropertyType == typeof(Color) && c.Equals(p.GetValue(null)))?.Name
                ?? string.Format("#{0:X2}{1:X2}{2:X2}", (int)(c.r * 255), (int)(c.g * 255), (int)(c.b * 255));
        }
        /// <summary>
        /// Draws nothing. Every second vertex (fourth in QUADS mode) counts one line or quad under
        /// the current colour, and the first count of a new frame clears the previous frame's
        /// counts.
        /// </summary>
        public static void Vertex3(float x, float y, float z)
        {
            if (++s_vertices % (s_mode == QUADS ? 4 : 2) != 0) return;
            if (s_frame != Time.frameCount) { s_frame = Time.frameCount; s_drawn.Clear(); }
            string k = (s_mode == QUADS ? "quads " : "lines ") + s_color;
            s_drawn[k] = s_drawn.TryGetValue(k, out int n) ? n + 1 : 1;
        }
        /// <summary>One line for the screen dump, e.g. "GL: lines green 380, lines red 40, quads grey 12"; null when the last frame drew nothing.</summary>
        internal static string Summary() { return s_frame != Time.frameCount || s_drawn.Count == 0 ? null : "GL: " + string.Join(", ", s_drawn.Select(kv => kv.Key + " " + kv.Value)); }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public class Texture : Object
    {
        /// <summary>
        /// Textures are 64 by 64 pixels here unless code in this assembly sets the size; Unity
        /// gives a texture's real size.
        /// </summary>
        public int width { get; internal set; } = 64;
        public int height { get; internal set; } = 64;
    }

    public class Texture2D : Texture { }
    public class RenderTexture : Texture { }
    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
    }

    public class ParticleSystem : Component
    {
        Color m_startColor = Color.white;
        internal bool playing;
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public MainModule main { get { return new MainModule { ps = this }; } }
        public struct MainModule
        {
            internal ParticleSystem ps;
            public Color startColor { get { return ps.m_startColor; } set { ps.m_startColor = value; } }
        }
    }

    public enum LightmapsMode { NonDirectional = 0, CombinedDirectional = 1 }

    public class LightmapData
    {
        public Texture2D lightmapColor;
    }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps = new LightmapData[0];
        public static LightmapsMode lightmapsMode = LightmapsMode.CombinedDirectional;
    }

    public static class StaticBatchingUtility
    {
        /// <summary>
        /// Combines nothing; Unity merges the static meshes under root.
        /// </summary>
        public static void Combine(GameObject root) { }
    }
}
