/*
 * Defines decorators that compute a yes/no result from blackboard variables. Each one reads VBool
 * variables by key and sets its status in OnStart to Succeeded or Failed. It draws selector
 * buttons for those keys in the property panel and saves only the keys as XML attributes.
 * Node.Check starts decorators and treats any status other than Succeeded as failure, so an unset
 * argument makes the owning node's check fail. Keys become variables through GetProperty, which
 * needs the behavior tree and its blackboard to be reachable, both while loading and when a
 * selector button is clicked.
 */
using UnityEngine;
using System.Xml;
using UT_Utility;
using UT_UI;

namespace UT_AI
{
    /// <summary>
    /// 装饰节点。
    /// </summary>
    public abstract partial class NDecorator : Node
    {
        /// <summary>
        /// Node.OnStart is redeclared abstract here, so every concrete decorator has to supply its
        /// own start logic.
        /// </summary>
        protected abstract override void OnStart();
    }

    /// <summary>
    /// 与。
    /// </summary>
    [AMenu("装饰/逻辑/与")]
    public class NAnd : NDecorator
    {
        /// <summary>
        /// Holds the resolved blackboard variable, not its key; it stays null until OnLoad or the
        /// selector finds a variable with a matching key.
        /// </summary>
        private VBool m_leftArg = null;
        /// <summary>
        /// Gives the key of the chosen variable, or an empty string when none is set; OnSave writes
        /// this and the selector button shows it.
        /// </summary>
        public string leftArg
        {
            get { return m_leftArg == null ? string.Empty : m_leftArg.key; }
        }
        private VBool m_rightArg = null;
        public string rightArg
        {
            get { return m_rightArg == null ? string.Empty : m_rightArg.key; }
        }
        protected override void OnStart()
        {
            // A missing argument counts as failure, so Check reports false instead of throwing on
            // an unconfigured decorator.
            if (m_leftArg == null || m_rightArg == null)
                m_status = EStatus.Failed;
            else
                m_status = m_leftArg.And(m_rightArg) ? EStatus.Succeeded : EStatus.Failed;
        }
        /// <summary>
        /// When the base panel returns false, this returns at once and skips this section.
        /// Otherwise it always returns true once its own section is drawn.
        /// </summary>
        protected override bool OnProperty()
        {
            if (!base.OnProperty())
                return false;
            if (UIHelper.DrawHeader("节点内容", path, false))
            {
                UIHelper.BeginContents();
                {
                    // Each click moves the argument to the next VBool on the blackboard (see
                    // SelectProperty), and the lambda stores the variable that matches the
                    // returned key.
                    SelectProperty<VBool>("参数1", 30f, leftArg, (args) => m_leftArg = GetProperty<VBool>(args as string));
                    SelectProperty<VBool>("参数2", 30f, rightArg, (args) => m_rightArg = GetProperty<VBool>(args as string));
                }
                UIHelper.EndContents();
            }
            return true;
        }
        protected override void OnLoad(XmlElement current)
        {
            base.OnLoad(current);
            // The attributes hold keys only, and each is turned into a variable at once. Node.Load
            // adds this decorator to its owner before calling Load, so GetProperty can reach the
            // tree's blackboard here; a key with no match leaves the argument null.
            string arg1 = HXml.ReadString(current, "arg1");
            m_leftArg = GetProperty<VBool>(arg1);
            string arg2 = HXml.ReadString(current, "arg2");
            m_rightArg = GetProperty<VBool>(arg2);
        }
        protected override void OnSave(XmlElement current)
        {
            base.OnSave(current);
            // An unset argument is written as an empty attribute, because leftArg and rightArg
            // return an empty string for null.
            HXml.WriteString(current, "arg1", leftArg);
            HXml.WriteString(current, "arg2", rightArg);
        }
    }
    /// <summary>
    /// 或。
    /// </summary>
    [AMenu("装饰/逻辑/或")]
    public class NOr : NDecorator
    {
        private VBool m_leftArg = null;
        public string leftArg
        {
            get { return m_leftArg == null ? string.Empty : m_leftArg.key; }
        }
        private VBool m_rightArg = null;
        public string rightArg
        {
            get { return m_rightArg == null ? string.Empty : m_rightArg.key; }
        }
        protected override void OnStart()
        {
            // Mirrors NAnd, except that the status follows what m_leftArg.Or(m_rightArg) returns.
            if (m_leftArg == null || m_rightArg == null)
                m_status = EStatus.Failed;
            else
                m_status = m_leftArg.Or(m_rightArg) ? EStatus.Succeeded : EStatus.Failed;
        }
        protected override bool OnProperty()
        {
            if (!base.OnProperty())
                return false;
            if (UIHelper.DrawHeader("节点内容", path, false))
            {
                UIHelper.BeginContents();
                {
                    SelectProperty<VBool>("参数1", 30f, leftArg, (args) => m_leftArg = GetProperty<VBool>(args as string));
                    SelectProperty<VBool>("参数2", 30f, rightArg, (args) => m_rightArg = GetProperty<VBool>(args as string));
                }
                UIHelper.EndContents();
            }
            return true;
        }
        protected override void OnLoad(XmlElement current)
        {
            base.OnLoad(current);
            string arg1 = HXml.ReadString(current, "arg1");
            m_leftArg = GetProperty<VBool>(arg1);
            string arg2 = HXml.ReadString(current, "arg2");
            m_rightArg = GetProperty<VBool>(arg2);
        }
        protected override void OnSave(XmlElement current)
        {
            base.OnSave(current);
            HXml.WriteString(current, "arg1", leftArg);
            HXml.WriteString(current, "arg2", rightArg);
        }
    }
    /// <summary>
    /// 非。
    /// </summary>
    [AMenu("装饰/逻辑/非")]
    public class NNot : NDecorator
    {
        private VBool m_arg = null;
        /// <summary>
        /// Despite its name, this gives the key of the single input variable; the UI label and the
        /// saved "arg" attribute both use it.
        /// </summary>
        public string result
        {
            get { return m_arg == null ? string.Empty : m_arg.key; }
        }
        protected override void OnStart()
        {
            // Succeeds when m_arg.Not() returns true and fails when no input is set.
            if (m_arg == null)
                m_status = EStatus.Failed;
            else
                m_status = m_arg.Not() ? EStatus.Succeeded : EStatus.Failed;
        }
        protected override bool OnProperty()
        {
            if (!base.OnProperty())
                return false;
            if (UIHelper.DrawHeader("节点内容", path, false))
            {
                UIHelper.BeginContents();
                {
                    SelectProperty<VBool>("输入", 30f, result, (args) => m_arg = GetProperty<VBool>(args as string));
                }
                UIHelper.EndContents();
            }
            return true;
        }
        protected override void OnLoad(XmlElement current)
        {
            base.OnLoad(current);
            // Stored under the single attribute "arg", unlike the two-argument decorators, which
            // use arg1 and arg2.
            string arg = HXml.ReadString(current, "arg");
            m_arg = GetProperty<VBool>(arg);
        }
        protected override void OnSave(XmlElement current)
        {
            base.OnSave(current);
            HXml.WriteString(current, "arg", result);
        }
    }
    /// <summary>
    /// 等于。
    /// </summary>
    [AMenu("装饰/判断/等于")]
    public class NEqualTo : NDecorator
    {
        protected override void OnStart()
        {
        }
    }
    /// <summary>
    /// 大于。
    /// </summary>
    [AMenu("装饰/判断/大于")]
    public class NGreaterThan : NDecorator
    {
        protected override void OnStart()
        {
        }
    }
    /// <summary>
    /// 小于。
    /// </summary>
    [AMenu("装饰/判断/小于")]
    public class NLesserThan : NDecorator
    {
        protected override void OnStart()
        {
        }
    }
}
