/*
 * Declares an NTask subclass with only an empty constructor.
 */
using UnityEngine;
using CyneTra;
using UT_Utility;

namespace UT_AI
{
	/// <summary>
	/// 执行行为任务节点.
	/// </summary>
	[AMenu("任务/行为")]
	public class NAction:NTask
	{
		public NAction()
		{
		}
	}
}
