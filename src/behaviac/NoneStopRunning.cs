/*
 * Defines the node classes and the builder for the NoneStopRunning behavior tree.
 * build_behavior_tree wraps everything in a loop whose count is -1. Inside the loop, an IfElse
 * runs the stDead subtree when the agent reports IsDead(). Otherwise a sequence waits 10 frames,
 * then picks stRetrieveEnemy when IsStoped() is true and stBlocked when it is false. Each
 * referenced-behavior node loads its subtree in its constructor, and the builder ORs every child's
 * HasEvents flag up through its parents to the tree root.
 */
using System.Collections.Generic;using UnityEngine;
namespace behaviac
{
	[GeneratedTypeMetaInfoAttribute()]
	internal class DecoratorLoop_bt_NoneStopRunning_node10 : DecoratorLoop
	{
		public DecoratorLoop_bt_NoneStopRunning_node10() {
			// These two flags are read by the DecoratorLoop base; they govern when an iteration is
			// counted and whether the loop must finish within a single frame.
			m_bDecorateWhenChildEnds = true;
			m_bDoneWithinFrame = false;
		}

		/// <summary>
		/// A count of -1 asks the loop decorator to repeat its child without limit, which keeps
		/// this tree running continuously.
		/// </summary>
		protected override int GetCount(Agent pAgent) 
		{
			return -1;
		}

		}

	[GeneratedTypeMetaInfoAttribute()]
	internal class Condition_bt_NoneStopRunning_node2 : Condition
	{
		public Condition_bt_NoneStopRunning_node2() {
		}

		/// <summary>
		/// The agent must be an AIPlayer, or the cast throws. The node returns success when
		/// IsDead() is true and failure otherwise, which steers the enclosing IfElse.
		/// </summary>
		protected override EBTStatus update_impl(Agent pAgent, EBTStatus childStatus) 
		{
			bool opr1 = ((AIPlayer)(pAgent)).IsDead();
			bool opr2 = true;
			bool result = (opr1 == opr2);
			return  result ?  EBTStatus.BT_SUCCESS : EBTStatus.BT_FAILURE;
		}

		}

	[GeneratedTypeMetaInfoAttribute()]
	internal class ReferencedBehavior_bt_NoneStopRunning_node0 : ReferencedBehavior
	{
		public ReferencedBehavior_bt_NoneStopRunning_node0() {
			// A null agent is passed because the path is a constant. The subtree is loaded once
			// here, and its HasEvents result is OR-ed in; if loading returns null, the flag is
			// left unchanged.
			string treePath = GetReferencedTree(null);

			if (!string.IsNullOrEmpty(treePath))
			{
				BehaviorTree tree = Workspace.Instance.LoadBehaviorTree(treePath);
			
				if (tree != null)
				{
					m_bHasEvents |= tree.HasEvents();
				}
			}
		}

		public override string GetReferencedTree(Agent pAgent) 
		{
return "subtree/stDead";

		}

		}

	[GeneratedTypeMetaInfoAttribute()]
	internal class WaitFrames_bt_NoneStopRunning_node4 : WaitFrames
	{
		public WaitFrames_bt_NoneStopRunning_node4() {
		}

		protected override int GetFrames(Agent pAgent) 
		{
			// The sequence stalls for 10 frames before it evaluates the stopped check.
			return 10;
		}

		}

	[GeneratedTypeMetaInfoAttribute()]
	internal class Condition_bt_NoneStopRunning_node6 : Condition
	{
		public Condition_bt_NoneStopRunning_node6() {
		}

		protected override EBTStatus update_impl(Agent pAgent, EBTStatus childStatus) 
		{
			// This mirrors the dead check but reads IsStoped(), so success selects the
			// stRetrieveEnemy branch and failure selects stBlocked.
			bool opr1 = ((AIPlayer)(pAgent)).IsStoped();
			bool opr2 = true;
			bool result = (opr1 == opr2);
			return  result ?  EBTStatus.BT_SUCCESS : EBTStatus.BT_FAILURE;
		}

		}

	[GeneratedTypeMetaInfoAttribute()]
	internal class ReferencedBehavior_bt_NoneStopRunning_node5 : ReferencedBehavior
	{
		public ReferencedBehavior_bt_NoneStopRunning_node5() {
			string treePath = GetReferencedTree(null);

			if (!string.IsNullOrEmpty(treePath))
			{
				BehaviorTree tree = Workspace.Instance.LoadBehaviorTree(treePath);
			
				if (tree != null)
				{
					m_bHasEvents |= tree.HasEvents();
				}
			}
		}

		public override string GetReferencedTree(Agent pAgent) 
		{
return "subtree/stRetrieveEnemy";

		}

		}

	[GeneratedTypeMetaInfoAttribute()]
	internal class ReferencedBehavior_bt_NoneStopRunning_node7 : ReferencedBehavior
	{
		public ReferencedBehavior_bt_NoneStopRunning_node7() {
			string treePath = GetReferencedTree(null);

			if (!string.IsNullOrEmpty(treePath))
			{
				BehaviorTree tree = Workspace.Instance.LoadBehaviorTree(treePath);
			
				if (tree != null)
				{
					m_bHasEvents |= tree.HasEvents();
				}
			}
		}

		public override string GetReferencedTree(Agent pAgent) 
		{
return "subtree/stBlocked";

		}

		}

	public static class bt_NoneStopRunning
	{
		/// <summary>
		/// The order of AddChild calls matters: each IfElse takes its condition first, then the
		/// branch run on success, then the branch run on failure. A Sequence runs its children in
		/// the order they are added.
		/// </summary>
		public static bool build_behavior_tree(BehaviorTree bt)
		{
bt.SetClassNameString("BehaviorTree");
			bt.SetId(-1);

			bt.SetName("NoneStopRunning");
			bt.IsFSM = false;
{
DecoratorLoop_bt_NoneStopRunning_node10 node10 = new DecoratorLoop_bt_NoneStopRunning_node10();
node10.SetClassNameString("DecoratorLoop");
node10.SetId(10);

bt.AddChild(node10);

{
IfElse node1 = new IfElse();
node1.SetClassNameString("IfElse");
node1.SetId(1);

node10.AddChild(node1);

{
Condition_bt_NoneStopRunning_node2 node2 = new Condition_bt_NoneStopRunning_node2();
node2.SetClassNameString("Condition");
node2.SetId(2);

// After each child is attached, its HasEvents flag is merged into the parent's, so an event
// anywhere below marks every ancestor.
node1.AddChild(node2);node1.SetHasEvents(node1.HasEvents() | node2.HasEvents());
ReferencedBehavior_bt_NoneStopRunning_node0 node0 = new ReferencedBehavior_bt_NoneStopRunning_node0();
node0.SetClassNameString("ReferencedBehavior");
node0.SetId(0);

node1.AddChild(node0);node1.SetHasEvents(node1.HasEvents() | node0.HasEvents());
}
{
Sequence node11 = new Sequence();
node11.SetClassNameString("Sequence");
node11.SetId(11);

node1.AddChild(node11);

{
WaitFrames_bt_NoneStopRunning_node4 node4 = new WaitFrames_bt_NoneStopRunning_node4();
node4.SetClassNameString("WaitFrames");
node4.SetId(4);

node11.AddChild(node4);node11.SetHasEvents(node11.HasEvents() | node4.HasEvents());
}
{
// Only the else branch of node1 reaches this node, and only after the 10-frame wait has finished.
IfElse node3 = new IfElse();
node3.SetClassNameString("IfElse");
node3.SetId(3);

node11.AddChild(node3);

{
Condition_bt_NoneStopRunning_node6 node6 = new Condition_bt_NoneStopRunning_node6();
node6.SetClassNameString("Condition");
node6.SetId(6);

node3.AddChild(node6);node3.SetHasEvents(node3.HasEvents() | node6.HasEvents());
ReferencedBehavior_bt_NoneStopRunning_node5 node5 = new ReferencedBehavior_bt_NoneStopRunning_node5();
node5.SetClassNameString("ReferencedBehavior");
node5.SetId(5);

node3.AddChild(node5);node3.SetHasEvents(node3.HasEvents() | node5.HasEvents());
ReferencedBehavior_bt_NoneStopRunning_node7 node7 = new ReferencedBehavior_bt_NoneStopRunning_node7();
node7.SetClassNameString("ReferencedBehavior");
node7.SetId(7);

node3.AddChild(node7);node3.SetHasEvents(node3.HasEvents() | node7.HasEvents());
}
// The nested result is merged only after the inner block has added all of node3's children, so
// that merge includes the flags of both referenced subtrees.
node11.SetHasEvents(node11.HasEvents() | node3.HasEvents());
}
node1.SetHasEvents(node1.HasEvents() | node11.HasEvents());
}
node10.SetHasEvents(node10.HasEvents() | node1.HasEvents());
}
bt.SetHasEvents(bt.HasEvents() | node10.HasEvents());
}
// This method returns true without any checks of its own.
return true;
		}
	}
}
