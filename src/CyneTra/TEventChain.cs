/*
 * Holds conditional callbacks under integer ids and fires each one whose condition accepts the
 * value passed to Fire. Each entry wraps a single callback and argument set in its own TEvent. A
 * once-only entry is skipped after it fires until Reset clears the executed flags.
 */
using System;
using System.Collections.Generic;
using Assets.Target.App.Game.Utils;
using UT_Utility;

namespace CyneTra
{
    public class TEventChain<T, V>
    {
        //内部类
        private class TChain
        {
            public Predicate<V> condition;//条件
            public TEvent<T> tEvent;//事件
            public bool isOnce;
            public bool isExecute;
        }

        private Dictionary<int, TChain> m_chain = new Dictionary<int, TChain>();

        public bool AddEvent(int id, bool isOnce, Predicate<V> condition, TEvent<T>.CallBack call, params object[] args)
        {
            // An existing id is left unchanged and false is returned.
            if (m_chain.ContainsKey(id))
            {
                return false;
            }

            var chain = new TChain();
            chain.tEvent = new TEvent<T>().AddEvent(call, true, args);
            chain.isOnce = isOnce;
            chain.condition = condition;
            chain.isExecute = false;
            m_chain.Add(id, chain);

            return true;
        }

        public bool RemoveEvent(int id)
        {
            return m_chain.Remove(id);
        }

        public void ClearEvent()
        {
            m_chain.Clear();
        }

        public void Fire(T owner, V value)
        {
            SmartProfiler.singleton.BeginSample(SmartProfiler.Category.Event, "EventChain.Fire");
            Helper.RefreshMapValue(m_chain, chain =>
                {
                    if (!chain.isExecute)
                    {
                        if (chain.condition(value))
                        {
                            // Fires without isPop, so the stored arguments remain for later fires.
                            chain.tEvent.Fire(owner);
                            if (chain.isOnce)
                            {
                                // For example, a once-only entry with condition v >= 10 does
                                // nothing on Fire with 5, fires on 12 and is skipped on 20. After
                                // Reset, Fire with 15 triggers it again.
                                chain.isExecute = true;
                            }
                        }
                    }
                });
            SmartProfiler.singleton.EndSample(SmartProfiler.Category.Event, "EventChain.Fire");
        }


        public void Reset()
        {
            SmartProfiler.singleton.BeginSample(SmartProfiler.Category.Event, "EventChain.Reset");
            Helper.RefreshMapValue(m_chain, chain =>
            {
                chain.isExecute = false;
            });

            SmartProfiler.singleton.EndSample(SmartProfiler.Category.Event, "EventChain.Reset");
        }


    }
}
