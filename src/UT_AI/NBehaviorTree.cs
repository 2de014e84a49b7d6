/*
 * Root node of a behavior tree: it owns the tree's blackboard and the agent the tree runs for,
 * starts its child, and on each update steps every node registered as running. Nodes join that
 * list through RegisterRunning and leave through UnregisterRunning, so only they get Update calls
 * from here. The static Load and Save read and write a set of trees under one shared XML root,
 * with each tree's blackboard stored as a child element.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using UT_UI;
using UT_Utility;
using CyneTra;

namespace UT_AI
{
    [ATag(EKind.Tree)]
    public class NBehaviorTree : Node
    {
        private bool     m_isPlay;     // 是否播放
        private bool     m_isPause;    // 是否暂停

        private Agent    m_Agent;      // 行为执行代理
        private Blackboard m_blackboard; // 行为树黑板

        // 执行中的节点列表(用链表是为了更好的处理插入与删除问题,数组会产生内存分配)
        protected LinkedList<Node> m_runningList = new LinkedList<Node>();

        public override bool isPlay { get { return m_isPlay;}}

        public override bool isPause { get { return m_isPause;}}

        public override Agent agent { get { return m_Agent;}}

        /// <summary>
        /// Ready until started; once playing, a tree that fails its check reports Failed, and a
        /// checked tree reports its only child's status, or Ready if it has none or more than one.
        /// </summary>
        public override EStatus status
        {
            get
            {
                if(isPlay)
                {
                    if(m_isChecked)
                    {
                        if (childCount == 1)
                            return m_children[0].status;
                        else
                            return EStatus.Ready;
                    }
                    return EStatus.Failed;
                }
                return EStatus.Ready;
            }
        }

        public override bool spawn
        {
            get { return childCount == 0; }
        }

        public override string alias
        {
            get
            {
                if(string.IsNullOrEmpty(m_alias))
                {
                    m_alias = "行为树";
                }
                return m_alias;
            }
        }

        // 黑板
        public Blackboard blackboard { get { return m_blackboard;}}

        protected override void OnCreate(float x, float y, float width, float height)
        {
            // The tree marks itself as its own root and creates the blackboard under the node's
            // current name before the base create runs.
            behaviorTree = this;
            m_blackboard = Blackboard.Create(name);
            base.OnCreate(x, y, width, height);
        }

        protected override bool OnProperty()
        {
            // The name is read before and after the base property drawing so that an edit made
            // there is passed on to the tree list under the new name.
            string s = name;
            if (!base.OnProperty())
                return false;

            string t = name;
            if(s != t)
                GBTList.singleton.Rename(this,t);

            if(UIHelper.DrawHeader("黑板信息", path, false))
            {
                UIHelper.BeginContents();
                m_blackboard.Render();
                UIHelper.EndContents();
            }
            return true;
        }

        protected override void OnReset()
        {
            base.OnReset();
            m_isPlay = false;
            // Reset drops every registered running node, so the next start begins with an empty
            // list.
            m_runningList.Clear();
        }

        protected override void OnStart()
        {
            m_isPlay = true;
            // Nothing starts when the check failed or the child count is not exactly one, yet the
            // tree is still marked as playing.
            if(m_isChecked && childCount == 1)
            {
                m_children[0].Start();
            }
        }

        protected override void OnPause()
        {
            m_isPause = true;
        }

        protected override void OnResume()
        {
            m_isPause = false;
        }

        protected override void OnUpdate()
        {
            if (!m_isPause)
            {
                int count = m_runningList.Count;
                if(count > 0)
                {
                    // Updates run over a copy because a node's Update can register or unregister
                    // nodes and so change the linked list while it is walked; nodes added during
                    // this pass first update on the next one.
                    Node[] running = new Node[count];
                    m_runningList.CopyTo(running, 0);
                    for (int i = 0; i < count; i++)
                    {
                        Node node = running[i];
                        node.Update();
                    }
                    running = null;
                }
            }
        }

        protected override void OnLoad(XmlElement current)
        {
            XmlNode node = current.SelectSingleNode("Blackboard");
            if(node != null)
            {
                m_blackboard.Load(node as XmlElement);
            }
        }

        protected override void OnSave(XmlElement current)
        {
            XmlDocument owner = current.OwnerDocument;
            // An empty blackboard writes no element, and OnLoad then leaves the blackboard as
            // created.
            if(m_blackboard.Count > 0)
            {
                XmlElement element = owner.CreateElement("Blackboard");
                current.AppendChild(element);
                m_blackboard.Save(element);
            }
        }

        // 在正常执行中注册
        public void RegisterRunning(Node runningNode)
        {
            // Only nodes whose status is Running at call time are added; a node already in the
            // list is logged as an error and not added again.
            if (runningNode.status == EStatus.Running)
            {
                if (m_runningList.Find(runningNode) == null)
                {
                    m_runningList.AddLast(runningNode);
                }
                else
                {
                    Debugger.LogError("已经在运行队列中...");
                }
            }
        }

        // 在正常执行中卸载
        public void UnregisterRunning(Node runningNode)
        {
            m_runningList.Remove(runningNode);
        }

        // 附加目标代理
        public void AttachAgent(Agent target)
        {
            m_Agent = target;
        }

        // 删除附加目标代理
        public void DetachAgent()
        {
            m_Agent = null;
        }

        public static List<NBehaviorTree> Load(string filePath)
        {
            List<NBehaviorTree> list = new List<NBehaviorTree>();
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external entities or DTDs referenced by the file are not fetched.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(filePath);
            // This root element name has to match the one Save writes.
            XmlNode root = xmlDoc.SelectSingleNode("behvaior-tree");

            for (XmlNode child = root.FirstChild; child != null; child = child.NextSibling )
            {
                // Each child element of the root becomes one tree, created with an empty name and
                // then filled in by the node's own Load.
                NBehaviorTree tree = Node.Create<NBehaviorTree>(string.Empty, 0, 0);
                tree.Load(child);
                list.Add(tree);
            }
            return list;
        }

        public static void Save(string filePath, params NBehaviorTree[] trees)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "utf-8", string.Empty));
            // All trees are written under one root element in the order given, and the file is
            // saved once at the end.
            XmlElement root = xmlDoc.CreateElement("behvaior-tree");
            xmlDoc.AppendChild(root);

            int count = trees.Length;
            for (int i = 0; i < count; i++)
            {
                NBehaviorTree tree = trees[i];
                tree.Save(root);
            }

            xmlDoc.Save(filePath);
        }
    } // NBehaviorTree
}
