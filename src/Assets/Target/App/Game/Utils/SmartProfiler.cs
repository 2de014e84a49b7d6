/*
 * Singleton with profiling sample entry points filtered by a flags category mask. Each call first
 * checks its category against mCategory, which starts at None.
 */
using System;
using CyneTra;
namespace Assets.Target.App.Game.Utils
{
	/// <summary>
	/// 代码性能统计分析
	/// </summary>
	public class SmartProfiler : Singleton<SmartProfiler>
	{
		[Flags]
		public enum Category
		{
			None = 0,
			Paint = 1,
			Network = 1 << 1,
			Update = 1 << 2,
			Event = 1 << 3,
			Timer = 1 << 4,
			UserInput = 1 << 5,
			All = ~0
		}

		protected Category mCategory = Category.None;

		public void BeginSample (Category category, string name)
		{
			// HasFlag is true only when every bit of category is set in mCategory; with mask None,
			// any category other than None fails.
			if (!mCategory.HasFlag (category)) return;
		}

		public void EndSample (Category category)
		{
			if (!mCategory.HasFlag (category)) return;
		}

		public void EndSample (Category category, string name)
		{
			if (!mCategory.HasFlag (category)) return;
		}
	}
}
