/*
 * Plays a copy of one inner action a given number of times back to back, for a duration of inner
 * duration × count. When the inner action finishes during an update, LocateAction uses the total
 * elapsed time to place it within its current round, and it begins again. Reset uses the same
 * lookup. Pause, resume, end and queries about the running type or object go to the inner action.
 */
using System;

namespace UT_Action
{
	using UnityEngine;
	using CyneTra;
	using UT_Utility;

	public class TRepeat : TAction
	{
		/// <summary>
		/// Create stores a clone, so the caller's action is not the one that runs.
		/// </summary>
		private TAction m_innerAction;	//重复行为
		private uint m_totalTimes;	//总次数
		
		public TRepeat()
		{ }

		/// <summary>
		/// The number of whole rounds is elapsed time divided by the inner duration. Below the
		/// total count, the finished rounds are subtracted and the inner action is reset, paused,
		/// at the remainder; e.g. inner 2 s, 3 times, runTime 5 gives 2 rounds and a remainder of
		/// 1.
		/// </summary>
		private void LocateAction(float runTime)
		{
			while (true)
			{
				uint times = (uint)(runTime / m_innerAction.duration);
				if (m_innerAction.isActive)
				{
					m_innerAction.OnEnd();
				}
				if (times >= m_totalTimes)
				{
					// Time at or past the whole repeat wraps by one full repeat; e.g. 3 × 2 s with
					// runTime 7 becomes 1, which is in round 0.
					runTime -= m_limitTime;
				}
				else
				{
					runTime -= times * m_innerAction.duration;
					m_innerAction.Reset(runTime, true);
					break;
				}
			}
		}

		public static TRepeat Create(TAction action, uint times)
		{
			// A null action or zero times gives null.
			if (action == null || times == 0) return null;

			TRepeat r = new TRepeat();
			r.m_innerAction = action.Clone();
			r.m_runTime = 0;
			r.m_totalTimes = times;

			// This duration comes from the unbound action; RunWithTarget recomputes it, because
			// sequences, parallels and paths set their duration when bound.
			r.OnCreate(action.duration * times);
			return r;
		}

		public override void RunWithTarget(Agent target)
		{
			base.RunWithTarget(target);

			m_innerAction.RunWithTarget(target);
			m_limitTime = m_innerAction.duration * m_totalTimes;
		}

		public override bool IsTarget<T>()
		{
			if(m_innerAction != null && m_innerAction.IsTarget<T>())
			{
				return true;
			}
			return base.IsTarget<T>();
		}

		public override Type GetRunType()
		{
			if(m_innerAction != null)
			{
				return m_innerAction.GetRunType();
			}
			return base.GetRunType();
		}

		public override T GetRunObject<T>()
		{
			if (m_innerAction != null)
			{
				return m_innerAction.GetRunObject<T>();
			}
			return base.GetRunObject<T>();
		}

		public override void OnBegin()
		{
			base.OnBegin();

			m_innerAction.OnBegin();
		}

        public override void OnUpdate(float deltaTime)
        {
			if (m_innerAction.isEnd)
			{
				float runTime = passTime;
				LocateAction(runTime);

				// Begins again only if LocateAction left the inner action inactive.
				if(!m_innerAction.isActive)
				{
					m_innerAction.OnBegin();
				}
			}
			
			m_innerAction.OnUpdate(deltaTime);

			base.OnUpdate(deltaTime);
        }

        public override void OnEnd()
        {
			base.OnEnd();

			m_innerAction.OnEnd();
        }

		public override void Pause()
		{
			base.Pause();
			m_innerAction.Pause();
		}

		public override void Resume()
		{
			base.Resume();
			m_innerAction.Resume();
		}

		public override void Reset(float runTime, bool isPause)
		{
			base.Reset(runTime, isPause);
			LocateAction(runTime);
		}

		public override TAction Reverse()
		{
			// A null from the inner Reverse makes Create return null, and the repeat then has
			// no reverse either.
			TAction action = TRepeat.Create(m_innerAction.Reverse(), m_totalTimes);
			if (action == null) return null;
			action.Reset(m_runTime, m_isPause);
			//---克隆事件
			action.CloneEvent(this);

			return action;
		}

		public override TAction Clone()
		{
			// The inner action is cloned here and again inside Create.
			TAction action = TRepeat.Create(m_innerAction.Clone(), m_totalTimes);
			action.Reset(m_runTime, m_isPause);
			//---克隆事件
			action.CloneEvent(this);

			return action;
		}
	}
}
