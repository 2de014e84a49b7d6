/*
 * Declares an NTask subclass whose only member is an empty constructor.
 */
using UnityEngine;
using CyneTra;
using UT_Utility;
using UT_Data;

namespace UT_AI
{
	/// <summary>
	/// 等待任务节点.
	/// </summary>
	[AMenu("任务/等待")]
	public class NWait:NTask
	{
		public NWait()
		{
		}
	}
}
