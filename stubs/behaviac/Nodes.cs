// Stand-in for the behaviac runtime: tree nodes (shared, built once per tree) and the per-agent tasks that run them.
using System.Collections.Generic;

namespace behaviac
{
    // The running state of one node for one agent. A node is entered when it is not running, then updated;
    // a result other than RUNNING exits it, and the next exec enters it afresh.
    public class BehaviorTask
    {
        internal readonly BehaviorNode m_node;
        internal readonly BehaviorTask[] m_children;
        internal EBTStatus m_status;
        internal int m_index, m_start, m_count, m_total;
        internal int[] m_weights;
        internal BehaviorTask m_active;

        internal BehaviorTask(BehaviorNode node)
        {
            m_node = node;
            m_children = new BehaviorTask[node.m_children.Count];
            for (int i = 0; i < m_children.Length; i++)
                m_children[i] = new BehaviorTask(node.m_children[i]);
        }

        public EBTStatus exec(Agent agent)
        {
            if (m_status != EBTStatus.BT_RUNNING && !m_node.onenter(agent, this))
                return m_status = EBTStatus.BT_FAILURE;
            m_status = m_node.update(agent, this);
            if (m_status != EBTStatus.BT_RUNNING)
                m_node.onexit(agent, this);
            return m_status;
        }
    }

    public class BehaviorNode
    {
        internal readonly List<BehaviorNode> m_children = new List<BehaviorNode>();
        protected bool m_bHasEvents;
        string m_className;
        int m_id;

        public void SetClassNameString(string className) { m_className = className; }
        public void SetId(int id) { m_id = id; }
        public override string ToString() { return m_className + "#" + m_id; }
        public virtual void AddChild(BehaviorNode child) { m_children.Add(child); }
        public bool HasEvents() { return m_bHasEvents; }
        public void SetHasEvents(bool hasEvents) { m_bHasEvents = hasEvents; }

        protected virtual EBTStatus update_impl(Agent pAgent, EBTStatus childStatus) { return EBTStatus.BT_FAILURE; }
        internal virtual bool onenter(Agent agent, BehaviorTask task) { return true; }
        internal virtual EBTStatus update(Agent agent, BehaviorTask task) { return update_impl(agent, EBTStatus.BT_RUNNING); }
        internal virtual void onexit(Agent agent, BehaviorTask task) { }
    }

    public class BehaviorTree : BehaviorNode
    {
        string m_name;
        public bool IsFSM { get; set; }
        public void SetName(string name) { m_name = name; }
        public string GetName() { return m_name; }
        internal override bool onenter(Agent agent, BehaviorTask task) { return task.m_children.Length > 0; }
        internal override EBTStatus update(Agent agent, BehaviorTask task) { return task.m_children[0].exec(agent); }
    }

    // The generated update_impl runs the method; a result option other than BT_INVALID replaces its status.
    public class Action : BehaviorNode
    {
        protected EBTStatus m_resultOption = EBTStatus.BT_INVALID;
        internal override EBTStatus update(Agent agent, BehaviorTask task)
        {
            EBTStatus status = update_impl(agent, EBTStatus.BT_RUNNING);
            return m_resultOption != EBTStatus.BT_INVALID ? m_resultOption : status;
        }
    }

    public class Condition : BehaviorNode { }

    // Children in order from the one still running; the first that does not succeed decides.
    public class Sequence : BehaviorNode
    {
        internal override bool onenter(Agent agent, BehaviorTask task) { task.m_index = 0; return true; }
        internal override EBTStatus update(Agent agent, BehaviorTask task)
        {
            for (; task.m_index < task.m_children.Length; task.m_index++)
            {
                EBTStatus status = task.m_children[task.m_index].exec(agent);
                if (status != EBTStatus.BT_SUCCESS)
                    return status;
            }
            return EBTStatus.BT_SUCCESS;
        }
    }

    // Conditions in order; fails at the first that fails.
    public class And : BehaviorNode
    {
        internal override EBTStatus update(Agent agent, BehaviorTask task)
        {
            foreach (BehaviorTask child in task.m_children)
                if (child.exec(agent) == EBTStatus.BT_FAILURE)
                    return EBTStatus.BT_FAILURE;
            return EBTStatus.BT_SUCCESS;
        }
    }

    // Children: condition, then, else. The condition is asked once per entry; the branch it picks runs in the
    // same tick and on later ticks until it ends.
    public class IfElse : BehaviorNode
    {
        internal override bool onenter(Agent agent, BehaviorTask task) { task.m_active = null; return task.m_children.Length == 3; }
        internal override EBTStatus update(Agent agent, BehaviorTask task)
        {
            if (task.m_active == null)
            {
                EBTStatus status = task.m_children[0].exec(agent);
                if (status == EBTStatus.BT_RUNNING)
                    return status;
                task.m_active = task.m_children[status == EBTStatus.BT_SUCCESS ? 1 : 2];
            }
            return task.m_active.exec(agent);
        }
    }

    // Succeeds in the GetFrames-th frame counted from the one it was entered in.
    public abstract class WaitFrames : BehaviorNode
    {
        protected abstract int GetFrames(Agent pAgent);
        internal override bool onenter(Agent agent, BehaviorTask task)
        {
            task.m_start = Workspace.Instance.FrameSinceStartup;
            task.m_count = GetFrames(agent);
            return task.m_count >= 0;
        }
        internal override EBTStatus update(Agent agent, BehaviorTask task)
        {
            return Workspace.Instance.FrameSinceStartup - task.m_start + 1 >= task.m_count ? EBTStatus.BT_SUCCESS : EBTStatus.BT_RUNNING;
        }
    }

    // Runs its one child; decorate turns the child's status into its own, only once the child has ended when
    // m_bDecorateWhenChildEnds is set.
    public class DecoratorNode : BehaviorNode
    {
        public bool m_bDecorateWhenChildEnds;
        internal override EBTStatus update(Agent agent, BehaviorTask task)
        {
            EBTStatus status = task.m_children[0].exec(agent);
            return m_bDecorateWhenChildEnds && status == EBTStatus.BT_RUNNING ? status : decorate(agent, task, status);
        }
        internal virtual EBTStatus decorate(Agent agent, BehaviorTask task, EBTStatus status) { return status; }
    }

    public abstract class DecoratorCount : DecoratorNode
    {
        protected abstract int GetCount(Agent pAgent);
        internal override bool onenter(Agent agent, BehaviorTask task) { task.m_count = GetCount(agent); return task.m_count != 0; }
    }

    // One pass of the child per tick: a count of -1 loops for ever, a positive count succeeds after that many passes;
    // m_bDoneWithinFrame runs all passes in one tick.
    public abstract class DecoratorLoop : DecoratorCount
    {
        protected bool m_bDoneWithinFrame;
        internal override EBTStatus update(Agent agent, BehaviorTask task)
        {
            if (!m_bDoneWithinFrame || task.m_count < 0)
                return base.update(agent, task);
            for (; task.m_count > 0; task.m_count--)
                if (task.m_children[0].exec(agent) == EBTStatus.BT_RUNNING)
                    return EBTStatus.BT_RUNNING;
            return EBTStatus.BT_SUCCESS;
        }
        internal override EBTStatus decorate(Agent agent, BehaviorTask task, EBTStatus status)
        {
            return task.m_count > 0 && --task.m_count == 0 ? EBTStatus.BT_SUCCESS : EBTStatus.BT_RUNNING;
        }
    }

    public abstract class DecoratorWeight : DecoratorNode
    {
        protected abstract int GetWeight(Agent pAgent);
        internal int Weight(Agent agent) { return GetWeight(agent); }
    }

    // Children are DecoratorWeight. Each entry picks one by weight with m_method's value in [0,1) and runs it until it ends.
    public class SelectorProbability : BehaviorNode
    {
        protected IMethod m_method;
        internal override bool onenter(Agent agent, BehaviorTask task)
        {
            task.m_active = null;
            task.m_weights = new int[task.m_children.Length];
            task.m_total = 0;
            for (int i = 0; i < task.m_weights.Length; i++)
                task.m_total += task.m_weights[i] = ((DecoratorWeight)task.m_children[i].m_node).Weight(agent);
            return task.m_weights.Length > 0;
        }
        internal override EBTStatus update(Agent agent, BehaviorTask task)
        {
            if (task.m_active == null)
            {
                float r = m_method != null ? System.Convert.ToSingle(m_method.GetValueObject(agent)) : UnityEngine.Random.Range(0f, 1f);
                float chosen = task.m_total * r, sum = 0;
                for (int i = 0; i < task.m_weights.Length && task.m_active == null; i++)
                {
                    sum += task.m_weights[i];
                    if (task.m_weights[i] > 0 && sum >= chosen)
                        task.m_active = task.m_children[i];
                }
                if (task.m_active == null)
                    return EBTStatus.BT_FAILURE;
            }
            return task.m_active.exec(agent);
        }
    }

    // Runs the tree at GetReferencedTree's path as a subtree of its own, made on first entry and kept while the path stays.
    public abstract class ReferencedBehavior : BehaviorNode
    {
        public abstract string GetReferencedTree(Agent pAgent);
        internal override bool onenter(Agent agent, BehaviorTask task)
        {
            string path = GetReferencedTree(agent);
            if (task.m_active == null || ((BehaviorTree)task.m_active.m_node).GetName() != path)
                task.m_active = Workspace.Instance.CreateBehaviorTreeTask(path);
            return task.m_active != null;
        }
        internal override EBTStatus update(Agent agent, BehaviorTask task) { return task.m_active.exec(agent); }
    }
}
