/*
 * Stores callbacks, each with one or more argument arrays, and invokes them against an owner on
 * Fire. A callback added several times without isUnique runs once per stored argument array, and
 * Fire with isPop consumes the calls it makes. The add, remove and clear methods return the
 * instance, so calls can be chained.
 */
using System.Collections.Generic;
using UT_Utility;

namespace CyneTra
{
    public class TEvent<T>
    {
        public delegate void CallBack(T owner, params object[] args);   //回调

        /// <summary>
        /// Keyed by delegate, so two delegates for the same method and target share one entry.
        /// </summary>
        private Dictionary<CallBack, List<object[]>> m_events = new Dictionary<CallBack, List<object[]>>(); //事件列表

        public TEvent<T> AddEvent(CallBack call, bool isUnique, params object[] args)
        {
            if (m_events.ContainsKey(call))
            {
                if (isUnique)
                {
                    // The duplicate is ignored even when its arguments differ.
                    return this;
                }
                else
                {
                    m_events[call].Add(args);
                }
            }
            else
            {
                var list = new List<object[]>();
                list.Add(args);
                m_events.Add(call, list);
            }
            return this;
        }

        public TEvent<T> RemoveEvent(CallBack call, params object[] args)
        {
            if (m_events.ContainsKey(call))
            {
                m_events[call].Remove(args);
                if (m_events[call].Count == 0)
                {
                    m_events.Remove(call);
                }
            }
            return this;
        }

        public TEvent<T> ClearEvent()
        {
            m_events.Clear();
            return this;
        }

        public void Fire(T owner, bool isPop = false)
        {
           Helper.RefreshMapKey(m_events, call =>
                {
                    var list = m_events[call];
                    int index = 0;

                    // For example, with two stored arrays a and b and no isPop, index 0 calls a,
                    // index 1 calls b, and index 2 ends the loop. With isPop, index stays 0 and
                    // each call removes the front array until the callback's entry is dropped.
                    while (list.Count > 0)
                    {
                        var args = list[index];
                        call(owner, args);

                        if (isPop)
                        {
                            list.Remove(args);
                            if (list.Count == 0)
                            {
                                m_events.Remove(call);
                                break;
                            }
                        }
                        else
                        {
                            if (++index >= list.Count) break;
                        }
                    }
                });
        }

        public void Clone(TEvent<T> target)
        {
            foreach (var call in target.m_events.Keys)
            {
                var list = target.m_events[call];
                foreach (var args in list)
                {
                    // Entries are added as duplicates, so cloning twice doubles the calls; the
                    // argument arrays are shared, not copied.
                    AddEvent(call, false, args);
                }
            }
        }

    }
}
