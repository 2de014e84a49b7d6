/*
 * Runs child actions side by side on one agent, with a duration equal to the longest child's.
 * RunWithTarget binds each child and raises the limit time to the longest child's duration before
 * the base binds itself. OnBegin starts inactive children; each OnUpdate advances unfinished
 * children, ends finished ones and can turn the agent toward this frame's movement. Pause, Resume,
 * Reset and End go to every child, while Append and RemoveInChild change the list and recompute
 * the duration.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UT_Action
{
	using CyneTra;
	using UT_Utility;

	public class TParallel : TAction
	{
		protected bool m_isForward = true;

		/// <summary>
		/// Create filters out nulls, so the list holds only non-null children.
		/// </summary>
		private List<TAction> m_actionList = new List<TAction>();	//行为集合

		public TParallel()
		{ }

		public TAction[] Lookup
		{
			// Returns a copy, so editing the array does not change the list.
			get { return m_actionList.ToArray(); }
		}


		//暂时无法处理局部行为中有不相同duration的情况
		private float TrimAction(float runTime)
		{
			// Consumes whole rounds of run time, beginning (if needed) and ending every child in
			// each round; e.g. limit 2 and runTime 5 run two rounds and return 1. A limit of 0 or
			// less returns runTime unchanged.
			if (m_limitTime > 0)	//只处理正常行为
			{
				while (runTime >= m_limitTime)
				{
					foreach (var action in m_actionList)
					{
						if (!action.isActive)
						{
							action.OnBegin();
						}
						action.OnEnd();
					}
					runTime -= m_limitTime;
					Debugger.LogWarning("完整执行当前并列行为");
				}
			}
			return runTime;
		}

		/// <summary>
		/// 并列组合
		/// </summary>
		/// <param name="isForward">是否朝向运动方向（如true，子行为不应改变其朝向）.</param>
		/// <param name="actionList"></param>
		public static TParallel Create(bool isForward, params TAction[] actionList)
		{
			TParallel action = new TParallel();
			foreach (var a in actionList)
			{
				if (a != null)
					action.m_actionList.Add(a);
			}
			action.m_isForward = isForward;

			// Zero here; the duration is taken from the children in RunWithTarget and OnBegin.
			action.OnCreate(0);
			return action;
		}

		public override void RunWithTarget(Agent target)
		{
			foreach (var action in m_actionList)
			{
				action.RunWithTarget(target);

				// The limit only grows, so it ends as the longest child's duration.
				if (m_limitTime < action.duration)
				{
					m_limitTime = action.duration;
				}
			}
			// After the children: with the duration still 0 the base would begin and end at once.
			base.RunWithTarget(target);
		}

		public override bool IsTarget<T>()
		{
			foreach (var action in m_actionList)
			{
				// Only children still running count; finished ones are skipped.
				if((!action.isEnd) && action.IsTarget<T>())
				{
					return true;
				}
			}
			return base.IsTarget<T>();
		}

		public override T GetRunObject<T>()
		{
			foreach (var action in m_actionList)
			{
				if ((!action.isEnd) && action.IsTarget<T>())
				{
					// The first matching unfinished child, in list order, supplies the object.
					return action.GetRunObject<T>();
				}
			}
			return base.GetRunObject<T>();
		}

		public override void OnBegin()
		{
			base.OnBegin();

			foreach (var action in m_actionList)
			{
				if (!action.isActive)
				{
					action.OnBegin();
				}

				// Checked again at begin because a child can set its duration in its own OnBegin,
				// as TJumpTo does.
				if (m_limitTime < action.duration)
				{
					m_limitTime = action.duration;
				}
			}
		}
        public override void OnUpdate(float deltaTime)
        {
            //朝向处理
			Vector3 from = m_Target.gameObject.transform.position;
			//
			foreach (var action in m_actionList)
			{
				if (action.isEnd)	//已经执行结束的行为
				{
					// The isActive check keeps a finished child from being ended twice.
					if (action.isActive)
					{
						action.OnEnd();
					}
				}
				else	//未结束的行为
				{
					action.OnUpdate(deltaTime);
				}
			}

			if (m_isForward)
			{
				m_Target.ForwardFrom(from, true);
			}

			base.OnUpdate(deltaTime);
        }

        public override void OnEnd()
        {
            base.OnEnd();

			//朝向处理
			Vector3 from = m_Target.gameObject.transform.position;
			//
			foreach (var action in m_actionList)
			{
				if (action.isActive)
				{
					action.OnEnd();
				}
			}
			if (m_isForward)
			{
				m_Target.ForwardFrom(from, true);
			}
        }

		public override void Pause()
		{
			base.Pause();
			foreach (var action in m_actionList)
			{
				action.Pause();
			}
		}

		public override void Resume()
		{
			base.Resume();
			foreach (var action in m_actionList)
			{
				action.Resume();
			}
		}

		/// <summary>
		/// After trimming whole rounds, each child is reset to at most its own duration, so shorter
		/// children land at their end.
		/// </summary>
		public override void Reset(float runTime, bool isPause)
		{
			base.Reset(runTime, isPause);

			//缩减总行为运行时间
			runTime = TrimAction(runTime);

			//重置每个子行为
			foreach (var action in m_actionList)
			{
				//此时不能重置runTime，因为行为具有复杂性，一旦reset就不恢复了而行为仍在运行
				action.Reset(Mathf.Min(runTime, action.duration), isPause);
			}
		}

		/// <summary>
		/// 并列行为的反向操作是不确定的
		/// </summary>
		public override TAction Reverse()
		{
			return null;
		}

		public override TAction Clone()
		{
			//克隆新行为，重置新行为
			TAction action = TParallel.Create(m_isForward, m_actionList.ConvertAll(a => a.Clone()).ToArray());
			action.Reset(m_runTime, m_isPause);
			//---克隆事件
			action.CloneEvent(this);

			return action;
		}

		/// <summary>
		/// 纯并列行为不允许添加，结果会出错。应组合序列行为和该行为！
		/// </summary>
		/// <param name="action"></param>
		public void Append(TAction action)
		{			
			//已经执行
			if (m_isActive)
			{
				// When already running, the new child is bound and begun at once, and the limit
				// grows by how far it outlasts the remaining time; e.g. 1 s left and a 3 s child
				// add 2 s. When not running, the child's duration is picked up in RunWithTarget or
				// OnBegin.
				action.RunWithTarget(this.m_Target);
				action.OnBegin();
				m_limitTime += Mathf.Max(action.duration - restTime, 0);
			}
			m_actionList.Add(action);
		}

		public override bool RemoveInChild(TAction child)
		{
			bool isFound = false;
			foreach (var action in m_actionList)
			{
				if (object.ReferenceEquals(action, child))
				{
					// The loop breaks right after Remove, so iteration does not continue over the
					// changed list.
					m_actionList.Remove(child);
					isFound = true;
					break;
				}
			}

			//update limit time
			if (isFound)
			{
				// Recomputed as the maximum of the remaining children; an empty list gives 0.
				m_limitTime = 0;
				foreach (var action in m_actionList)
				{
					if (m_limitTime < action.duration)
					{
						m_limitTime = action.duration;
					}
				}
			}

			return isFound;
		}
	}
}
