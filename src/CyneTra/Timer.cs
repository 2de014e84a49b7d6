/*
 * Runs id-keyed repeating callbacks from a static registry, each measured with its own Stopwatch.
 * SetTimer registers a timer, Update checks each timer on every call and fires at most one
 * callback per timer, and KillTimer and KillAll stop and remove them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using UT_Utility;
using Assets.Target.App.Game.Utils;

namespace CyneTra
{
    public sealed class Timer
    {
        /// <summary>
        /// Refuses a duplicate id or a null callback and returns false. escapeTime is the interval
        /// in milliseconds and must be positive, since Update divides by it.
        /// </summary>
        public static bool SetTimer(int id, long escapeTime, System.Action<int,float> call)
        {
            if (m_timers.ContainsKey(id) || call == null)
            {
                return false;
            }
            Timer newTimer = new Timer();
            newTimer.m_id = id;
            newTimer.m_escapeTime = escapeTime;
            newTimer.m_timeCall = call;
            newTimer.m_stopwatch = new Stopwatch();
            newTimer.m_stopwatch.Start();
            newTimer.m_lastTime = newTimer.m_stopwatch.ElapsedMilliseconds;
            m_timers.Add(id, newTimer);
            return true;
        }
        public static void KillTimer(int id)
        {
            Timer theTimer;
            if (m_timers.TryGetValue(id,out theTimer))
            {
                theTimer.m_stopwatch.Stop();
                theTimer.m_stopwatch = null;
                m_timers.Remove(id);
            }
        }
        public static void Update()
        {
            SmartProfiler.singleton.BeginSample(SmartProfiler.Category.Timer, "Timer.Update");
            Helper.RefreshMapValue(m_timers, (timer) =>
            {
                // A nulled stopwatch marks a timer already killed by KillTimer or KillAll; it is
                // skipped.
                if (timer.m_stopwatch != null)
                {
                    long nowTime = timer.m_stopwatch.ElapsedMilliseconds;
                    long spanTime = nowTime - timer.m_lastTime;
                    // Strictly greater: a span exactly equal to the interval waits for a later
                    // Update.
                    if (spanTime > timer.m_escapeTime)
                    {
                        // Whole intervals only. Example: interval 100, span 250 gives count 2, so
                        // lastTime advances 200, the callback gets 0.2 seconds and the remaining
                        // 50 ms carries into the next check. Several missed intervals are folded
                        // into one call.
                        long count = spanTime / timer.m_escapeTime;
                        if (count >= 1)
                        {
                            spanTime = timer.m_escapeTime * count;
                        }
                        timer.m_lastTime += spanTime;
                        timer.m_timeCall(timer.m_id, (float)(spanTime * .001f));
                    }
                }
            });
            SmartProfiler.singleton.EndSample(SmartProfiler.Category.Timer, "Timer.Update");
        }
        public static void KillAll()
        {
            Helper.RefreshMapValue(m_timers, (timer) =>
            {
                timer.m_stopwatch.Stop();
                timer.m_stopwatch = null;
            });
            m_timers.Clear();
        }
        private int m_id;
        private long m_escapeTime;
        private System.Action<int,float> m_timeCall;
        private long m_lastTime;
        private static Dictionary<int, Timer> m_timers = new Dictionary<int, Timer>();
        private Stopwatch m_stopwatch;
    }
}
