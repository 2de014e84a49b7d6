/*
 * Compares TargetFaction values for ICompareValue. Equality uses == and !=, while Greater,
 * GreaterEqual, Less and LessEqual compare the int casts of both arguments, so renumbering the
 * enum members changes their results.
 */
using System.Collections.Generic;using UnityEngine;
namespace behaviac
{
	public class CompareValue_TargetFaction : ICompareValue<TargetFaction>
	{
		public CompareValue_TargetFaction() {
		}

		public override bool Equal(TargetFaction lhs, TargetFaction rhs)
		{
			return lhs == rhs;
		}
		public override bool NotEqual(TargetFaction lhs, TargetFaction rhs)
		{
			return lhs != rhs;
		}
		public override bool Greater(TargetFaction lhs, TargetFaction rhs)
		{
			return (int)lhs > (int)rhs;
		}
		public override bool GreaterEqual(TargetFaction lhs, TargetFaction rhs)
		{
			return (int)lhs >= (int)rhs;
		}
		public override bool Less(TargetFaction lhs, TargetFaction rhs)
		{
			return (int)lhs < (int)rhs;
		}
		/// <summary>
		/// Both Less and LessEqual on equal values return true only here, since this test is
		/// inclusive.
		/// </summary>
		public override bool LessEqual(TargetFaction lhs, TargetFaction rhs)
		{
			return (int)lhs <= (int)rhs;
		}
	}
}
