/*
 * Sequence branch that starts its first child and, each time a child succeeds, starts the next
 * one; a failure, or success of the last child, is reported upward. While started, its status
 * mirrors the current child.
 */
using UnityEngine;
using UT_UI;

namespace UT_AI
{
    [AMenu("组合/顺序")]
    [AIcon("Skin/Node/Sequence", 100f, 50f)]
    public class NSequence : NComposite
    {
        private bool    m_isStart;  // 是否启动

        private Node    m_target;   // 当前选中节点(null 为没有任何节点被选中,sequence的默认状态)

        public override bool isPlay
        {
            get { return base.isPlay && (m_isStart || !m_isChecked);}
        }

        public override EStatus status 
        { 
            get
            {
                if(isPlay)
                {
                    if(m_isChecked && m_target != null)
                        return m_target.status;
                    return EStatus.Failed;
                }
                return EStatus.Ready;
            }
        }

        protected override void OnStart()
        {
            // An unchecked or childless sequence starts nothing, so a checked one stays unstarted
            // and isPlay stays false.
            if(m_isChecked && childCount > 0)
            {               
                m_target = m_children[0];
                m_isStart = true;
                m_target.Start();
            }
        }

        protected override void OnReset()
        {
            base.OnReset();
            m_isStart = false;
        }

        /// <summary>
        /// A notice from any child but the last is handled here by OnNotify; one from the last
        /// child goes to the base Notify instead.
        /// </summary>
        public override void Notify(Node child)
        {
            int index = GetIndex(child);
            if (index != childCount-1)
                OnNotify(child);
            else
                base.Notify(child);
        }

        protected override void OnNotify(Node child)
        {
            // The notifying child becomes the target before the status checks, so status reports
            // it.
            m_target = child;
            if (child == null)
            {
                base.OnNotify(m_target);
            }
            else if (child.status == EStatus.Succeeded)
            {
                int index = GetIndex(child);
                // For an index from 0 to childCount-2 the next child starts; the last child or any
                // other index sends the result upward.
                if (index >= 0 && index < childCount-1)
                {
                    m_target = this[++index];
                    m_target.Start();
                }
                else
                {
                    base.OnNotify(m_target);
                }
            }
            else if (child.status == EStatus.Failed)
            {
                base.OnNotify(m_target);
            }
            else if (child.status == EStatus.Running)
            {
            }
            else if (child.status == EStatus.Cancelled)
            {
            }
        }
    } // NSequence
}
