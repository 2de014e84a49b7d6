/*
 * Implements ICompareValue over TargetType, testing equality with the enum operators and ordering
 * through int casts of both values, so the ordering tests follow the underlying numbers rather
 * than the member names.
 */
using System.Collections.Generic;using UnityEngine;
namespace behaviac
{
	public class CompareValue_TargetType : ICompareValue<TargetType>
	{
		public CompareValue_TargetType() {
		}

		public override bool Equal(TargetType lhs, TargetType rhs)
		{
			return lhs == rhs;
		}
		public override bool NotEqual(TargetType lhs, TargetType rhs)
		{
			return lhs != rhs;
		}
		public override bool Greater(TargetType lhs, TargetType rhs)
		{
			return (int)lhs > (int)rhs;
		}
		public override bool GreaterEqual(TargetType lhs, TargetType rhs)
		{
			return (int)lhs >= (int)rhs;
		}
		public override bool Less(TargetType lhs, TargetType rhs)
		{
			// With int values 0 and 2, Less(0, 2) is true and Less(2, 0) is false.
			return (int)lhs < (int)rhs;
		}
		public override bool LessEqual(TargetType lhs, TargetType rhs)
		{
			return (int)lhs <= (int)rhs;
		}
	}
}
