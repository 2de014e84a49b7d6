/*
 * Supplies ICompareValue comparisons for FaceToType: Equal and NotEqual use the enum's own
 * operators, and the four ordering tests cast both operands to int, so the order follows the
 * members' numeric values.
 */
using System.Collections.Generic;using UnityEngine;
namespace behaviac
{
	public class CompareValue_FaceToType : ICompareValue<FaceToType>
	{
		public CompareValue_FaceToType() {
		}

		public override bool Equal(FaceToType lhs, FaceToType rhs)
		{
			return lhs == rhs;
		}
		public override bool NotEqual(FaceToType lhs, FaceToType rhs)
		{
			return lhs != rhs;
		}
		public override bool Greater(FaceToType lhs, FaceToType rhs)
		{
			// An operand whose int value is 3 counts as greater than one whose int value is 1,
			// whatever the members are called.
			return (int)lhs > (int)rhs;
		}
		public override bool GreaterEqual(FaceToType lhs, FaceToType rhs)
		{
			return (int)lhs >= (int)rhs;
		}
		public override bool Less(FaceToType lhs, FaceToType rhs)
		{
			return (int)lhs < (int)rhs;
		}
		public override bool LessEqual(FaceToType lhs, FaceToType rhs)
		{
			return (int)lhs <= (int)rhs;
		}
	}
}
