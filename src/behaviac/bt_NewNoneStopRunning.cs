/*
 * Defines the individual node classes used by the NewNoneStopRunning behavior tree, each
 * overriding the one hook its behaviac base node calls on a tick. The hooks read the agent as an
 * AIPlayer, so the tree must run on an AIPlayer agent. The conditions turn AIPlayer queries into
 * success or failure: dead, stopped, a random draw, an enemy nearby, the bullet fraction, and
 * standing on its own faction. The actions reset the player, turn it, or move it with Sneak or
 * Fire. Three wait nodes pause for 30, 1 and 10 frames.
 */
namespace behaviac
{
	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class DecoratorLoop_bt_NewNoneStopRunning_node10 : behaviac.DecoratorLoop
	{
			/// <summary>
			/// Setting m_bDecorateWhenChildEnds makes the loop advance only when its child
			/// finishes. Leaving m_bDoneWithinFrame false keeps the loop from running its
			/// iterations back to back inside a single frame.
			/// </summary>
			public DecoratorLoop_bt_NewNoneStopRunning_node10() {
				this.m_bDecorateWhenChildEnds = true;
				this.m_bDoneWithinFrame = false;
			}
		/// <summary>
		/// Returns -1 as the loop count, which the behaviac loop decorator takes as no count limit,
		/// so the loop itself never stops the child from repeating.
		/// </summary>
		protected override int GetCount(behaviac.Agent pAgent)
		{
			return -1;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class Condition_bt_NewNoneStopRunning_node2 : behaviac.Condition
	{
			public Condition_bt_NewNoneStopRunning_node2() {
			}
		/// <summary>
		/// Compares IsDead() with the constant true, so the node succeeds exactly when IsDead()
		/// returns true and fails otherwise. It never returns running.
		/// </summary>
		protected override EBTStatus update_impl(behaviac.Agent pAgent, EBTStatus childStatus)
		{
			bool result_ = ((AIPlayer)pAgent).IsDead();
			const bool opr_p1 = (bool)true;
			bool opl_p1 = (bool)result_;
			bool result = (bool)((bool)opl_p1 == (bool)opr_p1);
			return result ? EBTStatus.BT_SUCCESS : EBTStatus.BT_FAILURE;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class Action_bt_NewNoneStopRunning_node0 : behaviac.Action
	{
			/// <summary>
			/// m_resultOption is set to BT_SUCCESS to match update_impl, which returns success
			/// whatever Reset does.
			/// </summary>
			public Action_bt_NewNoneStopRunning_node0() {
				this.m_resultOption = EBTStatus.BT_SUCCESS;
			}
		protected override EBTStatus update_impl(behaviac.Agent pAgent, EBTStatus childStatus)
		{
			((AIPlayer)pAgent).Reset();
			return EBTStatus.BT_SUCCESS;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class WaitFrames_bt_NewNoneStopRunning_node18 : behaviac.WaitFrames
	{
			public WaitFrames_bt_NewNoneStopRunning_node18() {
			}
		/// <summary>
		/// Holds the node for 30 frames before it completes.
		/// </summary>
		protected override int GetFrames(behaviac.Agent pAgent)
		{
			return 30;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class WaitFrames_bt_NewNoneStopRunning_node4 : behaviac.WaitFrames
	{
			public WaitFrames_bt_NewNoneStopRunning_node4() {
			}
		/// <summary>
		/// Waits a single frame, which defers what follows to the next frame.
		/// </summary>
		protected override int GetFrames(behaviac.Agent pAgent)
		{
			return 1;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class Condition_bt_NewNoneStopRunning_node6 : behaviac.Condition
	{
			public Condition_bt_NewNoneStopRunning_node6() {
			}
		/// <summary>
		/// Succeeds exactly when IsStoped() returns true, using the same compare-with-true pattern
		/// as the IsDead condition.
		/// </summary>
		protected override EBTStatus update_impl(behaviac.Agent pAgent, EBTStatus childStatus)
		{
			bool result_ = ((AIPlayer)pAgent).IsStoped();
			const bool opr_p1 = (bool)true;
			bool opl_p1 = (bool)result_;
			bool result = (bool)((bool)opl_p1 == (bool)opr_p1);
			return result ? EBTStatus.BT_SUCCESS : EBTStatus.BT_FAILURE;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class Condition_bt_NewNoneStopRunning_node9 : behaviac.Condition
	{
			public Condition_bt_NewNoneStopRunning_node9() {
			}
		/// <summary>
		/// Succeeds when the agent's Random() value is strictly greater than 0.4. For example, 0.55
		/// succeeds, while 0.4 itself and 0.3 both fail.
		/// </summary>
		protected override EBTStatus update_impl(behaviac.Agent pAgent, EBTStatus childStatus)
		{
			float result_ = ((AIPlayer)pAgent).Random();
			const float opr_p1 = (float)0.4f;
			float opl_p1 = (float)result_;
			bool result = (bool)((float)opl_p1 > (float)opr_p1);
			return result ? EBTStatus.BT_SUCCESS : EBTStatus.BT_FAILURE;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class Condition_bt_NewNoneStopRunning_node22 : behaviac.Condition
	{
			public Condition_bt_NewNoneStopRunning_node22() {
			}
		protected override EBTStatus update_impl(behaviac.Agent pAgent, EBTStatus childStatus)
		{
			// The property value is unboxed with an int cast, so SearchEnemyRange must hold a
			// boxed int. The range is read again on every tick, so changes to the property take
			// effect right away.
			bool result_ = ((AIPlayer)pAgent).IsEnemyAround((int)behaviac.AgentMetaVisitor.GetProperty(pAgent, "SearchEnemyRange"));
			const bool opr_p1 = (bool)true;
			bool opl_p1 = (bool)result_;
			bool result = (bool)((bool)opl_p1 == (bool)opr_p1);
			return result ? EBTStatus.BT_SUCCESS : EBTStatus.BT_FAILURE;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class Action_bt_NewNoneStopRunning_node13 : behaviac.Action
	{
		/// <summary>
		/// The facing mode is fixed to EnemyNearby when the node is built. The range is not stored
		/// in a field because it comes from SearchEnemyRange on each tick.
		/// </summary>
		private behaviac.FaceToType method_p0;
			public Action_bt_NewNoneStopRunning_node13() {
				this.m_resultOption = EBTStatus.BT_SUCCESS;
				this.method_p0 = (behaviac.FaceToType)behaviac.FaceToType.EnemyNearby;
			}
		protected override EBTStatus update_impl(behaviac.Agent pAgent, EBTStatus childStatus)
		{
			((AIPlayer)pAgent).FaceTo((behaviac.FaceToType)method_p0, (int)behaviac.AgentMetaVisitor.GetProperty(pAgent, "SearchEnemyRange"));
			return EBTStatus.BT_SUCCESS;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class Condition_bt_NewNoneStopRunning_node20 : behaviac.Condition
	{
			public Condition_bt_NewNoneStopRunning_node20() {
			}
		protected override EBTStatus update_impl(behaviac.Agent pAgent, EBTStatus childStatus)
		{
			// Succeeds when CheckBulletPercent() is strictly below 0.4. For example, 0.25 succeeds
			// and 0.4 fails.
			float result_ = ((AIPlayer)pAgent).CheckBulletPercent();
			const float opr_p1 = (float)0.4f;
			float opl_p1 = (float)result_;
			bool result = (bool)((float)opl_p1 < (float)opr_p1);
			return result ? EBTStatus.BT_SUCCESS : EBTStatus.BT_FAILURE;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class Action_bt_NewNoneStopRunning_node28 : behaviac.Action
	{
		/// <summary>
		/// These four fields hold the fixed arguments for LocateToFactionTileWithAction, in call
		/// order. Here they are 1, 3, Sneak and MySideAndEmptySide.
		/// </summary>
		private int method_p0;
		private int method_p1;
		private behaviac.PlayerAction method_p2;
		private behaviac.TargetFaction method_p3;
			public Action_bt_NewNoneStopRunning_node28() {
				// m_resultOption is left at BT_INVALID because update_impl passes the method's own
				// status through instead of forcing a fixed result.
				this.m_resultOption = EBTStatus.BT_INVALID;
				this.method_p0 = (int)1;
				this.method_p1 = (int)3;
				this.method_p2 = (behaviac.PlayerAction)behaviac.PlayerAction.Sneak;
				this.method_p3 = (behaviac.TargetFaction)behaviac.TargetFaction.MySideAndEmptySide;
			}
		protected override EBTStatus update_impl(behaviac.Agent pAgent, EBTStatus childStatus)
		{
			// Because the status from the AIPlayer method is returned unchanged, this node can
			// succeed, fail or keep running depending on what that method reports.
			EBTStatus result_ = (EBTStatus)((AIPlayer)pAgent).LocateToFactionTileWithAction((int)method_p0, (int)method_p1, (behaviac.PlayerAction)method_p2, (behaviac.TargetFaction)method_p3);
			return result_;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class Action_bt_NewNoneStopRunning_node34 : behaviac.Action
	{
		/// <summary>
		/// No method_p1 field exists because the second argument is read from the SearchEnemyRange
		/// property on each tick.
		/// </summary>
		private int method_p0;
		private behaviac.PlayerAction method_p2;
		private behaviac.TargetType method_p3;
			public Action_bt_NewNoneStopRunning_node34() {
				this.m_resultOption = EBTStatus.BT_INVALID;
				this.method_p0 = (int)1;
				this.method_p2 = (behaviac.PlayerAction)behaviac.PlayerAction.Fire;
				this.method_p3 = (behaviac.TargetType)behaviac.TargetType.EnemyNearBy;
			}
		protected override EBTStatus update_impl(behaviac.Agent pAgent, EBTStatus childStatus)
		{
			// The second argument is the unboxed SearchEnemyRange property, so that property must
			// hold a boxed int. The target is chosen by type (EnemyNearBy), not by faction.
			EBTStatus result_ = (EBTStatus)((AIPlayer)pAgent).LocateToTargetTileWithAction((int)method_p0, (int)behaviac.AgentMetaVisitor.GetProperty(pAgent, "SearchEnemyRange"), (behaviac.PlayerAction)method_p2, (behaviac.TargetType)method_p3);
			return result_;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class Condition_bt_NewNoneStopRunning_node15 : behaviac.Condition
	{
			public Condition_bt_NewNoneStopRunning_node15() {
			}
		protected override EBTStatus update_impl(behaviac.Agent pAgent, EBTStatus childStatus)
		{
			// Succeeds exactly when IsStandOnMyFaction() returns true.
			bool result_ = ((AIPlayer)pAgent).IsStandOnMyFaction();
			const bool opr_p1 = (bool)true;
			bool opl_p1 = (bool)result_;
			bool result = (bool)((bool)opl_p1 == (bool)opr_p1);
			return result ? EBTStatus.BT_SUCCESS : EBTStatus.BT_FAILURE;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class Action_bt_NewNoneStopRunning_node17 : behaviac.Action
	{
		private int method_p0;
		private int method_p1;
		private behaviac.PlayerAction method_p2;
		private behaviac.TargetFaction method_p3;
			/// <summary>
			/// Makes the same call as node28 but with 10 as the second argument and
			/// OtherSideAndEmptySide as the faction.
			/// </summary>
			public Action_bt_NewNoneStopRunning_node17() {
				this.m_resultOption = EBTStatus.BT_INVALID;
				this.method_p0 = (int)1;
				this.method_p1 = (int)10;
				this.method_p2 = (behaviac.PlayerAction)behaviac.PlayerAction.Sneak;
				this.method_p3 = (behaviac.TargetFaction)behaviac.TargetFaction.OtherSideAndEmptySide;
			}
		protected override EBTStatus update_impl(behaviac.Agent pAgent, EBTStatus childStatus)
		{
			EBTStatus result_ = (EBTStatus)((AIPlayer)pAgent).LocateToFactionTileWithAction((int)method_p0, (int)method_p1, (behaviac.PlayerAction)method_p2, (behaviac.TargetFaction)method_p3);
			return result_;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class Condition_bt_NewNoneStopRunning_node35 : behaviac.Condition
	{
			public Condition_bt_NewNoneStopRunning_node35() {
			}
		/// <summary>
		/// Performs the same bullet-fraction test as node20. It is a separate class because each
		/// tree node gets its own generated type.
		/// </summary>
		protected override EBTStatus update_impl(behaviac.Agent pAgent, EBTStatus childStatus)
		{
			float result_ = ((AIPlayer)pAgent).CheckBulletPercent();
			const float opr_p1 = (float)0.4f;
			float opl_p1 = (float)result_;
			bool result = (bool)((float)opl_p1 < (float)opr_p1);
			return result ? EBTStatus.BT_SUCCESS : EBTStatus.BT_FAILURE;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class Action_bt_NewNoneStopRunning_node43 : behaviac.Action
	{
		private int method_p0;
		private int method_p1;
		private behaviac.PlayerAction method_p2;
		private behaviac.TargetFaction method_p3;
			/// <summary>
			/// Uses the same arguments as node28: 1, 3, Sneak and MySideAndEmptySide.
			/// </summary>
			public Action_bt_NewNoneStopRunning_node43() {
				this.m_resultOption = EBTStatus.BT_INVALID;
				this.method_p0 = (int)1;
				this.method_p1 = (int)3;
				this.method_p2 = (behaviac.PlayerAction)behaviac.PlayerAction.Sneak;
				this.method_p3 = (behaviac.TargetFaction)behaviac.TargetFaction.MySideAndEmptySide;
			}
		protected override EBTStatus update_impl(behaviac.Agent pAgent, EBTStatus childStatus)
		{
			EBTStatus result_ = (EBTStatus)((AIPlayer)pAgent).LocateToFactionTileWithAction((int)method_p0, (int)method_p1, (behaviac.PlayerAction)method_p2, (behaviac.TargetFaction)method_p3);
			return result_;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class Action_bt_NewNoneStopRunning_node49 : behaviac.Action
	{
		private int method_p0;
		private int method_p1;
		private behaviac.PlayerAction method_p2;
		private behaviac.TargetFaction method_p3;
			/// <summary>
			/// Passes Fire with TargetFaction.All, so this call is not limited to one side's tiles.
			/// </summary>
			public Action_bt_NewNoneStopRunning_node49() {
				this.m_resultOption = EBTStatus.BT_INVALID;
				this.method_p0 = (int)1;
				this.method_p1 = (int)3;
				this.method_p2 = (behaviac.PlayerAction)behaviac.PlayerAction.Fire;
				this.method_p3 = (behaviac.TargetFaction)behaviac.TargetFaction.All;
			}
		protected override EBTStatus update_impl(behaviac.Agent pAgent, EBTStatus childStatus)
		{
			EBTStatus result_ = (EBTStatus)((AIPlayer)pAgent).LocateToFactionTileWithAction((int)method_p0, (int)method_p1, (behaviac.PlayerAction)method_p2, (behaviac.TargetFaction)method_p3);
			return result_;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class Action_bt_NewNoneStopRunning_node50 : behaviac.Action
	{
		private behaviac.FaceToType method_p0;
		private int method_p1;
			/// <summary>
			/// Unlike node13, this node uses the NotBlocked mode and a fixed 5 rather than the
			/// SearchEnemyRange property.
			/// </summary>
			public Action_bt_NewNoneStopRunning_node50() {
				this.m_resultOption = EBTStatus.BT_SUCCESS;
				this.method_p0 = (behaviac.FaceToType)behaviac.FaceToType.NotBlocked;
				this.method_p1 = (int)5;
			}
		protected override EBTStatus update_impl(behaviac.Agent pAgent, EBTStatus childStatus)
		{
			((AIPlayer)pAgent).FaceTo((behaviac.FaceToType)method_p0, (int)method_p1);
			return EBTStatus.BT_SUCCESS;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class Action_bt_NewNoneStopRunning_node51 : behaviac.Action
	{
			/// <summary>
			/// Does the same as node0: resets the player and always succeeds.
			/// </summary>
			public Action_bt_NewNoneStopRunning_node51() {
				this.m_resultOption = EBTStatus.BT_SUCCESS;
			}
		protected override EBTStatus update_impl(behaviac.Agent pAgent, EBTStatus childStatus)
		{
			((AIPlayer)pAgent).Reset();
			return EBTStatus.BT_SUCCESS;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class WaitFrames_bt_NewNoneStopRunning_node52 : behaviac.WaitFrames
	{
			public WaitFrames_bt_NewNoneStopRunning_node52() {
			}
		/// <summary>
		/// Holds the node for 10 frames before it completes.
		/// </summary>
		protected override int GetFrames(behaviac.Agent pAgent)
		{
			return 10;
		}
	}
}
