/*
 * Gives PlayerAction the ICompareValue operations: equality is tested directly, and values are
 * ranked by casting both sides to int, so Greater and Less depend only on the enum's underlying
 * numbers.
 */
using System.Collections.Generic;using UnityEngine;
namespace behaviac
{
	public class CompareValue_PlayerAction : ICompareValue<PlayerAction>
	{
		public CompareValue_PlayerAction() {
		}

		public override bool Equal(PlayerAction lhs, PlayerAction rhs)
		{
			return lhs == rhs;
		}
		public override bool NotEqual(PlayerAction lhs, PlayerAction rhs)
		{
			return lhs != rhs;
		}
		public override bool Greater(PlayerAction lhs, PlayerAction rhs)
		{
			return (int)lhs > (int)rhs;
		}
		/// <summary>
		/// When both operands have the same int value, Greater returns false but GreaterEqual
		/// returns true.
		/// </summary>
		public override bool GreaterEqual(PlayerAction lhs, PlayerAction rhs)
		{
			return (int)lhs >= (int)rhs;
		}
		public override bool Less(PlayerAction lhs, PlayerAction rhs)
		{
			return (int)lhs < (int)rhs;
		}
		public override bool LessEqual(PlayerAction lhs, PlayerAction rhs)
		{
			return (int)lhs <= (int)rhs;
		}
	}
}
