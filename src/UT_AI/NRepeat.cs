/*
 * Decorator node that counts its starts and stays Running until the count reaches a configured
 * total, or runs forever when the forever flag is set. The total and the flag are edited in the
 * inspector and persisted to XML. The run count is not saved and is zeroed by OnReset.
 */
using System.Xml;
using UnityEngine;
using CyneTra;
using UT_UI;
using UT_Utility;

namespace UT_AI
{
	/// <summary>
	/// 重复节点,所有子节点全部执行一遍才结束.
	/// </summary>
	[AMenu("装饰/重复")]
	public class NRepeat:NDecorator
	{
		/// <summary>
		/// 总次数.
		/// </summary>
		int m_totalTime = 0;
		/// <summary>
		/// 运行次数.
		/// </summary>
		int m_runTime = 0;
		/// <summary>
		/// 是否无限次循环.
		/// </summary>
		bool m_isForever = false;

		public NRepeat()
		{
		}

		protected override void OnReset()
        {
            base.OnReset();
			m_runTime = 0;
		}

		protected override void OnStart()
		{
			// With a total of 3 the starts give Running, Running, then Succeeded; a total of 0 or
			// 1 succeeds at once, and in forever mode the count is not advanced.
			m_status = (m_isForever || ++m_runTime < m_totalTime) ? EStatus.Running : EStatus.Succeeded;
		}

		protected override bool OnProperty()
		{
            if (!base.OnProperty())
            {
                return false;
            }
            if (UIHelper.DrawHeader("节点内容", path, false))
            {
                UIHelper.BeginContents();
                m_isForever = UIHelper.ToggleField("是否永久", 50.0f, m_isForever);
                if (!m_isForever)
                {
                    m_totalTime = UIHelper.IntField("总次数", 50.0f, m_totalTime);
                    UIHelper.LabelField("运行次数", 50.0f, m_runTime.ToString());
                }
                UIHelper.EndContents();
            }
            return true;
        }

		protected override void OnLoad(XmlElement current)
		{
			base.OnLoad(current);
			m_isForever = HXml.ReadBool(current, "isForever");
			m_totalTime = HXml.ReadInt(current, "totalTime");
		}

		protected override void OnSave(XmlElement current)
		{
			base.OnSave(current);
			HXml.WriteBool(current, "isForever", m_isForever);
			HXml.WriteInt(current, "totalTime", m_totalTime);
		}
	}
}
