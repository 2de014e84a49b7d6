/*
 * Moves the agent to a fixed xz point by turning it into a per-second step when the action begins,
 * then reusing TMoveBy's movement. The step depends on the position at begin time, so Reverse logs
 * an error and returns null. Clone rebuilds through Create and copies callbacks and events.
 */
namespace UT_Action
{
    using UnityEngine;
    using CyneTra;
	using UT_Utility;

	public class TMoveTo : TMoveBy
	{
		public Vector2 from {
			get { return m_v2From; }
		}

		public Vector2 to {
			get { return m_v2To; }
		}

		public TMoveTo()
		{ }

		public static TMoveTo Create(float limitTime, Vector2 v2To, bool isForward)
		{
			TMoveTo action = new TMoveTo();
			// Only the destination is stored; the step stays unset until OnBegin.
			action.m_v2To = v2To;
			action.m_isForward = isForward;
			action.OnCreate(limitTime);
			return action;
		}

		public override void OnBegin()
		{
			m_moveTime = Mathf.Max(0, m_limitTime - m_endTime);
			m_v2From = m_Target.position;
			// The test is on m_moveTime, so a limit equal to or below the end time gives a zero step.
			if(m_moveTime <= 0)
			{
				m_v2Step = Vector2.zero;
			}
			else
			{
				// E.g. from (0,0) to (4,2) over 2 s gives step (2,1).
				m_v2Step = (m_v2To - m_v2From) / m_moveTime;
			}
			// The base recomputes the start and move time and sets the end to start + step × move
			// time, which lands back on the given destination; with a zero step the end is the
			// start.
			base.OnBegin();
		}

		public override TAction Reverse()
		{
			Debugger.LogError("MoveTo不支持反向操作!");
			return null;
		}

		public override TAction Clone()
		{
			TAction action = TMoveTo.Create(m_limitTime, m_v2To, m_isForward)
				.SetBegin(m_beginCall, m_beginArgs)
				.SetEnd(m_endCall, m_endArgs);
			action.Reset(m_runTime, m_isPause);
			//---克隆事件
			action.CloneEvent(this);

			return action;
		}
		
	}
}
