// Stand-in for Unity asset bundles and Resources. A bundle is a plain text file (not Unity's format), read by BundleText:
//   prefab NAME       a GameObject asset named NAME; its root node becomes the current node
//   node PATH         the node at PATH under the root of the last prefab ("." = root, "a/b" = child b of child a; missing
//                     nodes are made); "KEY = VALUE" lines after it set the GameObject ("active", "layer", "tag") or else
//                     its Transform ("localPosition", "localEulerAngles", "localScale", ...)
//   + TYPE            adds a component to the current node; TYPE is a simple or full type name, looked up in
//                     UnityEngine, then in Assembly-CSharp; "KEY = VALUE" lines after it set its members
//   asset TYPE NAME   a placeholder asset (Texture2D, Sprite, Material, AudioClip, RuntimeAnimatorController, ...)
//   KEY = VALUE       sets the field or property KEY (public or not) of the object of the last line above
// Leading blanks are ignored (indent at will); blank lines and lines starting with '#' are skipped.
// VALUE: strings as written ("\n" = new line); numbers with '.'; true/false; enum names; Vector2/3/4, Color, Rect as
// "1,2,3"; arrays and lists as "a; b; c"; null; "@X" = the node at path X of this prefab (as GameObject, Transform or the
// component of the member's type on it), else the asset named X in this bundle; a struct or serializable class (a list
// item too) as its fields "F=VALUE G=VALUE" (space-separated, no blanks inside a VALUE).
// RuntimeAnimatorController: "states = NAME LENGTH [loop]; ..." in order, "parameters = NAME; ..." (bool parameters).
// AudioClip/AnimationClip: "length = SECONDS". Texture2D/RenderTexture: "width = 256", "height = 256". Sprite: "texture = @X".
// Prefabs are assets: outside the scene, no message runs on them; Object.Instantiate makes live clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class BundleText
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static List<Object> Read(string path)
        {
            var assets = new List<Object>();
            var nodes = new Dictionary<string, GameObject>();
            var sets = new List<(object target, string key, string value, Dictionary<string, GameObject> nodes, string where)>();
            object target = null;
            string[] lines = File.ReadAllLines(path);
            for (int n = 0; n < lines.Length; n++)
            {
                string line = lines[n].Trim(), where = path + ":" + (n + 1);
                if (line.Length == 0 || line[0] == '#') continue;
                string[] w = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                string rest = line.Substring(w[0].Length).Trim();
                if (w.Length > 1 && w[1] == "=" && target != null) sets.Add((target, w[0], w.Length > 2 ? w[2] : "", nodes, where));
                else if (w[0] == "prefab")
                {
                    var root = NewNode(rest);
                    nodes = new Dictionary<string, GameObject> { { ".", root } };
                    assets.Add(root);
                    target = root;
                }
                else if (w[0] == "node") target = Node(nodes, rest);
                else if (w[0] == "+") target = AddComponent(target, rest, where);
                else if (w[0] == "asset" && w.Length == 3)
                {
                    var a = (Object)Activator.CreateInstance(FindType(w[1], where), true);
                    a.name = w[2];
                    assets.Add(a);
                    target = a;
                }
                else throw new FormatException(where + ": cannot read \"" + line + "\"");
            }
            foreach (var s in sets) Set(s.target, s.key, s.value, s.nodes, assets, s.where);
            return assets;
        }

        static GameObject Node(Dictionary<string, GameObject> nodes, string path)
        {
            GameObject go;
            if (nodes.TryGetValue(path, out go)) return go;
            int slash = path.LastIndexOf('/');
            GameObject parent = Node(nodes, slash < 0 ? "." : path.Substring(0, slash));
            go = NewNode(path.Substring(slash + 1));
            go.transform.SetParent(parent.transform, false);
            return nodes[path] = go;
        }

        static GameObject NewNode(string name)
        {
            Object.assetMode++;
            try { return new GameObject(name); } finally { Object.assetMode--; }
        }

        static Component AddComponent(object target, string type, string where)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) throw new FormatException(where + ": a component needs a node");
            Type t = FindType(type, where);
            return typeof(Transform).IsAssignableFrom(t) && go.GetComponent(t) != null ? go.GetComponent(t) : go.AddComponent(t);
        }

        internal static Type FindType(string name, string where)
        {
            foreach (Assembly asm in new[] { typeof(BundleText).Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name == "Assembly-CSharp")))
            {
                Type t = asm.GetType(name) ?? asm.GetTypes().FirstOrDefault(x => x.Name == name && typeof(Object).IsAssignableFrom(x));
                if (t != null) return t;
            }
            throw new FormatException(where + ": unknown type " + name);
        }

        static void Set(object target, string key, string value, Dictionary<string, GameObject> nodes, List<Object> assets, string where)
        {
            var go = target as GameObject;
            if (go != null && key == "active") { go.SetActive(bool.Parse(value)); return; }
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(key, Members | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, Parse(value, f.FieldType, nodes, assets, where)); return; }
                PropertyInfo p = t.GetProperty(key, Members | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite) { p.SetValue(target, Parse(value, p.PropertyType, nodes, assets, where)); return; }
            }
            if (go != null) Set(go.transform, key, value, nodes, assets, where);
            else throw new FormatException(where + ": " + target.GetType().Name + " has no member " + key);
        }

        static object Parse(string v, Type t, Dictionary<string, GameObject> nodes, List<Object> assets, string where)
        {
            var inv = CultureInfo.InvariantCulture;
            if (t == typeof(string)) return v.Replace("\\n", "\n");
            if (v == "null") return null;
            Type e = t.IsArray ? t.GetElementType() : t.IsGenericType && typeof(IList).IsAssignableFrom(t) ? t.GetGenericArguments()[0] : null;
            if (e != null)
            {
                string[] items = v.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                Array a = Array.CreateInstance(e, items.Length);
                for (int i = 0; i < items.Length; i++) a.SetValue(Parse(items[i], e, nodes, assets, where), i);
                return t.IsArray ? a : Activator.CreateInstance(t, a);
            }
            if (v.Contains('=') && !typeof(Object).IsAssignableFrom(t))
            {
                object o = Activator.CreateInstance(t, true);
                foreach (string kv in v.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] p = kv.Split('=', 2);
                    FieldInfo fi = t.GetField(p[0], Members) ?? throw new FormatException(where + ": " + t.Name + " has no field " + p[0]);
                    fi.SetValue(o, Parse(p.Length > 1 ? p[1] : "", fi.FieldType, nodes, assets, where));
                }
                return o;
            }
            if (v.StartsWith("@"))
            {
                string name = v.Substring(1);
                GameObject go;
                if (nodes.TryGetValue(name, out go) && (t == typeof(GameObject) || t == typeof(Object))) return go;
                if (go != null && typeof(Component).IsAssignableFrom(t) && go.GetComponent(t) is Component c) return c;
                Object o = assets.FirstOrDefault(a => string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase) && t.IsInstanceOfType(a));
                if (o == null) throw new FormatException(where + ": no " + t.Name + " " + v);
                return o;
            }
            if (t.IsEnum) return Enum.Parse(t, v, true);
            if (t == typeof(bool)) return bool.Parse(v);
            if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(v, t, inv);
            float[] f = Array.ConvertAll(v.Split(','), s => float.Parse(s, inv));
            ConstructorInfo ctor = t.GetConstructors().FirstOrDefault(k => k.GetParameters().Length == f.Length && k.GetParameters().All(p => p.ParameterType == typeof(float)));
            if (ctor == null) throw new FormatException(where + ": cannot make a " + t.Name + " of " + v);
            return ctor.Invoke(f.Cast<object>().ToArray());
        }
    }

    public class AssetBundle : Object
    {
        List<Object> m_assets;

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            return new AssetBundle { name = Path.GetFileName(path), m_assets = BundleText.Read(path) };
        }

        // By name, ignoring case, as the asset's name or the file name of an asset path.
        public T LoadAsset<T>(string name) where T : Object
        {
            return m_assets.OfType<T>().FirstOrDefault(a => string.Equals(a.name, Path.GetFileNameWithoutExtension(name), StringComparison.OrdinalIgnoreCase) || string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase));
        }
        public Object[] LoadAllAssets() { return m_assets.ToArray(); }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (GameObject go in m_assets.OfType<GameObject>()) DestroyImmediate(go);
            m_assets = new List<Object>();
        }
    }

    // Resources are the assets of one bundle text file, data/resources.assetbundle beside Application.dataPath, named by
    // their Resources path ("asset Texture2D Skin/Status/Pause").
    public static class Resources
    {
        static List<Object> s_assets;
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(Path.GetDirectoryName(Application.dataPath), "data", "resources.assetbundle");
            if (s_assets == null) s_assets = File.Exists(file) ? BundleText.Read(file) : new List<Object>();
            return s_assets.OfType<T>().FirstOrDefault(a => a.name == path);
        }
        public static void UnloadAsset(Object asset) { }
        public static void UnloadUnusedAssets() { }
    }
}
