// Stand-in for the behaviac runtime: the workspace (init, tree loading by generated class, tree cache) and settings.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace behaviac
{
    /// <summary>
    /// Imitates the behaviac workspace: TryInit registers comparers and agent metadata until
    /// Cleanup undoes it and empties the tree cache, LoadBehaviorTree finds trees by reflection
    /// over generated classes of this assembly and caches each by path, and Instance gives the last
    /// workspace constructed, or else a new one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum)]
    public class TypeMetaInfoAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class GeneratedTypeMetaInfoAttribute : Attribute { }

    public static class Config
    {
        public static bool IsLogging { get; set; }
        public static bool IsLoggingFlush { get; set; }
    }

    public class BehaviorLoader
    {
        public virtual bool Load() { return true; }
        public virtual bool UnLoad() { return true; }
    }

    public class Workspace : IDisposable
    {
        [Flags]
        public enum EFileFormat { EFF_xml = 1, EFF_bson = 2, EFF_cs = 4, EFF_default = 7 }

        static Workspace ms_instance;
        public static Workspace Instance { get { return ms_instance ?? new Workspace(); } }

        readonly Dictionary<string, BehaviorTree> m_trees = new Dictionary<string, BehaviorTree>();
        int m_frame = -1;

        public Workspace() { ms_instance = this; }
        public void Dispose() { if (ms_instance == this) ms_instance = null; }

        public bool IsInited { get; private set; }
        public bool IsExecAgents { get; set; }
        public EFileFormat FileFormat { get; set; } = EFileFormat.EFF_default;
        public double TimeSinceStartup { get; set; }
        // The frame the host sets each tick; until it does, the engine's frame count.
        public int FrameSinceStartup
        {
            get { return m_frame >= 0 ? m_frame : UnityEngine.Time.frameCount; }
            set { m_frame = value; }
        }

        public bool TryInit()
        {
            if (!IsInited)
            {
                ComparerRegister.Init();
                AgentMeta.Register();
                IsInited = true;
            }
            return true;
        }

        public void Cleanup()
        {
            m_trees.Clear();
            ComparerRegister.Cleanup();
            AgentMeta.UnRegister();
            IsInited = false;
        }

        // Trees come only from generated classes (EFF_cs): behaviac.bt_<path with / and - as _>.build_behavior_tree.
        // A tree is cached before it is built, so the references its nodes load while it builds find it.
        public BehaviorTree LoadBehaviorTree(string path)
        {
            BehaviorTree bt;
            if (m_trees.TryGetValue(path, out bt))
                return bt;
            Type type = (FileFormat & EFileFormat.EFF_cs) == 0 ? null : typeof(Workspace).Assembly.GetType("behaviac.bt_" + path.Replace("/", "_").Replace("-", "_"));
            MethodInfo build = type == null ? null : type.GetMethod("build_behavior_tree", BindingFlags.Public | BindingFlags.Static);
            if (build == null)
                return null;
            bt = m_trees[path] = new BehaviorTree();
            if ((bool)build.Invoke(null, new object[] { bt }) && bt.GetName() == path)
                return bt;
            m_trees.Remove(path);
            return null;
        }

        public BehaviorTask CreateBehaviorTreeTask(string path)
        {
            BehaviorTree bt = LoadBehaviorTree(path);
            return bt == null ? null : new BehaviorTask(bt);
        }
    }
}
