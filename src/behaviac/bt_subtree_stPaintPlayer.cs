/*
 * Builds two behavior trees into caller-supplied BehaviorTree objects. The first, stPaintPlayer,
 * is an IfElse: its condition child decides which of two referenced behaviors runs. The second,
 * stRandomMovePaint, is a probability selector. It draws from AIPlayer::Random() to pick one of
 * three weight decorators, and each decorator wraps a Fire action that calls
 * LocateToFactionTileWithAction. In both builders each node is added to its parent before the
 * parent ORs in that node's HasEvents flag, so the root ends up reporting events if any node below
 * it has them.
 */
namespace behaviac
{
	public static class bt_subtree_stPaintPlayer
	{
		/// <summary>
		/// Assembles the tree registered as "subtree/stPaintPlayer", the name that
		/// stRetrieveEnemy's ReferencedBehavior loads. Under IfElse rules, the first child is the
		/// condition, the second runs when it succeeds, and the third runs when it fails.
		/// </summary>
		public static bool build_behavior_tree(behaviac.BehaviorTree bt) {
			bt.SetClassNameString("BehaviorTree");
			bt.SetId(-1);
			bt.SetName("subtree/stPaintPlayer");
			bt.IsFSM = (bool)false;
			// node5 is the tree's only direct child, so the IfElse result is the result of the
			// whole tree.
			behaviac.IfElse node5 = new behaviac.IfElse();
			node5.SetClassNameString("IfElse");
			node5.SetId(5);
				bt.AddChild(node5);
					behaviac.Condition_bt_subtree_stPaintPlayer_node8 node8 = new behaviac.Condition_bt_subtree_stPaintPlayer_node8();
						node8.SetClassNameString("Condition");
						node8.SetId(8);
						// The children are added in the order condition, then-branch, else-branch.
						// IfElse assigns roles by position, so reordering these calls changes the
						// logic.
						node5.AddChild(node8);
						node5.SetHasEvents(node5.HasEvents() | node8.HasEvents());
					behaviac.ReferencedBehavior_bt_subtree_stPaintPlayer_node9 node9 = new behaviac.ReferencedBehavior_bt_subtree_stPaintPlayer_node9();
						node9.SetClassNameString("ReferencedBehavior");
						node9.SetId(9);
						node5.AddChild(node9);
						node5.SetHasEvents(node5.HasEvents() | node9.HasEvents());
					behaviac.ReferencedBehavior_bt_subtree_stPaintPlayer_node0 node0 = new behaviac.ReferencedBehavior_bt_subtree_stPaintPlayer_node0();
						node0.SetClassNameString("ReferencedBehavior");
						node0.SetId(0);
						node5.AddChild(node0);
						node5.SetHasEvents(node5.HasEvents() | node0.HasEvents());
				// This is done after all three children have folded their flags into node5, so bt
				// sees the combined value.
				bt.SetHasEvents(bt.HasEvents() | node5.HasEvents());
			// Always returns true. No step here checks whether a child was built correctly.
			return true;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class SelectorProbability_bt_subtree_stRandomMovePaint_node0 : behaviac.SelectorProbability
	{
			/// <summary>
			/// The constructor parses the method string right away, so a freshly made node already
			/// has m_method set before build_behavior_tree runs.
			/// </summary>
			public SelectorProbability_bt_subtree_stRandomMovePaint_node0() {
				this.Initialize("Self.AIPlayer::Random()");
			}
			public void Initialize(string method) {
				// Stores the parsed AIPlayer::Random() call in m_method. The selector uses this
				// value to choose among its weighted children.
				m_method = behaviac.AgentMeta.ParseMethod(method);
			}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class DecoratorWeight_bt_subtree_stRandomMovePaint_node1 : behaviac.DecoratorWeight
	{
			/// <summary>
			/// With m_bDecorateWhenChildEnds false, this decorator only contributes its weight and
			/// takes no action when its child finishes.
			/// </summary>
			public DecoratorWeight_bt_subtree_stRandomMovePaint_node1() {
				this.m_bDecorateWhenChildEnds = false;
			}
		/// <summary>
		/// A weight of 0 gives this branch no share. With the sibling weights 0, 0 and 4 the total
		/// is 4, so the third branch (node5, then node6) receives all of it.
		/// </summary>
		protected override int GetWeight(behaviac.Agent pAgent)
		{
			return 0;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class Action_bt_subtree_stRandomMovePaint_node4 : behaviac.Action
	{
		private int method_p0;
		private int method_p1;
		private behaviac.PlayerAction method_p2;
		private behaviac.TargetFaction method_p3;
			/// <summary>
			/// All three actions in this tree (node4, node2 and node6) pass the same arguments: 1,
			/// 5, Fire and OtherSideAndEmptySide. Whichever branch the selector picks, the call is
			/// therefore identical.
			/// </summary>
			public Action_bt_subtree_stRandomMovePaint_node4() {
				this.m_resultOption = EBTStatus.BT_INVALID;
				this.method_p0 = (int)1;
				this.method_p1 = (int)5;
				this.method_p2 = (behaviac.PlayerAction)behaviac.PlayerAction.Fire;
				this.method_p3 = (behaviac.TargetFaction)behaviac.TargetFaction.OtherSideAndEmptySide;
			}
		protected override EBTStatus update_impl(behaviac.Agent pAgent, EBTStatus childStatus)
		{
			// The method's status is returned unchanged, so the chosen branch can keep running
			// across ticks until the method reports an end.
			EBTStatus result_ = (EBTStatus)((AIPlayer)pAgent).LocateToFactionTileWithAction((int)method_p0, (int)method_p1, (behaviac.PlayerAction)method_p2, (behaviac.TargetFaction)method_p3);
			return result_;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class DecoratorWeight_bt_subtree_stRandomMovePaint_node3 : behaviac.DecoratorWeight
	{
			public DecoratorWeight_bt_subtree_stRandomMovePaint_node3() {
				this.m_bDecorateWhenChildEnds = false;
			}
		protected override int GetWeight(behaviac.Agent pAgent)
		{
			return 0;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class Action_bt_subtree_stRandomMovePaint_node2 : behaviac.Action
	{
		private int method_p0;
		private int method_p1;
		private behaviac.PlayerAction method_p2;
		private behaviac.TargetFaction method_p3;
			public Action_bt_subtree_stRandomMovePaint_node2() {
				this.m_resultOption = EBTStatus.BT_INVALID;
				this.method_p0 = (int)1;
				this.method_p1 = (int)5;
				this.method_p2 = (behaviac.PlayerAction)behaviac.PlayerAction.Fire;
				this.method_p3 = (behaviac.TargetFaction)behaviac.TargetFaction.OtherSideAndEmptySide;
			}
		protected override EBTStatus update_impl(behaviac.Agent pAgent, EBTStatus childStatus)
		{
			EBTStatus result_ = (EBTStatus)((AIPlayer)pAgent).LocateToFactionTileWithAction((int)method_p0, (int)method_p1, (behaviac.PlayerAction)method_p2, (behaviac.TargetFaction)method_p3);
			return result_;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class DecoratorWeight_bt_subtree_stRandomMovePaint_node5 : behaviac.DecoratorWeight
	{
			public DecoratorWeight_bt_subtree_stRandomMovePaint_node5() {
				this.m_bDecorateWhenChildEnds = false;
			}
		protected override int GetWeight(behaviac.Agent pAgent)
		{
			// Weight 4 is the only nonzero weight among this selector's children, so this branch
			// is picked whenever the selector picks any branch.
			return 4;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class Action_bt_subtree_stRandomMovePaint_node6 : behaviac.Action
	{
		private int method_p0;
		private int method_p1;
		private behaviac.PlayerAction method_p2;
		private behaviac.TargetFaction method_p3;
			public Action_bt_subtree_stRandomMovePaint_node6() {
				this.m_resultOption = EBTStatus.BT_INVALID;
				this.method_p0 = (int)1;
				this.method_p1 = (int)5;
				this.method_p2 = (behaviac.PlayerAction)behaviac.PlayerAction.Fire;
				this.method_p3 = (behaviac.TargetFaction)behaviac.TargetFaction.OtherSideAndEmptySide;
			}
		protected override EBTStatus update_impl(behaviac.Agent pAgent, EBTStatus childStatus)
		{
			EBTStatus result_ = (EBTStatus)((AIPlayer)pAgent).LocateToFactionTileWithAction((int)method_p0, (int)method_p1, (behaviac.PlayerAction)method_p2, (behaviac.TargetFaction)method_p3);
			return result_;
		}
	}

	public static class bt_subtree_stRandomMovePaint
	{
		/// <summary>
		/// Assembles "subtree/stRandomMovePaint": one probability selector with three weight
		/// decorators, each wrapping one Fire action.
		/// </summary>
		public static bool build_behavior_tree(behaviac.BehaviorTree bt) {
			bt.SetClassNameString("BehaviorTree");
			bt.SetId(-1);
			bt.SetName("subtree/stRandomMovePaint");
			bt.IsFSM = (bool)false;
				behaviac.SelectorProbability_bt_subtree_stRandomMovePaint_node0 node0 = new behaviac.SelectorProbability_bt_subtree_stRandomMovePaint_node0();
				node0.SetClassNameString("SelectorProbability");
				node0.SetId(0);
					// Parses the same method string again, replacing the m_method value the
					// constructor already set.
					node0.Initialize("Self.AIPlayer::Random()");
				bt.AddChild(node0);
					behaviac.DecoratorWeight_bt_subtree_stRandomMovePaint_node1 node1 = new behaviac.DecoratorWeight_bt_subtree_stRandomMovePaint_node1();
						node1.SetClassNameString("DecoratorWeight");
						node1.SetId(1);
						node0.AddChild(node1);
							behaviac.Action_bt_subtree_stRandomMovePaint_node4 node4 = new behaviac.Action_bt_subtree_stRandomMovePaint_node4();
								node4.SetClassNameString("Action");
								node4.SetId(4);
								node1.AddChild(node4);
								// node1 takes node4's flag before node0 reads node1's. Doing the
								// parent fold first would drop node4's events from the totals
								// above it.
								node1.SetHasEvents(node1.HasEvents() | node4.HasEvents());
						node0.SetHasEvents(node0.HasEvents() | node1.HasEvents());
					behaviac.DecoratorWeight_bt_subtree_stRandomMovePaint_node3 node3 = new behaviac.DecoratorWeight_bt_subtree_stRandomMovePaint_node3();
						node3.SetClassNameString("DecoratorWeight");
						node3.SetId(3);
						node0.AddChild(node3);
							behaviac.Action_bt_subtree_stRandomMovePaint_node2 node2 = new behaviac.Action_bt_subtree_stRandomMovePaint_node2();
								node2.SetClassNameString("Action");
								node2.SetId(2);
								node3.AddChild(node2);
								node3.SetHasEvents(node3.HasEvents() | node2.HasEvents());
						node0.SetHasEvents(node0.HasEvents() | node3.HasEvents());
					behaviac.DecoratorWeight_bt_subtree_stRandomMovePaint_node5 node5 = new behaviac.DecoratorWeight_bt_subtree_stRandomMovePaint_node5();
						node5.SetClassNameString("DecoratorWeight");
						node5.SetId(5);
						node0.AddChild(node5);
							behaviac.Action_bt_subtree_stRandomMovePaint_node6 node6 = new behaviac.Action_bt_subtree_stRandomMovePaint_node6();
								node6.SetClassNameString("Action");
								node6.SetId(6);
								node5.AddChild(node6);
								node5.SetHasEvents(node5.HasEvents() | node6.HasEvents());
						node0.SetHasEvents(node0.HasEvents() | node5.HasEvents());
				// bt's flag is folded last, after node0 has collected the flags of all three
				// branches.
				bt.SetHasEvents(bt.HasEvents() | node0.HasEvents());
			return true;
		}
	}
}
