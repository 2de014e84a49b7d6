/*
 * Builds "subtree/stRetrieveEnemy" as an IfElse. If an enemy is within a fixed range of 13, a
 * Sequence turns the player toward it and then runs the stPaintPlayer subtree. Otherwise the
 * stCheckArea subtree runs. Both subtrees are loaded through the Workspace when their
 * ReferencedBehavior nodes are constructed.
 */
namespace behaviac
{
	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class Condition_bt_subtree_stRetrieveEnemy_node1 : behaviac.Condition
	{
		/// <summary>
		/// The range is fixed at 13 when the node is built, unlike the NewNoneStopRunning
		/// conditions, which read SearchEnemyRange.
		/// </summary>
		private int opl_p0;
			public Condition_bt_subtree_stRetrieveEnemy_node1() {
				this.opl_p0 = (int)13;
			}
		protected override EBTStatus update_impl(behaviac.Agent pAgent, EBTStatus childStatus)
		{
			// The node succeeds exactly when IsEnemyAround(13) returns true, and that result picks
			// the IfElse branch.
			bool result_ = ((AIPlayer)pAgent).IsEnemyAround((int)opl_p0);
			const bool opr_p2 = (bool)true;
			bool opl_p2 = (bool)result_;
			bool result = (bool)((bool)opl_p2 == (bool)opr_p2);
			return result ? EBTStatus.BT_SUCCESS : EBTStatus.BT_FAILURE;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class Action_bt_subtree_stRetrieveEnemy_node3 : behaviac.Action
	{
		private behaviac.FaceToType method_p0;
		private int method_p1;
			public Action_bt_subtree_stRetrieveEnemy_node3() {
				this.m_resultOption = EBTStatus.BT_SUCCESS;
				// Turns the player toward a nearby enemy using the fixed value 5. The node always
				// reports success, so the Sequence always moves on to node4.
				this.method_p0 = (behaviac.FaceToType)behaviac.FaceToType.EnemyNearby;
				this.method_p1 = (int)5;
			}
		protected override EBTStatus update_impl(behaviac.Agent pAgent, EBTStatus childStatus)
		{
			((AIPlayer)pAgent).FaceTo((behaviac.FaceToType)method_p0, (int)method_p1);
			return EBTStatus.BT_SUCCESS;
		}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class ReferencedBehavior_bt_subtree_stRetrieveEnemy_node4 : behaviac.ReferencedBehavior
	{
			/// <summary>
			/// Loads the referenced tree when the node is built, so that tree's HasEvents value can
			/// be merged into this node's flag before the parent reads it.
			/// </summary>
			public ReferencedBehavior_bt_subtree_stRetrieveEnemy_node4() {
				// Passing null works because the override below ignores its agent argument and
				// returns a constant path.
				string referencedBT = this.GetReferencedTree(null);
				if (!string.IsNullOrEmpty(referencedBT))
				{
					behaviac.BehaviorTree bt = behaviac.Workspace.Instance.LoadBehaviorTree(referencedBT);
					// If the load returns null, the flag is left unchanged and construction still
					// completes.
					if (bt != null)
					{
						this.m_bHasEvents |= bt.HasEvents();
					}
				}
			}
			/// <summary>
			/// Returns "subtree/stPaintPlayer", the same name that bt_subtree_stPaintPlayer gives
			/// its tree.
			/// </summary>
			public override string GetReferencedTree(behaviac.Agent pAgent) {
				return "subtree/stPaintPlayer";
			}
	}

	[behaviac.GeneratedTypeMetaInfoAttribute]
	internal class ReferencedBehavior_bt_subtree_stRetrieveEnemy_node5 : behaviac.ReferencedBehavior
	{
			public ReferencedBehavior_bt_subtree_stRetrieveEnemy_node5() {
				string referencedBT = this.GetReferencedTree(null);
				if (!string.IsNullOrEmpty(referencedBT))
				{
					behaviac.BehaviorTree bt = behaviac.Workspace.Instance.LoadBehaviorTree(referencedBT);
					if (bt != null)
					{
						this.m_bHasEvents |= bt.HasEvents();
					}
				}
			}
			/// <summary>
			/// Returns "subtree/stCheckArea", which is loaded in the same way as node4.
			/// </summary>
			public override string GetReferencedTree(behaviac.Agent pAgent) {
				return "subtree/stCheckArea";
			}
	}

	public static class bt_subtree_stRetrieveEnemy
	{
		public static bool build_behavior_tree(behaviac.BehaviorTree bt) {
			bt.SetClassNameString("BehaviorTree");
			bt.SetId(-1);
			bt.SetName("subtree/stRetrieveEnemy");
			bt.IsFSM = (bool)false;
			behaviac.IfElse node0 = new behaviac.IfElse();
			node0.SetClassNameString("IfElse");
			node0.SetId(0);
				bt.AddChild(node0);
					behaviac.Condition_bt_subtree_stRetrieveEnemy_node1 node1 = new behaviac.Condition_bt_subtree_stRetrieveEnemy_node1();
						node1.SetClassNameString("Condition");
						node1.SetId(1);
						node0.AddChild(node1);
						node0.SetHasEvents(node0.HasEvents() | node1.HasEvents());
					// In the Sequence, node3 always succeeds, so the result of the Sequence is the
					// result of the stPaintPlayer subtree.
					behaviac.Sequence node2 = new behaviac.Sequence();
						node2.SetClassNameString("Sequence");
						node2.SetId(2);
						node0.AddChild(node2);
							behaviac.Action_bt_subtree_stRetrieveEnemy_node3 node3 = new behaviac.Action_bt_subtree_stRetrieveEnemy_node3();
								node3.SetClassNameString("Action");
								node3.SetId(3);
								node2.AddChild(node3);
								node2.SetHasEvents(node2.HasEvents() | node3.HasEvents());
							behaviac.ReferencedBehavior_bt_subtree_stRetrieveEnemy_node4 node4 = new behaviac.ReferencedBehavior_bt_subtree_stRetrieveEnemy_node4();
								node4.SetClassNameString("ReferencedBehavior");
								node4.SetId(4);
								node2.AddChild(node4);
								node2.SetHasEvents(node2.HasEvents() | node4.HasEvents());
						node0.SetHasEvents(node0.HasEvents() | node2.HasEvents());
					// Added third, so it becomes the else branch and runs when no enemy is within
					// range 13.
					behaviac.ReferencedBehavior_bt_subtree_stRetrieveEnemy_node5 node5 = new behaviac.ReferencedBehavior_bt_subtree_stRetrieveEnemy_node5();
						node5.SetClassNameString("ReferencedBehavior");
						node5.SetId(5);
						node0.AddChild(node5);
						node0.SetHasEvents(node0.HasEvents() | node5.HasEvents());
				bt.SetHasEvents(bt.HasEvents() | node0.HasEvents());
			return true;
		}
	}
}
