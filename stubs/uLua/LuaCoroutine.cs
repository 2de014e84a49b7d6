// Stand-in for ToLua's LuaCoroutine: Lua coroutines that wait on the engine's time, resumed by a component on the host.
using System;
using System.Collections.Generic;
using KeraLua;
using UnityEngine;

namespace uLua
{
    public static class LuaCoroutine
    {
        /// <summary>
        /// Only WaitForSeconds is defined in this stub, unlike ToLua's Register, which also defines
        /// WaitForFixedUpdate, WaitForEndOfFrame, Yield and StopCoroutine.
        /// </summary>
        const string Code = "local add = ... function WaitForSeconds(t) add(coroutine.running(), t) return coroutine.yield() end";

        // Defines the Lua global WaitForSeconds(t): the running coroutine yields and is resumed after t seconds.
        public static void Register(LuaState state, MonoBehaviour behaviour)
        {
            LuaCoroutineRunner runner = behaviour.gameObject.AddComponent<LuaCoroutineRunner>();
            runner.state = state;
            state.L.LoadString(Code, "LuaCoroutine");
            state.PushCS(runner.Add);
            state.L.Call(1, 0);
        }
    }

    public class LuaCoroutineRunner : MonoBehaviour
    {
        internal LuaState state;
        readonly List<KeyValuePair<float, int>> m_waits = new List<KeyValuePair<float, int>>();

        internal int Add(IntPtr p)
        {
            Lua L = Lua.FromIntPtr(p);
            float t = (float)L.ToNumber(2);
            L.PushCopy(1);
            m_waits.Add(new KeyValuePair<float, int>(Time.time + t, L.Ref(LuaRegistry.Index)));
            return 0;
        }

        void Update()
        {
            if (state.L == null) return;
            foreach (var w in m_waits.FindAll(w => w.Key <= Time.time))
            {
                m_waits.Remove(w);
                Lua L = state.L;
                L.RawGetInteger(LuaRegistry.Index, w.Value);
                Lua co = L.ToThread(-1);
                L.Pop(1);
                LuaStatus st = co.Resume(L, 0, out int n);
                if (st != LuaStatus.OK && st != LuaStatus.Yield) Debug.LogError(co.ToString(-1, false));
                co.SetTop(0);
                L.Unref(LuaRegistry.Index, w.Value);
            }
        }
    }
}
