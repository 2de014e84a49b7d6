/*
 * Moves the agent in the xz plane by a fixed per-second step for the action's duration, applying
 * the movement in increments. OnBegin fixes the start, the end and the actual move time. OnUpdate
 * moves by the share of progress gained since the last frame, and OnEnd adds whatever is left, so
 * the total is step × move time. Reset jumps straight to the interpolated position. Reverse and
 * Clone rebuild through Create with the step negated or copied.
 */
namespace UT_Action
{
	using UnityEngine;
    using CyneTra;

	public class TMoveBy : TAction
	{
		protected Vector2 m_v2From;
		protected Vector2 m_v2To;
		/// <summary>
		/// Velocity per second, not the total displacement.
		/// </summary>
		protected Vector2 m_v2Step;
		protected bool m_isForward = true;

        private float m_lastProgress;

		protected float m_moveTime;	//实际移动时间


		public TMoveBy()
		{ }

		public static TMoveBy Create(float limitTime, Vector2 step, bool isForward)
		{
			TMoveBy action = new TMoveBy();
			action.m_v2Step = step;
			action.m_isForward = isForward;
			action.OnCreate(limitTime);
			return action;
		}

		public override void OnBegin()
		{
			base.OnBegin();

			// The move time is the limit time minus the end time, floored at 0; e.g. limit 3 and
			// end time 1 give 2 s of movement.
			m_moveTime = Mathf.Max(0, m_limitTime - m_endTime);
			m_v2From = m_Target.position;
			// Step (1,0) over 2 s puts the end two units past the start.
			m_v2To = m_v2From + m_v2Step * m_moveTime;
			m_lastProgress = 0;
		}

		public override void OnUpdate(float deltaTime)
		{
			if(m_isActive)
			{
				// Progress is clamped to [0,1], and only its gain since the last frame is applied;
				// e.g. going from 0.25 to 0.5 with step (2,0) and move time 2 moves (1,0).
				float progress = Mathf.Clamp01(passTime / m_moveTime);
				float dp = progress - m_lastProgress;
				Vector2 stepActual = m_v2Step * m_moveTime * dp;
				m_Target.MoveBy(stepActual);
				if (m_isForward)
				{
					m_Target.Forward(this.m_v2Step);
				}

				m_lastProgress = progress;
			}
            base.OnUpdate(deltaTime);
		}

		public override void OnEnd()
		{
			base.OnEnd();

			// Adds the remainder, so the total equals step × move time even if updates stopped
			// short of full progress.
			Vector2 step = m_v2Step * m_moveTime * (1 - m_lastProgress);
			m_Target.MoveBy(step);
			if (m_isForward)
			{
				m_Target.Forward(this.m_v2Step);
			}
			// With progress at 1, a second OnEnd moves by zero.
			m_lastProgress = 1.0f;
		}

		public override void Reset(float runTime, bool isPause)
		{
			base.Reset(runTime, isPause);

			if (isActive)
			{
				// Reset places the agent absolutely rather than in increments, and records the
				// progress so later updates continue from that point.
				m_lastProgress = Mathf.Clamp01(runTime / m_moveTime);
				Vector2 newPosition = Vector2.Lerp(m_v2From, m_v2To, m_lastProgress);
				m_Target.MoveTo(newPosition);
				if (m_isForward)
				{
					m_Target.Forward(this.m_v2Step);
				}
			}
		}

        public override TAction Reverse()
        {
			TAction action = TMoveBy.Create(m_limitTime, -m_v2Step, m_isForward)
				.SetBegin(m_beginCall, m_beginArgs)
				.SetEnd(m_endCall, m_endArgs);
			action.Reset(m_runTime, m_isPause);
			return action;
        }

		public override TAction Clone()
		{
			TAction action = TMoveBy.Create(m_limitTime, m_v2Step, m_isForward)
				.SetBegin(m_beginCall, m_beginArgs)
				.SetEnd(m_endCall, m_endArgs);
			action.Reset(m_runTime, m_isPause);
			return action;
		}
	}
}
