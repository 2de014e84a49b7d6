/*
 * Builds "subtree/stRandomSneak", a probability selector that uses AIPlayer::Random() to pick one
 * of three weighted Sneak moves. Each move calls LocateToFactionTileWithAction. The first two
 * target tiles on the player's own side or empty tiles, and the last targets the other side or
 * empty tiles. Weights 1, 1 and 10 make the last branch the usual choice. As in the other
 * builders, each child's HasEvents flag is folded into its parent before the parent's flag moves
 * up.
 */
namespace behaviac
{
	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class SelectorProbability_bt_subtree_stRandomSneak_node0 : behaviac.SelectorProbability
	{
			/// <summary>
			/// Parses the Random() method string at construction time, so the selector has its
			/// random source even before Initialize is called again.
			/// </summary>
			public SelectorProbability_bt_subtree_stRandomSneak_node0() {
				this.Initialize("Self.AIPlayer::Random()");
			}
			public void Initialize(string method) {
				m_method = behaviac.AgentMeta.ParseMethod(method);
			}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class DecoratorWeight_bt_subtree_stRandomSneak_node1 : behaviac.DecoratorWeight
	{
			public DecoratorWeight_bt_subtree_stRandomSneak_node1() {
				this.m_bDecorateWhenChildEnds = false;
			}
		/// <summary>
		/// Weight 1 out of a total of 1 + 1 + 10 = 12, so this branch is picked about 1 time in 12
		/// (about 8%).
		/// </summary>
		protected override int GetWeight(behaviac.Agent pAgent)
		{
			return 1;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class Action_bt_subtree_stRandomSneak_node4 : behaviac.Action
	{
		private int method_p0;
		private int method_p1;
		private behaviac.PlayerAction method_p2;
		private behaviac.TargetFaction method_p3;
			/// <summary>
			/// Passes 10 and 15 as the two int arguments, with Sneak toward MySideAndEmptySide
			/// tiles.
			/// </summary>
			public Action_bt_subtree_stRandomSneak_node4() {
				this.m_resultOption = EBTStatus.BT_INVALID;
				this.method_p0 = (int)10;
				this.method_p1 = (int)15;
				this.method_p2 = (behaviac.PlayerAction)behaviac.PlayerAction.Sneak;
				this.method_p3 = (behaviac.TargetFaction)behaviac.TargetFaction.MySideAndEmptySide;
			}
		protected override EBTStatus update_impl(behaviac.Agent pAgent, EBTStatus childStatus)
		{
			// The method's status is returned unchanged, so this node runs for as long as the
			// method reports running.
			EBTStatus result_ = (EBTStatus)((AIPlayer)pAgent).LocateToFactionTileWithAction((int)method_p0, (int)method_p1, (behaviac.PlayerAction)method_p2, (behaviac.TargetFaction)method_p3);
			return result_;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class DecoratorWeight_bt_subtree_stRandomSneak_node3 : behaviac.DecoratorWeight
	{
			public DecoratorWeight_bt_subtree_stRandomSneak_node3() {
				this.m_bDecorateWhenChildEnds = false;
			}
		protected override int GetWeight(behaviac.Agent pAgent)
		{
			// Also 1 out of 12, the same share as node1.
			return 1;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class Action_bt_subtree_stRandomSneak_node2 : behaviac.Action
	{
		private int method_p0;
		private int method_p1;
		private behaviac.PlayerAction method_p2;
		private behaviac.TargetFaction method_p3;
			/// <summary>
			/// Uses 3 and 10 as the int arguments, with Sneak toward MySideAndEmptySide tiles.
			/// </summary>
			public Action_bt_subtree_stRandomSneak_node2() {
				this.m_resultOption = EBTStatus.BT_INVALID;
				this.method_p0 = (int)3;
				this.method_p1 = (int)10;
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
	internal class DecoratorWeight_bt_subtree_stRandomSneak_node5 : behaviac.DecoratorWeight
	{
			public DecoratorWeight_bt_subtree_stRandomSneak_node5() {
				this.m_bDecorateWhenChildEnds = false;
			}
		protected override int GetWeight(behaviac.Agent pAgent)
		{
			// Weight 10 out of 12 gives this branch about 83% of the picks.
			return 10;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class Action_bt_subtree_stRandomSneak_node6 : behaviac.Action
	{
		private int method_p0;
		private int method_p1;
		private behaviac.PlayerAction method_p2;
		private behaviac.TargetFaction method_p3;
			/// <summary>
			/// The only branch here that sneaks toward OtherSideAndEmptySide tiles, using 1 and 3
			/// as the int arguments.
			/// </summary>
			public Action_bt_subtree_stRandomSneak_node6() {
				this.m_resultOption = EBTStatus.BT_INVALID;
				this.method_p0 = (int)1;
				this.method_p1 = (int)3;
				this.method_p2 = (behaviac.PlayerAction)behaviac.PlayerAction.Sneak;
				this.method_p3 = (behaviac.TargetFaction)behaviac.TargetFaction.OtherSideAndEmptySide;
			}
		protected override EBTStatus update_impl(behaviac.Agent pAgent, EBTStatus childStatus)
		{
			EBTStatus result_ = (EBTStatus)((AIPlayer)pAgent).LocateToFactionTileWithAction((int)method_p0, (int)method_p1, (behaviac.PlayerAction)method_p2, (behaviac.TargetFaction)method_p3);
			return result_;
		}
	}

	public static class bt_subtree_stRandomSneak
	{
		/// <summary>
		/// Wires node0 as the root selector, with three weight decorators (node1, node3 and node5),
		/// each holding one Sneak action.
		/// </summary>
		public static bool build_behavior_tree(behaviac.BehaviorTree bt) {
			bt.SetClassNameString("BehaviorTree");
			bt.SetId(-1);
			bt.SetName("subtree/stRandomSneak");
			bt.IsFSM = (bool)false;
				behaviac.SelectorProbability_bt_subtree_stRandomSneak_node0 node0 = new behaviac.SelectorProbability_bt_subtree_stRandomSneak_node0();
				node0.SetClassNameString("SelectorProbability");
				node0.SetId(0);
					// Re-parses the same method string, replacing the value set in the
					// constructor.
					node0.Initialize("Self.AIPlayer::Random()");
				bt.AddChild(node0);
					behaviac.DecoratorWeight_bt_subtree_stRandomSneak_node1 node1 = new behaviac.DecoratorWeight_bt_subtree_stRandomSneak_node1();
						node1.SetClassNameString("DecoratorWeight");
						node1.SetId(1);
						node0.AddChild(node1);
							behaviac.Action_bt_subtree_stRandomSneak_node4 node4 = new behaviac.Action_bt_subtree_stRandomSneak_node4();
								node4.SetClassNameString("Action");
								node4.SetId(4);
								node1.AddChild(node4);
								node1.SetHasEvents(node1.HasEvents() | node4.HasEvents());
						// node0 reads node1's flag only after node1 has taken node4's, so events
						// deep in a branch still reach the root.
						node0.SetHasEvents(node0.HasEvents() | node1.HasEvents());
					behaviac.DecoratorWeight_bt_subtree_stRandomSneak_node3 node3 = new behaviac.DecoratorWeight_bt_subtree_stRandomSneak_node3();
						node3.SetClassNameString("DecoratorWeight");
						node3.SetId(3);
						node0.AddChild(node3);
							behaviac.Action_bt_subtree_stRandomSneak_node2 node2 = new behaviac.Action_bt_subtree_stRandomSneak_node2();
								node2.SetClassNameString("Action");
								node2.SetId(2);
								node3.AddChild(node2);
								node3.SetHasEvents(node3.HasEvents() | node2.HasEvents());
						node0.SetHasEvents(node0.HasEvents() | node3.HasEvents());
					behaviac.DecoratorWeight_bt_subtree_stRandomSneak_node5 node5 = new behaviac.DecoratorWeight_bt_subtree_stRandomSneak_node5();
						node5.SetClassNameString("DecoratorWeight");
						node5.SetId(5);
						node0.AddChild(node5);
							behaviac.Action_bt_subtree_stRandomSneak_node6 node6 = new behaviac.Action_bt_subtree_stRandomSneak_node6();
								node6.SetClassNameString("Action");
								node6.SetId(6);
								node5.AddChild(node6);
								node5.SetHasEvents(node5.HasEvents() | node6.HasEvents());
						node0.SetHasEvents(node0.HasEvents() | node5.HasEvents());
				// Folds the selector's combined flag into the tree last, once every branch is
				// attached.
				bt.SetHasEvents(bt.HasEvents() | node0.HasEvents());
			return true;
		}
	}
}
