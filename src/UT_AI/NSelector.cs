/*
 * Selector branch that runs one child at a time and moves on when a child fails, reporting upward
 * when a child succeeds or no candidate is left. In order mode it walks the children from first to
 * last. In random mode it draws a child by weight from m_Chances, which the editor sliders keep
 * summing to m_Capacity, and m_readyList holds the indices not yet failed in the current run.
 * Reset rebuilds that list so earlier failures are forgotten.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using UT_UI;

namespace UT_AI
{
    [AMenu("组合/选择")]
    [AIcon("Skin/Node/Selector", 100f, 50f)]
    public class NSelector : NComposite
    {
        private bool         m_isStart;  // 是否启动

        private bool         m_isRandom; // 是否随机选取

        /// <summary>
        /// Keys are child indices still allowed to run in this run; the values are never read.
        /// </summary>
        private Hashtable     m_readyList = new Hashtable(); // 准备节点的列表

        private float[]      m_Chances;                     // 选择的机会

        private float        m_Capacity = 1000f;            // 一个节点可选择的最大机会

        private Node         m_target;

        public override bool isPlay
        {
            get { return base.isPlay && (m_isStart || !m_isChecked);}
        }

        /// <summary>
        /// Mirrors the child chosen last; Failed when the check fails or no child has been picked
        /// yet.
        /// </summary>
        public override EStatus status
        {
            get 
            {
                if (isPlay)
                {
                    if (m_isChecked && m_target != null)
                        return m_target.status;
                    return EStatus.Failed;
                }
                return EStatus.Ready;
            }
        }

        private void SameChance()
        {
            int count = childCount;
            for (int i = 0; i < count; i++)
            {
                m_Chances[i] = m_Capacity / count;
            }
        }

        private void InitReadyList()
        {
            m_readyList.Clear();
            int count = childCount;
            for (int i = 0; i < count; i++)
            {
                m_readyList.Add(i, 0);
            }
        }

        // 初始化机会(如果有自己节点增加,则需要重置)
        private void InitChance()
        {
            int count = childCount;
            // Weights are replaced by equal shares only when the child count changed, so edited
            // weights survive; the ready list is refilled every time.
            if (m_Chances == null || (m_Chances != null && m_Chances.Length != count))
            {
                m_Chances = new float[count];
                SameChance();
            }
            InitReadyList();
        }

        // 随机索引
        private int RandomIndex()
        {
            // Weighted pick over cumulative ranges: with chances 500, 300, 200 and r = 650, the
            // range 0–500 misses and 500–800 holds r, giving index 1. If r lands beyond the total
            // of all weights, index 0 is returned.
            float r = Random.Range(0f, m_Capacity);
            float min = 0f;
            float max = 0f;
            int index = 0;
            int count = childCount;
            for (int i = 0; i < count; i++)
            {
                max += m_Chances[i];
                if (r >= min && r <= max)
                {
                    index = i;
                    break;
                }
                min = max;
            }
            return index;
        }

        /// <summary>
        /// True when a child still allowed to run has a weight above zero; the failure path uses
        /// this to choose between a weighted draw and the first candidate left.
        /// </summary>
        private bool HasReadyChance()
        {
            foreach (DictionaryEntry e in m_readyList)
            {
                if (m_Chances[(int)e.Key] > 0f)
                    return true;
            }
            return false;
        }

        private int FirstReadyIndex()
        {
            int index = 0;
            // Callers must make sure the ready list is not empty, or this loop never ends.
            while (!m_readyList.Contains(index))
                index++;
            return index;
        }

        // 调节机会
        private void AdjustChance(int index, float delta)
        {
            int count = childCount;
            int i;
            float c;
            // A raise takes the same amount from later children first, then earlier ones, each
            // only down to zero; a cut hands it to earlier children first, then later ones, each
            // only up to m_Capacity. With 400, 300, 300, raising child 0 to 600 takes 200 from
            // child 1, leaving 600, 100, 300, still summing to 1000.
            if (delta > 0f)
            {
                i = index + 1;
                while (delta != 0f && i < count)
                {
                    c = Mathf.Min(delta, m_Chances[i]);
                    m_Chances[i++] -= c;
                    delta -= c;
                }
                i = index - 1;
                while (delta != 0f && i >= 0)
                {
                    c = Mathf.Min(delta, m_Chances[i]);
                    m_Chances[i--] -= c;
                    delta -= c;
                }
            }
            else
            {
                delta = Mathf.Abs(delta);
                i = index - 1;
                while (delta != 0f && i >= 0)
                {
                    c = Mathf.Min(delta, m_Capacity - m_Chances[i]);
                    m_Chances[i--] += c;
                    delta -= c;
                }
                i = index + 1;
                while (delta != 0f && i < count)
                {
                    c = Mathf.Min(delta, m_Capacity - m_Chances[i]);
                    m_Chances[i++] += c;
                    delta -= c;
                }
            }
        }
        protected override void OnStart()
        {
            int count = childCount;
            // An unchecked selector or one with no children starts nothing and stays unstarted.
            if(m_isChecked && count > 0)
            {
                if(m_isRandom)
                {
                    InitChance();
                    // Random mode refreshes the weights and the ready list before the first draw.
                    m_target = m_children[RandomIndex()];
                }
                else
                {
                    m_target = m_children[0];
                }
                m_isStart = true;
                m_target.Start();
            }
        }

        protected override void OnReset()
        {
            base.OnReset();
            m_isStart = false;
            InitReadyList();
        }

        protected override bool OnProperty()
        {
            if (!base.OnProperty())
                return false;

            if (UIHelper.DrawHeader("选择节点", path, false))
            {    
                UIHelper.BeginContents();

                m_isRandom = UIHelper.ToggleField("是否随机", 50f, m_isRandom);
                if (m_isRandom)
                {
                    // Weights are sized to the current children before any slider reads them.
                    if (m_Chances == null || m_Chances.Length != childCount)
                        InitChance();

                    int count = childCount;
                    for (int i = 0; i < count; i++)
                    {
                        float v = UIHelper.HorizontalSlider(m_children[i].name, 80f, m_Chances[i], 0f, m_Capacity);
                        // Only the change from the old weight is spread over the siblings, which
                        // keeps the total at m_Capacity as long as they have room.
                        float d = v - m_Chances[i];
                        if (d != 0f)
                        {
                            m_Chances[i] = v;
                            AdjustChance(i, d);
                        }
                    }
                }

                UIHelper.EndContents();
            }
            return true;
        }

        protected override void OnNotify(Node child)
        {
            // The notifying child becomes the target first, so status reports it whichever branch
            // follows.
            m_target = child;
            if (child == null)
            {
                base.OnNotify(m_target);
            }
            else if (child.status == EStatus.Succeeded)
            {
                base.OnNotify(m_target);
            }
            else if (child.status == EStatus.Failed)
            {
                int index = GetIndex(child);
                if(m_isRandom)
                {
                    // The failed index leaves the candidates for the rest of this run; once none
                    // remain, the failure goes upward.
                    m_readyList.Remove(index);

                    if (m_readyList.Count > 0)
                    {
                        index = HasReadyChance() ? RandomIndex() : FirstReadyIndex();
                        // Redraws until it hits a child that has not failed yet. When every
                        // candidate left has zero weight, the first one left is taken directly.
                        while (!m_readyList.Contains(index))
                        {
                            index = RandomIndex();
                        } 
                        
                        m_target = m_children[index];
                        m_target.Start();
                    }
                    else
                    {
                        base.OnNotify(m_target);
                    }
                }
                else
                {
                    // In order mode a failure starts the next child; failure of the last child
                    // goes upward.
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
            }
            else if (child.status == EStatus.Running)
            {
            }
            else if (child.status == EStatus.Cancelled)
            {
            }
        }

        protected override void OnLoad(XmlElement current)
        {
            base.OnLoad(current);
            m_isRandom = HXml.ReadBool(current, "isRandom");
            // Weights come straight from the file; if their length no longer matches the children,
            // InitChance replaces them with equal shares on a random start.
            m_Chances  = HXml.ReadValue<float[]>(current, "chances");
        }

        protected override void OnSave(XmlElement current)
        {
            base.OnSave(current);
            HXml.WriteBool(current, "isRandom", m_isRandom);
            HXml.WriteValue<float[]>(current, "chances", m_Chances);
        }
    } // NSelector
}
