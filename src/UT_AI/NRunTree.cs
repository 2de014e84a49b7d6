/*
 * Declares an NTask subclass with an empty constructor and nothing else.
 */
using UnityEngine;
using CyneTra;
using UT_Utility;

namespace UT_AI
{
	/// <summary>
	/// 执行子树任务节点.
	/// </summary>
	[AMenu("任务/子树")]
	public class NRunTree:NTask
	{
		public NRunTree()
		{
		}
	}
}
