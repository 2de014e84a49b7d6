/*
 * A TRotateBy variant given a total angle instead of a rate. It derives the per-second rate at
 * begin, so the base recomputes the same total, and reuses the base's incremental rotation.
 * Reverse negates the total, and Clone copies it.
 */
namespace UT_Action
{
	using UnityEngine;
    using CyneTra;
	using UT_Utility;

	public class TRotateTo : TRotateBy
	{
		public TRotateTo()
		{ }

		public static TRotateTo Create(float limitTime, Vector3 axis, float angle)
		{
			TRotateTo action = new TRotateTo();
			action.m_v3Axis = axis;
			// Only the total is stored; the rate stays unset until OnBegin.
			action.m_fAngle = angle;
			action.OnCreate(limitTime);
			return action;
		}

		public override void OnBegin()
		{
			// Must come before the base begin, which overwrites the total from the rate; e.g. 180
			// over 2 s gives 90 per second, and the base gets 90 × 2 = 180 back.
			m_fDelta = m_fAngle / m_limitTime;
			base.OnBegin();
		}

		public override TAction Reverse()
		{
			TAction action = TRotateTo.Create(m_limitTime, m_v3Axis, -m_fAngle)
				.SetBegin(m_beginCall, m_beginArgs)
				.SetEnd(m_endCall, m_endArgs);
			action.Reset(m_runTime, m_isPause);
			//---克隆事件
			action.CloneEvent(this);

			return action;
		}

		public override TAction Clone()
		{
			TAction action = TRotateTo.Create(m_limitTime, m_v3Axis, m_fAngle)
				.SetBegin(m_beginCall, m_beginArgs)
				.SetEnd(m_endCall, m_endArgs);
			action.Reset(m_runTime, m_isPause);
			//---克隆事件
			action.CloneEvent(this);

			return action;
		}
	}
}
