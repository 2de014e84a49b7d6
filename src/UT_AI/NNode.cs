/*
 * Builds the base of a behavior tree that is both edited and run. Each Node holds parent, child
 * and decorator links, finds its behavior tree lazily through its parents, and reads and writes
 * blackboard variables through that tree. Start runs the precondition decorators through
 * Check(true) and then OnStart. Completion travels upward through Notify, which runs the remaining
 * decorators and then either forwards to the parent or restarts the node. The same links drive
 * immediate-mode GUI drawing and XML persistence, where Load finds types by element name in the
 * menu registry that the static constructor fills. NTask is a timed leaf that registers with its
 * tree while Running.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using CyneTra;
using UT_Utility;
using UT_UI;

namespace UT_AI
{
    /// <summary>
    /// 节点。
    /// </summary>
    [AIcon("Skin/Node/Default", 100f, 50f)]
    public abstract class Node
    {
        /// <summary>
        /// Filled by Register from the static constructor. Create(string) searches it by entry
        /// name, and Load searches it by type name.
        /// </summary>
        private static List<NodeMenu> m_menuRegister = new List<NodeMenu>();//菜单注册表。
        private AIconAttribute m_iconAttribute = null;//节点图标属性。
        private Texture2D m_icon = null;//节点图标。

        /// <summary>
        /// m_ready and m_cancelled load the same textures as m_running and m_failed, so on screen
        /// those states differ only by the tint chosen below.
        /// </summary>
        private static Texture2D m_pause;//暂停图标。
        private static Texture2D m_ready;//准备图标。
        private static Texture2D m_running;//运行图标。
        private static Texture2D m_successed;//成功图标。
        private static Texture2D m_failed;//失败图标。
        private static Texture2D m_cancelled;//取消图标。

        private static GUIStyle m_middleCenter;

        protected static GUIStyle m_miniButton;
        protected static GUIStyle m_leftButton;
        protected static GUIStyle m_rightButton;

        /// <summary>
        /// Assigned to GUI.color right before a status icon is drawn; Ready and Succeeded share
        /// green, and Pause, Running and Cancelled share yellow.
        /// </summary>
        private static readonly Color m_pauseColor = Color.yellow;
        private static readonly Color m_readyColor = new Color(0.4f, 0.7f, 0.2f);
        private static readonly Color m_runningColor = Color.yellow;
        private static readonly Color m_successedColor = new Color(0.4f, 0.7f, 0.2f);
        private static readonly Color m_failedColor = new Color(1f, 0.3f, 0.3f);
        private static readonly Color m_cancelledColor = Color.yellow;
        private string m_name = string.Empty;//名称。
        private string m_path = string.Empty;//路径。
        private NBehaviorTree m_behaviorTree;//行为树。
        private EKind m_kind;//节点类型。
        /// <summary>
        /// Start sets this from Check(true), and OnReset sets it back to true; NTask reports Failed
        /// as its status while it is false.
        /// </summary>
        protected bool m_isChecked = true;//是否先决条件被检测通过。
        protected Node m_parent = null;//父节点。
        /// <summary>
        /// Stays null for Stalk nodes, which OnCreate skips, and is cleared when RemoveChild or
        /// RemoveDecorator detaches the node.
        /// </summary>
        protected GNode m_gNode;//绘制的UI节点。
        protected List<Node> m_children = new List<Node>();//子节点列表。
        protected List<NDecorator> m_decorators = new List<NDecorator>();//装饰器列表。
        protected string m_alias = string.Empty;//别名。

        /// <summary>
        /// Cache for the typename property, built on first read.
        /// </summary>
        private string m_typename = string.Empty;

        /// <summary>
        /// 名称。
        /// </summary>
        public string name
        {
            get { return m_name; }
        }
        /// <summary>
        /// 路径（唯一标识）。
        /// </summary>
        public string path
        {
            get
            {
                // Built once and cached. For example, a node "Move" under a root "Tree" gets
                // "Tree/Move", and its own children then extend that string. Only ClearPath,
                // reached through Rename, empties the cache.
                if (string.IsNullOrEmpty(m_path))
                {
                    if (m_parent == null)
                        m_path = name;
                    else
                        m_path = string.Format("{0}/{1}", m_parent.path, name);
                }
                return m_path;
            }
        }
        /// <summary>
        /// 行为树。
        /// </summary>
        public NBehaviorTree behaviorTree
        {
            get
            {
                // The tree is copied down from the parent on first access, so a node without its
                // own tree must have a parent. On a parentless node with no tree this line throws.
                if (m_behaviorTree == null)
                    m_behaviorTree = m_parent.behaviorTree;
                return m_behaviorTree;
            }
            protected set { m_behaviorTree = value; }
        }
        public virtual CyneTra.Agent agent
        {
            get
            {
                return behaviorTree.agent;
            }
        }
        /// <summary>
        /// 节点类型。
        /// </summary>
        public EKind kind
        {
            get
            {
                // Reads ATagAttribute, including inherited ones, and caches the kind. A type
                // without the tag stays EKind.None and repeats the reflection lookup on every
                // call.
                if (m_kind == EKind.None)
                {
                    ATagAttribute tagAttribute = Helper.GetAttribute<ATagAttribute>(GetType(), true);
                    if (tagAttribute != null)
                        m_kind = tagAttribute.kind;
                }
                return m_kind;
            }
        }
        /// <summary>
        /// 状态。
        /// </summary>
        public abstract EStatus status { get; }
        /// <summary>
        /// 是否可添加子节点。
        /// </summary>
        public abstract bool spawn { get; }
        /// <summary>
        /// 播放中。
        /// </summary>
        public virtual bool isPlay
        {
            get
            {
                // Reads the field, not the lazy behaviorTree property, so the result is false
                // until the tree has been assigned or resolved once.
                if (m_behaviorTree == null)
                    return false;
                return m_behaviorTree.isPlay;
            }
        }
        /// <summary>
        /// 暂停中。
        /// </summary>
        public virtual bool isPause
        {
            get
            {
                if (m_behaviorTree == null)
                    return false;
                return m_behaviorTree.isPause;
            }
        }
        /// <summary>
        /// 父节点。
        /// </summary>
        public Node parent
        {
            get { return m_parent; }
        }
        /// <summary>
        /// 子节点列表。
        /// </summary>
        public List<Node> children
        {
            get { return m_children; }
        }
        /// <summary>
        /// 子节点数量。
        /// </summary>
        public int childCount
        {
            get { return m_children.Count; }
        }
        /// <summary>
        /// 绘制的UI节点。
        /// </summary>
        public GNode graph
        {
            get { return m_gNode; }
        }
        /// <summary>
        /// 菜单注册表。
        /// </summary>
        public static List<NodeMenu> menuRegister
        {
            get { return m_menuRegister; }
        }
        /// <summary>
        /// 节点图标属性。
        /// </summary>
        public AIconAttribute iconAttribute
        {
            get
            {
                // Inheritance is allowed, so a subclass without its own AIcon uses Node's default
                // path and its 100 by 50 size.
                if (m_iconAttribute == null)
                    m_iconAttribute = Helper.GetAttribute<AIconAttribute>(GetType(), true);
                return m_iconAttribute;
            }
        }
        /// <summary>
        /// 节点图标。
        /// </summary>
        public Texture2D icon
        {
            get
            {
                // The texture is loaded from Resources on first access and then cached per
                // instance.
                if (m_icon == null)
                    m_icon = Resources.Load<Texture2D>(iconAttribute.filePath);
                return m_icon;
            }
        }
        /// <summary>
        /// 别名。
        /// </summary>
        public virtual string alias
        {
            get
            {
                if (string.IsNullOrEmpty(m_alias))
                {
                    // Only an AMenu placed on the exact type counts, not an inherited one. The
                    // alias is the last segment of the menu path, so "装饰/逻辑/与" yields "与". A path
                    // without a slash is used whole, because LastIndexOf returns -1.
                    AMenuAttribute menu = Helper.GetAttribute<AMenuAttribute>(GetType(), false);
                    if (menu != null)
                        m_alias = menu.path.Substring(menu.path.LastIndexOf('/') + 1);
                }
                return m_alias;
            }
        }

        /// <summary>
        /// 类型名。
        /// </summary>
        public string typename
        {
            get
            {
                // Wraps the runtime type name in Unity rich-text tags, which the property panel
                // renders as a bold green heading.
                if (string.IsNullOrEmpty(m_typename))
                    m_typename = string.Format("<b><color=#00ff00><size=16>{0}</size></color></b>", GetType().Name);
                return m_typename;
            }
        }


        /// <summary>
        /// Runs once before first use of Node. It prepares shared GUI resources and then builds the
        /// menu registry through reflection.
        /// </summary>
        static Node()
        {
            m_middleCenter = new GUIStyle();
            m_middleCenter.alignment = TextAnchor.MiddleCenter;

            m_pause = Resources.Load<Texture2D>("Skin/Status/Pause");
            m_ready = Resources.Load<Texture2D>("Skin/Status/Running");
            m_running = Resources.Load<Texture2D>("Skin/Status/Running");
            m_successed = Resources.Load<Texture2D>("Skin/Status/Successed");
            m_failed = Resources.Load<Texture2D>("Skin/Status/Failed");
            m_cancelled = Resources.Load<Texture2D>("Skin/Status/Failed");
            Register();
        }
        /// <summary>
        /// 创建内容。
        /// </summary>
        /// <typeparam name="RN">节点类型。</typeparam>
        /// <param name="name">名称。</param>
        /// <param name="x">水平坐标。</param>
        /// <param name="y">垂直坐标。</param>
        /// <returns>操作后的节点。</returns>
        public static RN Create<RN>(string name, float x, float y) where RN : Node, new()
        {
            // If the created node does not derive from RN, the as cast turns it into null.
            Node node = Create(typeof(RN), name, x, y);
            return node as RN;
        }
        /// <summary>
        /// 创建内容。
        /// </summary>
        /// <param name="type">节点类型。</param>
        /// <param name="name">名称。</param>
        /// <param name="x">水平坐标。</param>
        /// <param name="y">垂直坐标。</param>
        /// <returns>操作后的节点。</returns>
        public static Node Create(Type type, string name, float x, float y)
        {
            // The type needs a public parameterless constructor. The name is set before OnCreate,
            // and the graph node takes its size from the type's icon attribute.
            Node node = Activator.CreateInstance(type) as Node;
            node.m_name = name;
            node.OnCreate(x, y, node.iconAttribute.width, node.iconAttribute.height);
            return node;
        }
        /// <summary>
        /// 创建内容。
        /// </summary>
        /// <param name="type">节点类型。</param>
        /// <param name="name">名称。</param>
        /// <param name="x">水平坐标。</param>
        /// <param name="y">垂直坐标。</param>
        /// <returns>操作后的节点。</returns>
        public static Node Create(string type, string name, float x, float y)
        {
            // Returns null when no registered entry has that name, so callers must check the
            // result.
            NodeMenu menuNode = m_menuRegister.Find((target) => { return target.name == type; });
            if (menuNode == null)
                return null;
            return Create(menuNode.type, name, x, y);
        }
        protected virtual void OnCreate(float x, float y, float width, float height)
        {
            // Stalk nodes get no graph node. AddChild also refuses them, so they never appear as
            // drawn children.
            if (kind != EKind.Stalk)
                m_gNode = Graph.Create<GNode>(x, y, width, height, this);
        }
        /// <summary>
        /// 渲染节点内容。
        /// </summary>
        protected virtual void OnNode()
        {
            Rect rect = new Rect(5f, 5f, 20f, 20f);
            // A paused tree overrides the node's own status, so the pause icon is shown whatever
            // the status is.
            if (isPause)
            {
                GUI.color = m_pauseColor;
                GUI.Box(rect, m_pause);
            }
            else
            {
                switch (status)
                {
                    case EStatus.Ready:
                        GUI.color = m_readyColor;
                        GUI.Box(rect, m_ready);
                        break;
                    case EStatus.Running:
                        GUI.color = m_runningColor;
                        GUI.Box(rect, m_running);
                        break;
                    case EStatus.Succeeded:
                        GUI.color = m_successedColor;
                        GUI.Box(rect, m_successed);
                        break;
                    case EStatus.Failed:
                        GUI.color = m_failedColor;
                        GUI.Box(rect, m_failed);
                        break;
                    case EStatus.Cancelled:
                        GUI.color = m_cancelledColor;
                        GUI.Box(rect, m_cancelled);
                        break;
                }
            }
            // Draws the node's type icon beneath the status marker, capped at 50 pixels high.
            GUILayout.Box(icon, GUILayout.MaxHeight(50f));
        }
        /// <summary>
        /// 渲染属性。
        /// </summary>
        /// <returns>是否渲染成功。</returns>
        protected virtual bool OnProperty()
        {
            // The panel has two foldouts: basic info, with the type, status and an editable name,
            // and then one nested panel for each decorator.
            if (UIHelper.DrawHeader("基础节点", path, false))
            {
                UIHelper.BeginContents();
                {
                    GUILayout.Label(typename, m_middleCenter);
                    var oldColor = GUI.color;
                    GUILayout.BeginHorizontal();
                    {
                        // The clear background lets the icons show without a box frame. The GUI
                        // colour and background are both restored at the end of this row.
                        GUI.backgroundColor = Color.clear;
                        if (isPause)
                        {
                            GUI.color = m_pauseColor;
                            GUILayout.Box(m_pause);
                            GUILayout.Box("暂停", GUILayout.Width(30));
                        }
                        else
                        {
                            switch (status)
                            {
                                case EStatus.Ready:
                                    GUI.color = m_readyColor;
                                    GUILayout.Box(m_ready);
                                    GUILayout.Box("准备", GUILayout.Width(30));
                                    break;
                                case EStatus.Running:
                                    GUI.color = m_runningColor;
                                    GUILayout.Box(m_running);
                                    GUILayout.Box("运行", GUILayout.Width(30));
                                    break;
                                case EStatus.Succeeded:
                                    GUI.color = m_successedColor;
                                    GUILayout.Box(m_successed);
                                    GUILayout.Box("成功", GUILayout.Width(30));
                                    break;
                                case EStatus.Failed:
                                    GUI.color = m_failedColor;
                                    GUILayout.Box(m_failed);
                                    GUILayout.Box("失败", GUILayout.Width(30));
                                    break;
                                case EStatus.Cancelled:
                                    GUI.color = m_cancelledColor;
                                    GUILayout.Box(m_cancelled);
                                    GUILayout.Box("取消", GUILayout.Width(30));
                                    break;
                            }
                        }
                        GUI.color = oldColor;
                        GUI.backgroundColor = Color.white;
                    }
                    GUILayout.EndHorizontal();
                    string show = UIHelper.TextField("名称", 30f, m_name);
                    // Rename is called only on an actual change, because it clears the cached
                    // paths of the whole subtree.
                    if (show != m_name)
                        Rename(show);
                }
                UIHelper.EndContents();
            }
            if (UIHelper.DrawHeader("装饰节点", path, false))
            {
                UIHelper.BeginContents();
                {
                    int decoreCount = m_decorators.Count;
                    for (int index = 0; index < decoreCount; index++)
                    {
                        NDecorator decorator = m_decorators[index];
                        if (UIHelper.DrawHeader(decorator.name, path, false))
                        {
                            UIHelper.BeginContents();
                            {
                                // A false from any decorator ends the drawing pass, and that false
                                // is returned to the caller.
                                if (!decorator.Property())
                                    return false;
                            }
                            UIHelper.EndContents();
                        }
                    }
                }
                UIHelper.EndContents();
            }
            return true;
        }
        /// <summary>
        /// 重置节点逻辑。
        /// </summary>
        protected virtual void OnReset()
        {
            // Clears the failed-precondition flag and resets every decorator and child, so Stop
            // returns the whole subtree to its starting state.
            m_isChecked = true;
            int decoreCount = m_decorators.Count;
            for (int index = 0; index < decoreCount; index++)
            {
                NDecorator decorator = m_decorators[index];
                decorator.OnReset();
            }
            decoreCount = m_children.Count;
            for (int index = 0; index < decoreCount; index++)
            {
                Node child = m_children[index];
                child.OnReset();
            }
        }
        /// <summary>
        /// 节点暂停逻辑。
        /// </summary>
        protected virtual void OnPause()
        {
        }
        /// <summary>
        /// 节点恢复逻辑。
        /// </summary>
        protected virtual void OnResume()
        {
        }
        /// <summary>
        /// 节点开始逻辑。
        /// </summary>
        protected abstract void OnStart();
        /// <summary>
        /// 节点更新逻辑。
        /// </summary>
        protected virtual void OnUpdate()
        {
        }
        protected virtual void OnNotify(Node child)
        {
            // By default, completion is passed upward with this node as the child that finished.
            // The child argument is ignored here but may matter to overrides.
            if (m_parent != null)
                m_parent.Notify(this);
        }
        protected virtual void OnCancel()
        {
            // Cancels the children recursively. NTask overrides this to mark itself Cancelled.
            int count = m_children.Count;
            for (int index = 0; index < count; index++)
            {
                Node child = m_children[index];
                child.OnCancel();
            }
        }
        /// <summary>
        /// 节点拷贝逻辑。
        /// </summary>
        /// <param name="target">拷贝的目标。</param>
        protected virtual void OnCopy(Node target)
        {
        }
        /// <summary>
        /// 节点载入逻辑。
        /// </summary>
        /// <param name="current">当前XML元素。</param>
        protected virtual void OnLoad(XmlElement current)
        {
        }
        /// <summary>
        /// 节点保存逻辑。
        /// </summary>
        /// <param name="current">当前XML元素。</param>
        protected virtual void OnSave(XmlElement current)
        {
        }
        public void SortChildren()
        {
            // Orders children left to right by graph x position. The difference is truncated to
            // int, so x values of 10.2 and 10.9 count as equal. Every child must have a graph node
            // here.
            m_children.Sort((left, right) => { return (int)(left.m_gNode.rect.x - right.m_gNode.rect.x); });
        }
        /// <summary>
        /// 添加子节点。
        /// </summary>
        /// <param name="child">子节点。</param>
        /// <param name="returnChild">是否返回子节点。</param>
        /// <returns>操作后的节点。</returns>
        public Node AddChild(Node child, bool returnChild)
        {
            // The child is ignored when it is already present, when this node cannot have
            // children, or when it is a Stalk. In each of these cases this node is returned.
            if (m_children.Contains(child))
                return this;
            if (!this.spawn)
                return this;
            if (child.kind == EKind.Stalk)
                return this;
            child.m_parent = this;
            // The child takes this node's tree, which the getter may first resolve through this
            // node's own parents.
            child.behaviorTree = this.behaviorTree;
            this.m_children.Add(child);
            if (returnChild)
                return child;
            return this;
        }
        /// <summary>
        /// 移除子节点。
        /// </summary>
        /// <param name="child">子节点。</param>
        /// <returns>操作后的节点。</returns>
        public Node RemoveChild(Node child)
        {
            if (m_children.Contains(child))
            {
                // The graph node is dropped as well, so a removed child draws nothing until a new
                // one is created for it.
                child.m_parent = null;
                child.m_gNode = null;
                m_children.Remove(child);
            }
            return this;
        }
        /// <summary>
        /// 添加装饰。
        /// </summary>
        /// <param name="decorator">装饰器。</param>
        /// <returns>操作后的节点。</returns>
        public Node AddDecorator(NDecorator decorator)
        {
            // Unlike AddChild, this checks neither spawn nor kind, so leaves can also carry
            // decorators. The decorator shares this node's tree, which GetProperty needs.
            if (!m_decorators.Contains(decorator))
            {
                decorator.m_parent = this;
                decorator.behaviorTree = this.behaviorTree;
                m_decorators.Add(decorator);
            }
            return this;
        }
        /// <summary>
        /// 移除装饰。
        /// </summary>
        /// <param name="decorator">装饰器。</param>
        /// <returns>操作后的节点。</returns>
        public Node RemoveDecorator(NDecorator decorator)
        {
            if (m_decorators.Contains(decorator))
            {
                decorator.m_parent = null;
                decorator.m_gNode = null;
                m_decorators.Remove(decorator);
            }
            return this;
        }
        /// <summary>
        /// 开始。
        /// </summary>
        /// <returns>节点状态。</returns>
        public EStatus Start()
        {
            // While the tree is paused, Start means resume. Preconditions are then not checked
            // again, and OnStart is not run a second time.
            if (isPause)
            {
                Resume();
            }
            else
            {
                // Only decorators flagged as prepose run here. The result also decides what NTask
                // reports as its status.
                m_isChecked = Check(true);
                if (m_isChecked)
                    OnStart();
                else
                {
                    // A failed precondition is reported through Notify straight away, so the
                    // parent learns of it without OnStart ever running.
                    Notify(null);
                    Debugger.Log("<color=#ffff00>{0}</color>{1}", name, "<color=#ff0000>失败</color>");
                }
            }
            return this.status;
        }
        /// <summary>
        /// 暂停。
        /// </summary>
        public void Pause()
        {
            // Only a Running node reacts. Children are paused after this node's own OnPause.
            if (status == EStatus.Running)
            {
                OnPause();
                int childCount = m_children.Count;
                for (int index = 0; index < childCount; index++)
                {
                    Node child = m_children[index];
                    child.Pause();
                }
            }
        }
        /// <summary>
        /// 恢复。
        /// </summary>
        public void Resume()
        {
            if (status == EStatus.Running)
            {
                OnResume();
                int childCount = m_children.Count;
                for (int index = 0; index < childCount; index++)
                {
                    Node child = m_children[index];
                    child.Resume();
                }
            }
        }
        /// <summary>
        /// 通知节点刷新运行。
        /// </summary>
        /// <param name="child">子节点。</param>
        public virtual void Notify(Node child)
        {
            // The decorators that are not prepose act as a guard on completion. If they pass, the
            // notice goes on through OnNotify; if any fails, the node restarts with Start.
            if (Check(false))
                OnNotify(child);
            else
                Start();
        }
        /// <summary>
        /// 停止。
        /// </summary>
        public void Stop()
        {
            // Stop is OnReset under a public name, and so resets the whole subtree.
            OnReset();
        }
        /// <summary>
        /// 更新。
        /// </summary>
        public void Update()
        {
            OnUpdate();
        }
        /// <summary>
        /// 拷贝节点内容。
        /// </summary>
        /// <returns>节点拷贝体。</returns>
        public Node Clone()
        {
            // Builds a new instance of the runtime type and lets OnCopy on the new node copy from
            // the source. Children are cloned depth-first and appended straight to the list
            // instead of through AddChild.
            Type nodeType = GetType();
            Node clone = Activator.CreateInstance(nodeType) as Node;
            clone.OnCopy(this);
            for (int index = 0; index < m_children.Count; index++)
                clone.m_children.Add(m_children[index].Clone());
            return clone;
        }
        /// <summary>
        /// 渲染内容。
        /// </summary>
        public virtual void Render()
        {
            if (m_gNode != null)
            {
                // Draws this node's graph first, then each child's subtree, each followed by a
                // connecting line from this graph to that child's.
                m_gNode.Render();
            }
            int childCount = m_children.Count;
            for (int index = 0; index < childCount; index++)
            {
                Node child = m_children[index];
                child.Render();
                m_gNode.RenderLine(child.m_gNode);
            }
        }
        /// <summary>
        /// 渲染属性。
        /// </summary>
        /// <returns>是否渲染成功。</returns>
        public bool Property()
        {
            return OnProperty();
        }
        /// <summary>
        /// 渲染节点内容。
        /// </summary>
        public void RenderNode()
        {
            // The background is cleared while OnNode draws and then set to white, so later GUI
            // calls are not affected.
            GUI.backgroundColor = Color.clear;
            OnNode();
            GUI.backgroundColor = Color.white;
        }
        /// <summary>
        /// 获取属性。
        /// </summary>
        /// <typeparam name="P">属性类型。</typeparam>
        /// <param name="key">属性索引。</param>
        /// <returns>属性值。</returns>
        public P GetProperty<P>(string key) where P : Variable
        {
            // Looks the key up on the tree's blackboard. It returns null when there is no tree or
            // no blackboard; what an unknown key gives is up to the blackboard.
            if (behaviorTree != null && behaviorTree.blackboard != null)
                return behaviorTree.blackboard.Get<P>(key);
            return null;
        }
        public List<Variable> GetProperty<P>() where P : Variable
        {
            // Returns every blackboard variable of type P, which SelectProperty cycles through.
            if (behaviorTree != null && behaviorTree.blackboard != null)
                return behaviorTree.blackboard.Get<P>();
            return null;
        }
        /// <summary>
        /// 设置属性。
        /// </summary>
        /// <typeparam name="P">属性类型。</typeparam>
        /// <param name="key">属性索引。</param>
        /// <param name="value">属性值。</param>
        public void SetProperty<P>(string key, P value) where P : Variable
        {
            if (behaviorTree != null && behaviorTree.blackboard != null)
                behaviorTree.blackboard.Set<P>(key, value);
        }
        public void SelectProperty<P>(string text, float width, string key, Action<object> selector) where P : Variable
        {
            GUILayout.BeginHorizontal();
            // P must carry ATypeAttribute, or type is null and the next label throws. A click hands
            // the selector the next variable of type P on the blackboard.
            ATypeAttribute type = Helper.GetAttribute<ATypeAttribute>(typeof(P), false);
            GUILayout.Label(text, GUILayout.Width(width));
            GUILayout.Label(type.typename, GUILayout.Width(50));
            if (GUILayout.Button(key))
            {
                // With keys a, b and c, the current key b gives index 1 and selects c. The key c
                // wraps round to a. An empty or unknown key gives index -1 and so selects a.
                List<Variable> list = GetProperty<P>();
                if (list.Count > 0)
                    selector(list[(list.FindIndex((v) => v.key == key) + 1) % list.Count].key);
            }
            GUILayout.EndHorizontal();
        }
        public int GetIndex(Node child)
        {
            // Compares references, so an override of equality is ignored, and returns -1 when the
            // node is not a child.
            return m_children.FindIndex((target) => { return (object)child == (object)target; });
        }
        /// <summary>
        /// 清空缓存。
        /// </summary>
        private void ClearPath()
        {
            // Clears the cached path of this node, its decorators and every descendant, so each is
            // rebuilt from the new names on next read.
            m_path = string.Empty;
            int decoreCount = m_decorators.Count;
            for (int index = 0; index < decoreCount; index++)
            {
                NDecorator decorator = m_decorators[index];
                decorator.ClearPath();
            }
            decoreCount = m_children.Count;
            for (int index = 0; index < decoreCount; index++)
            {
                Node child = m_children[index];
                child.ClearPath();
            }
        }
        /// <summary>
        /// 重命名。
        /// </summary>
        /// <param name="name">新名称。</param>
        public void Rename(string name)
        {
            m_name = name;
            ClearPath();
        }
        protected bool Check(bool prepose)
        {
            // Runs, in list order, only the decorators whose prepose flag matches, stopping at the
            // first one that does not succeed. With none matching it returns true.
            int decoreCount = m_decorators.Count;
            for (int index = 0; index < decoreCount; index++)
            {
                NDecorator decorator = m_decorators[index];
                if (decorator.prepose != prepose)
                    continue;
                EStatus status = decorator.Start();
                if (status != EStatus.Succeeded)
                    return false;
            }
            return true;
        }
        private static void Register()
        {
            m_menuRegister.Clear();
            // Only the assembly named Assembly-CSharp is scanned, and only its types in the UT_AI
            // namespace that carry AMenu directly.
            System.Reflection.Assembly assembly = System.Reflection.Assembly.Load("Assembly-CSharp");
            Type[] types = assembly.GetTypes();
            for (int index = 0; index != types.Length; index++)
            {
                Type type = types[index];
                if (type.Namespace != "UT_AI")
                    continue;
                AMenuAttribute menu = Helper.GetAttribute<AMenuAttribute>(type, false);
                if (menu == null)
                    continue;
                // Every menu type must have or inherit ATag, or tag.kind throws and the static
                // constructor fails.
                ATagAttribute tag = Helper.GetAttribute<ATagAttribute>(type, true);
                NodeMenu menuNode = new NodeMenu(menu.path, type, tag.kind);
                m_menuRegister.Add(menuNode);
            }
        }
        protected void Load(XmlNode current)
        {
            XmlElement root = current as XmlElement;
            // The current node must be an XmlElement, and its rect attribute must be present.
            m_name = root.GetAttribute("name");
            // rect must hold four comma-separated floats, read with the invariant culture so the
            // decimal separator is always a period.
            string[] rect = root.GetAttribute("rect").Split(',');
            if (m_gNode != null)
                m_gNode.Adjust(
                    float.Parse(rect[0], CultureInfo.InvariantCulture),
                    float.Parse(rect[1], CultureInfo.InvariantCulture),
                    float.Parse(rect[2], CultureInfo.InvariantCulture),
                    float.Parse(rect[3], CultureInfo.InvariantCulture));
            // The node's own attributes are read before its children, and child elements named
            // Blackboard are skipped.
            OnLoad(root);
            for (XmlNode child = current.FirstChild; child != null; child = child.NextSibling)
            {
                string nodeType = child.Name;
                if (nodeType == "Blackboard")
                    continue;
                if (nodeType == "Decorators")
                {
                    for (XmlNode child1 = child.FirstChild; child1 != null; child1 = child1.NextSibling)
                    {
                        nodeType = child1.Name;
                        // Decorators sit inside a Decorators element and are matched by class
                        // name, the name that Save writes. Elements with no matching type are
                        // skipped.
                        NodeMenu menu = m_menuRegister.Find((NodeMenu menuNode) => { return menuNode.type.Name == nodeType; });
                        if (menu != null)
                        {
                            var decorator = Create(menu.type, string.Empty, 0f, 0f) as NDecorator;
                            AddDecorator(decorator);
                            decorator.Load(child1);
                        }
                    }
                }
                else
                {
                    NodeMenu menu = m_menuRegister.Find((NodeMenu menuNode) => { return menuNode.type.Name == nodeType; });
                    if (menu != null)
                    {
                        var node = Create(menu.type, string.Empty, 0f, 0f);
                        // The child is attached before Load so that its OnLoad can reach the
                        // tree's blackboard through the parent. The name passed in is empty
                        // because Load reads the real one.
                        AddChild(node, false);
                        node.Load(child);
                        // Sorting after each child keeps the list in left-to-right order by the
                        // rect that child just loaded.
                        SortChildren();
                    }
                }
            }
        }
        protected void Save(XmlNode parent)
        {
            XmlDocument doc = parent.OwnerDocument;
            // The element takes the class name, which Load later uses to find the type in the
            // registry.
            XmlElement current = doc.CreateElement(GetType().Name);
            current.SetAttribute("name", name);
            // A node without a graph, such as a Stalk, saves the origin with its icon size. The
            // invariant culture keeps the decimals readable by Load.
            if (m_gNode == null)
                current.SetAttribute("rect", string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", 0, 0, iconAttribute.width, iconAttribute.height));
            else
                current.SetAttribute("rect", string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", m_gNode.rect.x, m_gNode.rect.y, m_gNode.rect.width, m_gNode.rect.height));
            OnSave(current);
            // The element is attached before the children are saved, because each child appends
            // itself under it.
            parent.AppendChild(current);
            int childCount = m_children.Count;
            for (int index = 0; index < childCount; index++)
            {
                Node child = m_children[index];
                child.Save(current);
            }
            // The Decorators element is written after all child elements and only when there is at
            // least one decorator.
            childCount = m_decorators.Count;
            if (childCount > 0)
            {
                XmlElement decorators = doc.CreateElement("Decorators");
                current.AppendChild(decorators);
                for (int index = 0; index < childCount; index++)
                {
                    NDecorator decorator = m_decorators[index];
                    decorator.Save(decorators);
                }
            }
        }
    }
    /// <summary>
    /// 叶子节点。
    /// </summary>
    [AIconAttribute("Skin/Node/Task", 100f, 50f)]
    [ATag(EKind.Leaf)]
    public class NTask : Node
    {
        /// <summary>
        /// Holds the blackboard variable that gives the delay length. Its key is what gets saved
        /// and shown.
        /// </summary>
        private VFloat m_delayTime = null;
        public string delayTime
        {
            get { return m_delayTime == null? string.Empty : m_delayTime.key; }
        }

        protected EStatus m_status;
        public override EStatus status
        {
            get
            {
                // A node whose precondition failed reports Failed, whatever status it last stored.
                return m_isChecked ? m_status : EStatus.Failed;
            }
        }
        public override bool spawn
        {
            // Always false, so AddChild ignores any child given to a task.
            get { return false; }
        }
        protected FiniteTime m_timer = new FiniteTime();//计时器。
        protected override void OnStart()
        {
            // With no delay variable the timer is not started here. The node still becomes
            // Running, and OnUpdate then relies on the timer's current end state.
            if (m_delayTime != null)
                m_timer.Start(m_delayTime.value, 0f, false);
            SwitchStatus(EStatus.Running);
        }
        protected override void OnPause()
        {
            m_timer.Pause();
        }
        protected override void OnResume()
        {
            m_timer.Resume();
        }
        /// <summary>
        /// The base resets the flag and any decorators. Setting Ready then unregisters a Running
        /// task from the tree before the timer is reset.
        /// </summary>
        protected override void OnReset()
        {
            base.OnReset();
            SwitchStatus(EStatus.Ready);
            m_timer.Reset(default(float), true);
        }
        protected override void OnCancel()
        {
            // Marking the task Cancelled also unregisters it from the tree if it was Running.
            SwitchStatus(EStatus.Cancelled);
        }
        protected override void OnUpdate()
        {
            // When the timer ends, the status becomes Succeeded or Failed according to the
            // precondition flag, and the parent is then told through Notify.
            if (m_timer.isEnd)
            {
                Debugger.Log("<color=#ffff00>{0}</color>{1}", name, m_isChecked ? "<color=#00ff00>成功</color>" : "<color=#ff0000>失败</color>");
                if (m_isChecked)
                    SwitchStatus(EStatus.Succeeded);
                else
                    SwitchStatus(EStatus.Failed);
                Notify(null);
            }
        }
        protected override void OnNode()
        {
            base.OnNode();
            Rect rect = new Rect(5f, 25f, 38f, 20f);
            // Shows timer progress as a whole percentage. For example, a progress of 0.374 draws
            // "37%".
            GUI.Label(rect, string.Format("{0:F0}%", m_timer.progress * 100f));
        }
        protected override bool OnProperty()
        {
            if (!base.OnProperty())
                return false;
            if (UIHelper.DrawHeader("任务节点", path, false))
            {
                UIHelper.BeginContents();
                {
                    SelectProperty<VFloat>("时间", 30f, delayTime, (args) => m_delayTime = GetProperty<VFloat>(args as string));
                }
                UIHelper.EndContents();
            }
            return true;
        }
        protected override void OnLoad(XmlElement current)
        {
            // Unlike the decorators, this does not call the base method, whose body is empty. The
            // key is looked up in the blackboard at once, which needs the tree to be reachable.
            string delayKey = HXml.ReadString(current, "delayTime");
            m_delayTime = GetProperty<VFloat>(delayKey);
        }
        protected override void OnSave(XmlElement current)
        {
            HXml.WriteString(current, "delayTime", delayTime);
        }
        /// <summary>
        /// 切换节点状态。
        /// </summary>
        /// <param name="current">当前状态。</param>
        /// <returns>切换前状态。</returns>
        protected EStatus SwitchStatus(EStatus current)
        {
            // Registers the task with the tree on entering Running and unregisters it on leaving
            // Running. The previous status is returned.
            EStatus older = m_status;
            m_status = current;
            if (current == EStatus.Running)
                behaviorTree.RegisterRunning(this);
            else if (older == EStatus.Running)
                behaviorTree.UnregisterRunning(this);
            return older;
        }
    }
}
