/*
 * Declares three attributes that mark node classes with a kind, an editor menu path, and an icon
 * file path with its display size. NodeMenu is a plain record that pairs a menu path with a node
 * type and kind.
 */
using System;

namespace UT_AI
{
    public class ATagAttribute : Attribute
    {
        private EKind m_kind;
        public ATagAttribute(EKind kind)
        {
            this.m_kind = kind;
        }

        public EKind kind{get{return m_kind;}}
    }

    public class AMenuAttribute : Attribute
    {
        private string m_path = string.Empty;
        public AMenuAttribute(string path) { m_path = path; }

        public string path{get{return m_path;}}
    }

    public class AIconAttribute : Attribute
    {
        private float m_width;
        private float m_height;
        private string m_filePath = string.Empty;

        /// <summary>
        /// Width and height fall back to 100 and 50 when not given.
        /// </summary>
        public AIconAttribute(string filePath, float width = 100f, float height = 50f)
        {
            m_filePath = filePath;
            m_width = width;
            m_height = height;
        }

        public string filePath { get { return m_filePath;}}
        public float width { get { return m_width; } }
        public float height { get { return m_height; } }
    }

    public class NodeMenu
    {
        public string path;
        public string name;
        public Type type;
        public EKind kind;

        public NodeMenu(string p, Type t, EKind k)
        {
            this.path = p;
            this.type = t;
            this.kind = k;

            // Keeps the text after the last slash, so "a/b/c" gives "c"; a path with no slash
            // gives the whole path because LastIndexOf returns -1 and the substring starts at 0.
            name = path.Substring(path.LastIndexOf('/') + 1);
        }
    }
}
