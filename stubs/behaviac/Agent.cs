// Stand-in for the behaviac runtime: the agent (its current tree, names, contexts and bound instances) and property reads by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace behaviac
{
    public class Agent
    {
        static readonly Dictionary<string, Type> ms_instanceNames = new Dictionary<string, Type>();
        static readonly Dictionary<KeyValuePair<int, string>, Agent> ms_bound = new Dictionary<KeyValuePair<int, string>, Agent>();

        public int m_contextId;
        string m_name;
        BehaviorTask m_current;

        public Agent() { m_name = GetType().FullName; }

        public int GetContextId() { return m_contextId; }
        public string GetName() { return m_name; }

        // The agent is bound under its name in its context, where trees find a named instance.
        public void SetName(string name)
        {
            m_name = name;
            ms_bound[new KeyValuePair<int, string>(m_contextId, name)] = this;
        }

        public static bool UnbindInstance(string name, int contextId) { return ms_bound.Remove(new KeyValuePair<int, string>(contextId, name)); }

        // "Self" is the ticking agent; any other instance is the agent bound under that name in its context.
        internal static Agent Resolve(string instance, Agent self)
        {
            Agent agent = null;
            if (instance == "Self")
                return self;
            ms_bound.TryGetValue(new KeyValuePair<int, string>(self.m_contextId, instance), out agent);
            return agent;
        }

        public static bool RegisterInstanceName<TAGENT>(string name) where TAGENT : Agent
        {
            if (ms_instanceNames.ContainsKey(name))
                return false;
            ms_instanceNames[name] = typeof(TAGENT);
            return true;
        }

        public static void UnRegisterInstanceName<TAGENT>(string name) where TAGENT : Agent
        {
            Type type;
            if (ms_instanceNames.TryGetValue(name, out type) && type == typeof(TAGENT))
                ms_instanceNames.Remove(name);
        }

        public bool btload(string path) { return Workspace.Instance.LoadBehaviorTree(path) != null; }
        public void btsetcurrent(string path) { m_current = Workspace.Instance.CreateBehaviorTreeTask(path); }
        public EBTStatus btexec() { return m_current == null ? EBTStatus.BT_INVALID : m_current.exec(this); }

        public static void LogMessage(string message) { UnityEngine.Debug.Log(message); }
        public static void VectorAdd(IList vector, object element) { vector.Add(element); }
        public static void VectorClear(IList vector) { vector.Clear(); }
        public static bool VectorContains(IList vector, object element) { return vector.Contains(element); }
        public static int VectorLength(IList vector) { return vector.Count; }
        public static void VectorRemove(IList vector, object element) { vector.Remove(element); }
    }

    public static class AgentMetaVisitor
    {
        // A field or property of the agent by name, private ones and those of base classes included.
        public static object GetProperty(Agent agent, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type type = agent.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, flags);
                if (field != null)
                    return field.GetValue(agent);
                PropertyInfo property = type.GetProperty(name, flags);
                if (property != null)
                    return property.GetValue(agent);
            }
            return null;
        }
    }
}
