/*
 * An action that does nothing for its limit time but still carries begin and end callbacks.
 * Reverse and Clone both build a new delay with the same time and callbacks, since waiting has no
 * direction.
 */
using UnityEngine;
using CyneTra;

namespace UT_Action
{
	public class TDelay:TAction
    {
        public TDelay()
        {
        }

        public static TDelay Create(float limitTime)
        {
            TDelay act = new TDelay();
            act.OnCreate(limitTime);
            return act;
        }
        public override TAction Reverse()
        {
            TAction act = Create(m_limitTime).SetBegin(m_beginCall, m_beginArgs).SetEnd(m_endCall, m_endArgs);
            // Copies the elapsed run time and pause state, so the copy resumes where this one
            // stands.
            act.Reset(m_runTime, m_isPause);
            act.CloneEvent(this);
            return act;
        }

        public override TAction Clone()
        {
            TAction act = Create(m_limitTime).SetBegin(m_beginCall, m_beginArgs).SetEnd(m_endCall, m_endArgs);
            act.Reset(m_runTime, m_isPause);
            act.CloneEvent(this);
            return act;
        }
    }
}
