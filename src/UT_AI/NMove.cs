/*
 * Declares an NTask subclass that has no members beyond an empty constructor.
 */
using UnityEngine;
using UT_Utility;

namespace UT_AI
{
	/// <summary>
	/// 执行移动任务节点.
	/// </summary>
	[AMenu("任务/移动")]
	public class NMove:NTask
	{
		public NMove()
		{
		}
	}
}
