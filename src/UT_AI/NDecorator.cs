/*
 * Base for decorator nodes, which never accept children through spawn and keep their own status,
 * reported as Failed while the check fails. The prepose flag is stored as an XML attribute.
 */
using System.Xml;

namespace UT_AI
{
    [ATag(EKind.Stalk)]
    public abstract partial class NDecorator : Node
    {
        private  bool   m_prepose = true; // 在update之前执行还是装饰执行结果

        protected EStatus  m_status;  // 节点状态

        public bool prepose { get { return m_prepose; }}

        public override EStatus status { get { return m_isChecked ? m_status : EStatus.Failed;}}

        public override bool spawn
        {
            get { return false; }
        }

        protected override void OnReset()
        {
            base.OnReset();
            m_status = EStatus.Ready;
        }

        /// <summary>
        /// Sealed and empty, so no decorator can add per-frame work through OnUpdate.
        /// </summary>
        protected sealed override void OnUpdate() { }

        protected override void OnLoad(XmlElement current)
        {
            base.OnLoad(current);
            // A missing or empty attribute keeps the default of true.
            string r = current.GetAttribute("prepose");
            if(!string.IsNullOrEmpty(r))
            {
                m_prepose = bool.Parse(r);
            }
        }

        protected override void OnSave(XmlElement current)
        {
            base.OnSave(current);
            current.SetAttribute("prepose", m_prepose.ToString());
        }
    } // NDecorator
}
