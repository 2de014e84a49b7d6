/*
 * Holds one shared registry per agent type, keyed by name, and ticks every created agent each
 * frame. Attach registers or replaces an agent and Detach removes it. The Find methods skip agents
 * that are not created yet and log them instead. Destroy and the RemoveRange overloads delegate to
 * the agent's own Destroy, and Clear repeats that until the registry is empty.
 */
using System;
using System.Collections.Generic;
using Assets.Target.App.Game.Utils;
using UT_Utility;

namespace CyneTra
{
    public class Manager<T> : Singleton<Manager<T>> where T : Agent, new()
    {
        //成员属性
        protected Dictionary<string, T> m_agentManager = new Dictionary<string, T>(); //角色列表

        public T Find(string strName)
        {
            T tempAgent;
            m_agentManager.TryGetValue(strName, out tempAgent);
            // A registered but not yet created agent is hidden from callers and logged; a name
            // that is not registered returns null with no log.
            if (tempAgent != null && !tempAgent.isCreated)
            {
                Debugger.Log("<color=#ff0000>该资源尚未创建,请关注!</color>");
                return null;
            }
            return tempAgent;
        }

        //查找--匹配符合条件的角色,返回找到的第一个符合条件的角色
        public Y Find<Y>(Predicate<Y> match) where Y : T
        {
            // The walk still visits every entry, but once a match is stored later entries are
            // ignored, so the first match in iteration order wins.
            Y resultAgent = null;
           Helper.RefreshMapValue(m_agentManager, value =>
                {
                    if (resultAgent == null)
                    {
                        var temp = value as Y;
                        if (temp != null && !temp.isCreated)
                        {
                            Debugger.Log("<color=#ff0000>该资源尚未创建,请关注!</color>");
                        }
                        else if (temp != null && match(temp))
                        {
                            resultAgent = temp;
                        }
                    }
                });
            return resultAgent;
        }

        //查找--匹配符合条件的角色列表
        public List<Y> FindAll<Y>(Predicate<Y> match) where Y : T
        {
            List<Y> resultList = new List<Y>();
            Helper.RefreshMapValue(m_agentManager, value =>
                {
                    var temp = value as Y;
                    if (temp != null && !temp.isCreated)
                    {
                        Debugger.Log("<color=#ff0000>该资源尚未创建,请关注!</color>");
                    }
                    else if (temp != null && match(temp))
                    {
                        resultList.Add(temp);
                    }
                });
            return resultList;
        }

        public bool Destroy(T agent)
        {
            if (agent != null)
            {
                // Only asks the agent to destroy itself; this method does not remove it from the
                // registry.
                return agent.Destroy();
            }
            return false;
        }

        public bool Detach(T agent)
        {
            // Agents that are not created are never detached here. The key used is agent.name,
            // while Attach keys by gameObject.name.
            if (agent != null && agent.isCreated)
            {
                return m_agentManager.Remove(agent.name);
            }
            return false;
        }

        public void Attach(T agent)
        {
            if (agent != null && agent.gameObject != null)
            {
                // An existing entry with the same name is overwritten, so the last agent attached
                // under a name wins.
                if (m_agentManager.ContainsKey(agent.gameObject.name))
                {
                    m_agentManager[agent.gameObject.name] = agent;
                }
                else
                {
                    m_agentManager.Add(agent.gameObject.name, agent);
                }
            }
            else
            {
                Debugger.LogError("当前脚本无效,请检查!");
            }
        }

        public void RemoveRange(params T[] array)
        {
            foreach (T agent in array)
            {
                Destroy(agent);
            }
        }

        public void RemoveRange(params string[] array)
        {
            foreach (var name in array)
            {
                // A missing or uncreated name gives null, which Destroy ignores.
                var agent = Find(name);
                Destroy(agent);
            }
        }

        public void Clear()
        {
            var m_agents = m_agentManager.Values;
            var count = m_agentManager.Count;

            Debugger.Log("<color=#ffff00>准备清空脚本对象,共[<color=#ff0000>{0}</color>]</color>", count);
            // Each pass destroys one agent and leaves the foreach before the collection is read
            // again. The loop ends only once the values are empty, which relies on a successful
            // Destroy removing that agent from this dictionary.
            while (m_agents.Count != 0)
            {
                foreach (T agent in m_agents)
                {
                    bool isDestroyed = Destroy(agent);
                    if (isDestroyed)
                        break;

                    // On the first failed destroy, the remaining agents are dropped from the
                    // registry without being destroyed, and the final log is skipped.
                    Debugger.Log("<color=#ff0000>还有[<color=#00ff00>{0}</color>]个尚未释放,请检查</color>", m_agents.Count);
                    m_agentManager.Clear();
                    return;
                }
            }
            Debugger.Log("<color=#00ff00>已清空脚本对象,共[<color=#ff0000>{0}</color>]</color>", count);
        }

        //刷新
        public void Update(float deltaTime)
        {
            SmartProfiler.singleton.BeginSample(SmartProfiler.Category.Update, "Manager.Update");
            // Shared game object updates run before any agent's own Update.
            Agent.UpdateGameObject(deltaTime);

          Helper.RefreshMapValue(m_agentManager, tScript =>
                {
                    if (tScript.isCreated)
                    {
                        tScript.Update(deltaTime);
                    }
                });
            SmartProfiler.singleton.EndSample(SmartProfiler.Category.Update, "Manager.Update");
        }
    }
}
