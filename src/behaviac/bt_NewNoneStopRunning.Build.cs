/*
 * Builds the NewNoneStopRunning behavior tree by creating its nodes, assigning their ids and
 * wiring children in a fixed order. A loop at the root wraps an IfElse on condition node2. On
 * success, that IfElse runs action node0 and then a wait. On failure, it waits and then branches
 * on node6. That branch leads either into a chain of nested IfElse checks ending in one of six
 * actions, or into a two-action sequence followed by a wait. Each parent's HasEvents flag is OR-ed
 * with its children's flags after they are attached, so the flags reach the root.
 */
using System;
using System.Collections.Generic;using UnityEngine;
namespace behaviac
{
	public static class bt_NewNoneStopRunning
	{
		/// <summary>
		/// Configures the tree passed in and always returns true. The root id is -1, and node ids
		/// are not sequential, so nodes must be matched by id, not by creation order.
		/// </summary>
		public static bool build_behavior_tree(BehaviorTree bt)
		{
bt.SetClassNameString("BehaviorTree");
			bt.SetId(-1);

			bt.SetName("NewNoneStopRunning");
			bt.IsFSM = false;
{
// The loop decorator is the tree's only direct child, so every pass of the tree starts at node1.
DecoratorLoop_bt_NewNoneStopRunning_node10 node10 = new DecoratorLoop_bt_NewNoneStopRunning_node10();
node10.SetClassNameString("DecoratorLoop");
node10.SetId(10);

bt.AddChild(node10);

{
// The children are added as condition node2, then Sequence node16 as the success branch, then
// Sequence node11 as the failure branch.
IfElse node1 = new IfElse();
node1.SetClassNameString("IfElse");
node1.SetId(1);

node10.AddChild(node1);

{
Condition_bt_NewNoneStopRunning_node2 node2 = new Condition_bt_NewNoneStopRunning_node2();
node2.SetClassNameString("Condition");
node2.SetId(2);

node1.AddChild(node2);node1.SetHasEvents(node1.HasEvents() | node2.HasEvents());
}
{
// On success of node2, action node0 runs and then WaitFrames node18, in that order.
Sequence node16 = new Sequence();
node16.SetClassNameString("Sequence");
node16.SetId(16);

node1.AddChild(node16);

{
Action_bt_NewNoneStopRunning_node0 node0 = new Action_bt_NewNoneStopRunning_node0();
node0.SetClassNameString("Action");
node0.SetId(0);

node16.AddChild(node0);node16.SetHasEvents(node16.HasEvents() | node0.HasEvents());
WaitFrames_bt_NewNoneStopRunning_node18 node18 = new WaitFrames_bt_NewNoneStopRunning_node18();
node18.SetClassNameString("WaitFrames");
node18.SetId(18);

node16.AddChild(node18);node16.SetHasEvents(node16.HasEvents() | node18.HasEvents());
}
node1.SetHasEvents(node1.HasEvents() | node16.HasEvents());
}
{
// The failure branch first waits on node4 and then evaluates IfElse node3; the sequence stops if
// the wait does not succeed.
Sequence node11 = new Sequence();
node11.SetClassNameString("Sequence");
node11.SetId(11);

node1.AddChild(node11);

{
WaitFrames_bt_NewNoneStopRunning_node4 node4 = new WaitFrames_bt_NewNoneStopRunning_node4();
node4.SetClassNameString("WaitFrames");
node4.SetId(4);

node11.AddChild(node4);node11.SetHasEvents(node11.HasEvents() | node4.HasEvents());
}
{
// Node3 tests node6. Success leads to the nested IfElse node8, and failure leads to Sequence
// node7.
IfElse node3 = new IfElse();
node3.SetClassNameString("IfElse");
node3.SetId(3);

node11.AddChild(node3);

{
Condition_bt_NewNoneStopRunning_node6 node6 = new Condition_bt_NewNoneStopRunning_node6();
node6.SetClassNameString("Condition");
node6.SetId(6);

node3.AddChild(node6);node3.SetHasEvents(node3.HasEvents() | node6.HasEvents());
}
{
IfElse node8 = new IfElse();
node8.SetClassNameString("IfElse");
node8.SetId(8);

node3.AddChild(node8);

{
// The And node gives the IfElse node8 its condition, which requires both node9 and node22 to
// succeed.
And node21 = new And();
node21.SetClassNameString("And");
node21.SetId(21);

node8.AddChild(node21);

{
Condition_bt_NewNoneStopRunning_node9 node9 = new Condition_bt_NewNoneStopRunning_node9();
node9.SetClassNameString("Condition");
node9.SetId(9);

node21.AddChild(node9);node21.SetHasEvents(node21.HasEvents() | node9.HasEvents());
Condition_bt_NewNoneStopRunning_node22 node22 = new Condition_bt_NewNoneStopRunning_node22();
node22.SetClassNameString("Condition");
node22.SetId(22);

node21.AddChild(node22);node21.SetHasEvents(node21.HasEvents() | node22.HasEvents());
}
node8.SetHasEvents(node8.HasEvents() | node21.HasEvents());
}
{
// When the And succeeds, action node13 runs first, and then node14 chooses node28 if node20
// succeeds or node34 if it fails.
Sequence node12 = new Sequence();
node12.SetClassNameString("Sequence");
node12.SetId(12);

node8.AddChild(node12);

{
Action_bt_NewNoneStopRunning_node13 node13 = new Action_bt_NewNoneStopRunning_node13();
node13.SetClassNameString("Action");
node13.SetId(13);

node12.AddChild(node13);node12.SetHasEvents(node12.HasEvents() | node13.HasEvents());
}
{
IfElse node14 = new IfElse();
node14.SetClassNameString("IfElse");
node14.SetId(14);

node12.AddChild(node14);

{
Condition_bt_NewNoneStopRunning_node20 node20 = new Condition_bt_NewNoneStopRunning_node20();
node20.SetClassNameString("Condition");
node20.SetId(20);

node14.AddChild(node20);node14.SetHasEvents(node14.HasEvents() | node20.HasEvents());
Action_bt_NewNoneStopRunning_node28 node28 = new Action_bt_NewNoneStopRunning_node28();
node28.SetClassNameString("Action");
node28.SetId(28);

node14.AddChild(node28);node14.SetHasEvents(node14.HasEvents() | node28.HasEvents());
Action_bt_NewNoneStopRunning_node34 node34 = new Action_bt_NewNoneStopRunning_node34();
node34.SetClassNameString("Action");
node34.SetId(34);

node14.AddChild(node34);node14.SetHasEvents(node14.HasEvents() | node34.HasEvents());
}
node12.SetHasEvents(node12.HasEvents() | node14.HasEvents());
}
node8.SetHasEvents(node8.HasEvents() | node12.HasEvents());
}
{
// When the And fails, node5 checks node15. Success runs node17; failure falls through to IfElse
// node19, which runs node43 or node49 depending on node35.
IfElse node5 = new IfElse();
node5.SetClassNameString("IfElse");
node5.SetId(5);

node8.AddChild(node5);

{
Condition_bt_NewNoneStopRunning_node15 node15 = new Condition_bt_NewNoneStopRunning_node15();
node15.SetClassNameString("Condition");
node15.SetId(15);

node5.AddChild(node15);node5.SetHasEvents(node5.HasEvents() | node15.HasEvents());
Action_bt_NewNoneStopRunning_node17 node17 = new Action_bt_NewNoneStopRunning_node17();
node17.SetClassNameString("Action");
node17.SetId(17);

node5.AddChild(node17);node5.SetHasEvents(node5.HasEvents() | node17.HasEvents());
}
{
IfElse node19 = new IfElse();
node19.SetClassNameString("IfElse");
node19.SetId(19);

node5.AddChild(node19);

{
Condition_bt_NewNoneStopRunning_node35 node35 = new Condition_bt_NewNoneStopRunning_node35();
node35.SetClassNameString("Condition");
node35.SetId(35);

node19.AddChild(node35);node19.SetHasEvents(node19.HasEvents() | node35.HasEvents());
Action_bt_NewNoneStopRunning_node43 node43 = new Action_bt_NewNoneStopRunning_node43();
node43.SetClassNameString("Action");
node43.SetId(43);

node19.AddChild(node43);node19.SetHasEvents(node19.HasEvents() | node43.HasEvents());
Action_bt_NewNoneStopRunning_node49 node49 = new Action_bt_NewNoneStopRunning_node49();
node49.SetClassNameString("Action");
node49.SetId(49);

node19.AddChild(node49);node19.SetHasEvents(node19.HasEvents() | node49.HasEvents());
}
node5.SetHasEvents(node5.HasEvents() | node19.HasEvents());
}
node8.SetHasEvents(node8.HasEvents() | node5.HasEvents());
}
node3.SetHasEvents(node3.HasEvents() | node8.HasEvents());
}
{
// On failure of node6, this sequence runs actions node50 and node51 and then WaitFrames node52
// before the loop starts again.
Sequence node7 = new Sequence();
node7.SetClassNameString("Sequence");
node7.SetId(7);

node3.AddChild(node7);

{
Action_bt_NewNoneStopRunning_node50 node50 = new Action_bt_NewNoneStopRunning_node50();
node50.SetClassNameString("Action");
node50.SetId(50);

node7.AddChild(node50);node7.SetHasEvents(node7.HasEvents() | node50.HasEvents());
Action_bt_NewNoneStopRunning_node51 node51 = new Action_bt_NewNoneStopRunning_node51();
node51.SetClassNameString("Action");
node51.SetId(51);

node7.AddChild(node51);node7.SetHasEvents(node7.HasEvents() | node51.HasEvents());
WaitFrames_bt_NewNoneStopRunning_node52 node52 = new WaitFrames_bt_NewNoneStopRunning_node52();
node52.SetClassNameString("WaitFrames");
node52.SetId(52);

node7.AddChild(node52);node7.SetHasEvents(node7.HasEvents() | node52.HasEvents());
}
node3.SetHasEvents(node3.HasEvents() | node7.HasEvents());
}
// This merge runs after node3's whole subtree is built, so it carries the flags of every nested
// branch.
node11.SetHasEvents(node11.HasEvents() | node3.HasEvents());
}
node1.SetHasEvents(node1.HasEvents() | node11.HasEvents());
}
node10.SetHasEvents(node10.HasEvents() | node1.HasEvents());
}
// The root flag is set last, once node10 holds the combined HasEvents flags of the whole tree.
bt.SetHasEvents(bt.HasEvents() | node10.HasEvents());
}
return true;
		}
	}
}
