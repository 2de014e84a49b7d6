/*
 * Rotates the agent about an axis at a fixed rate for the action's duration, in increments like
 * TMoveBy. OnBegin turns the rate into a total angle. Updates rotate by the progress gained since
 * the last frame, and OnEnd applies the rest, so the total equals that angle. Reverse negates the
 * rate, and Clone copies it.
 */
namespace UT_Action
{
	using UnityEngine;
    using CyneTra;

	public class TRotateBy : TAction
	{
		protected Vector3 m_v3Axis;
		/// <summary>
		/// Degrees per unit of time (rate); m_fAngle holds the total derived from it.
		/// </summary>
		protected float m_fDelta;

		protected float m_fAngle;
		private float m_lastProgress;

		public TRotateBy()
		{ }

		public static TRotateBy Create(float limitTime, Vector3 axis, float delta)
		{
			TRotateBy action = new TRotateBy();
			action.m_v3Axis = axis;
			action.m_fDelta = delta;
			action.OnCreate(limitTime);
			return action;
		}

		public override void OnBegin()
        {
            base.OnBegin();

			// E.g. 90 per second over 2 s gives a total of 180.
			m_fAngle = m_fDelta * m_limitTime;
			m_lastProgress = 0;
        }

        public override void OnUpdate(float deltaTime)
        {
			// Turns by the share of the angle since the last update; the base update is not called.
			float progress = this.progress;
			m_Target.Rotate(m_v3Axis, m_fAngle * (progress - m_lastProgress));
			m_lastProgress = progress;
        }

		public override void OnEnd()
		{
			base.OnEnd();
			// Applies the remainder; setting progress to 1 makes a repeated OnEnd rotate by zero.
			m_Target.Rotate(m_v3Axis, m_fAngle * (1 - m_lastProgress));
			m_lastProgress = 1.0f;
		}

		public override TAction Reverse()
		{
			TAction action = TRotateBy.Create(m_limitTime, m_v3Axis, -m_fDelta)
				.SetBegin(m_beginCall, m_beginArgs)
				.SetEnd(m_endCall, m_endArgs);
			action.Reset(m_runTime, m_isPause);
			//---克隆事件
			action.CloneEvent(this);

			return action;
		}

		public override TAction Clone()
		{
			TAction action = TRotateBy.Create(m_limitTime, m_v3Axis, m_fDelta)
				.SetBegin(m_beginCall, m_beginArgs)
				.SetEnd(m_endCall, m_endArgs);
			action.Reset(m_runTime, m_isPause);
			//---克隆事件
			action.CloneEvent(this);

			return action;
		}
	}
}
