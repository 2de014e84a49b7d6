/*
 * Runs child actions one after another on one agent, for a duration equal to the sum of the
 * children's. An index tracks the current child; each update ends the finished child, begins the
 * next one and advances it. Pause, resume, end and queries go only to the current child. Reset
 * goes through LocateAction, which walks the timeline and places the right child at the right
 * offset. Reverse reverses both the order and each child, and Clone copies each child.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UT_Action
{
	using CyneTra;
	using UT_Utility;

	public class TSequence : TAction
	{
		/// <summary>
		/// Can reach Count once the last child finishes, which is why every access checks bounds.
		/// </summary>
		private int m_actionIndex;	//当前行为索引
		/// <summary>
		/// Create drops nulls, so the list holds only non-null children.
		/// </summary>
		private List<TAction> m_actionList = new List<TAction>();	//行为集合

		public TSequence()
		{ }
		
        public TAction[] Lookup
        {
            get
            {
				return m_actionList.ToArray();
            }
        }

		/// <summary>
		/// 定位执行行为为了统一的时间轴；
		/// 循环行为无法插入行为；
		/// </summary>
		/// <param name="runTime"></param>
		private TAction LocateAction(float runTime)
		{
			// Walks the children in order, subtracting durations. Children that fit wholly are
			// completed: the current one is ended (begun first if needed), later ones are begun
			// and ended, and earlier ones are left alone. The first child that does not fit
			// becomes current and is reset, paused, to the leftover time; e.g. durations 1, 2, 3,
			// runTime 2.5 and index 0 end child 0 and place child 1 at 1.5.
			int count = m_actionList.Count;
			if (count == 0) return null;
			while (true)
			{
				for(int idx = 0; idx < count; idx++)
				{
					TAction action = m_actionList[idx];
					if (runTime >= action.duration)
					{
						runTime -= action.duration;
						if(idx < m_actionIndex)
						{ }
						else if(idx == m_actionIndex)
						{
							if (!action.isActive)
							{
								action.OnBegin();
							}
							action.OnEnd();
						}
						else
						{
							action.OnBegin();
							action.OnEnd();
						}
						continue;
					}
					m_actionIndex = idx;
					action.Reset(runTime, true);
					return action;
				}
				// runTime beyond the total wraps to the start; e.g. total 5 and runTime 12 plays
				// two full rounds and lands at 2. A total of 0 cannot wrap and stops here.
				m_actionIndex = 0;
				if (m_limitTime <= 0) return null;
				Debugger.LogWarning("完整执行当前串行行为");
			}
		}

		public static TSequence Create(params TAction[] actionList)
		{
			// Nulls are skipped, and the duration is the sum of the rest; an empty or all-null
			// list gives null.
			TSequence i = new TSequence();
			i.m_actionIndex = 0;
			float lt = 0;
			bool isLoad = false;
			foreach (var a in actionList)
			{
				if (a != null)
				{
					lt += a.duration;
					isLoad = true;
					i.m_actionList.Add(a);
				}
			}
			if (isLoad)
			{
				i.OnCreate(lt);
				return i;
			}
			else
			{
				return null;
			}
		}

		public override void RunWithTarget(Agent target)
		{
			// Recomputed after each child is bound, since binding can change a child's duration;
			// the target is then stored directly without calling the base.
			m_limitTime = 0;
			foreach (var action in m_actionList)
			{
				action.RunWithTarget(target);
				m_limitTime += action.duration;
			}
			m_Target = target;
		}

		public override bool IsTarget<T>()
		{
			if(m_actionIndex >= 0 && m_actionIndex < m_actionList.Count)
			{
				TAction action = m_actionList[m_actionIndex];
				if (action != null && action.IsTarget<T>())
				{
					return true;
				}
			}

			return base.IsTarget<T>();
		}

		public override Type GetRunType()
		{
			if (m_actionIndex >= 0 && m_actionIndex < m_actionList.Count)
			{
				TAction action = m_actionList[m_actionIndex];
				if (action != null)
				{
					return action.GetRunType();
				}
			}

			return base.GetRunType();
		}

		public override T GetRunObject<T>()
		{
			if (m_actionIndex >= 0 && m_actionIndex < m_actionList.Count)
			{
				TAction action = m_actionList[m_actionIndex];
				if (action != null)
				{
					return action.GetRunObject<T>();
				}
			}

			return base.GetRunObject<T>();
		}

		/// <summary>
		/// 开始行为中的第一个行为
		/// </summary>
		public override void OnBegin()
		{
			base.OnBegin();

			if (m_actionIndex >= 0 && m_actionIndex < m_actionList.Count)
			{
				TAction action = m_actionList[m_actionIndex];

				if (!action.isActive)
				{
					action.OnBegin();
				}
			}
		}

		/// <summary>
		/// 当某个行为在执行过程中结束后，继续执行下一个行为
		/// </summary>
		/// <param name="deltaTime"></param>
		public override void OnUpdate(float deltaTime)
		{
			// At most one child is handed over per update: the finished one is ended and the next
			// is begun.
			if (m_actionIndex >= 0 && m_actionIndex < m_actionList.Count)
			{
				TAction action = m_actionList[m_actionIndex];

				if (action.isEnd)
				{
					//结束操作
					if (action.isActive)
					{
						// Ended only if still active, so it is not ended twice.
						action.OnEnd();
					}
					//跳转下一个操作索引
					m_actionIndex++;

					//检测下一次行为正确性
					if (m_actionIndex >= 0 && m_actionIndex < m_actionList.Count)
					{
						// Begun here and updated below with the same deltaTime in this frame.
						action = m_actionList[m_actionIndex];
						//开始操作
						action.OnBegin();
					}
					else
					{
						// Past the last child there is nothing to update; only the base update
						// runs.
						action = null;
					}
				}
				//开始动作
				if (action != null && action.isActive)
				{
					action.OnUpdate(deltaTime);
				}
			}

			base.OnUpdate(deltaTime);
		}

		public override void OnEnd()
		{
			base.OnEnd();

			if (m_actionIndex >= 0 && m_actionIndex < m_actionList.Count)
			{
				TAction action = m_actionList[m_actionIndex];
				if (action.isActive)
				{
					action.OnEnd();
				}
			}
		}

		public override void Pause()
		{
			base.Pause();

			//只暂停正在执行的行为
			if (m_actionIndex >= 0 && m_actionIndex < m_actionList.Count)
			{
				TAction action = m_actionList[m_actionIndex];
				action.Pause();
			}
		}

		public override void Resume()
		{
			base.Resume();
			//只重启处理暂停的行为
			if (m_actionIndex >= 0 && m_actionIndex < m_actionList.Count)
			{
				TAction action = m_actionList[m_actionIndex];
				action.Resume();
			}
		}

		public override void Reset(float runTime, bool isPause)
		{
			base.Reset(runTime, isPause);
			//重置时应该定位到需要的行为
			LocateAction(runTime);
		}

		//逆序序列行为
		public override TAction Reverse()
		{
			// A child's Reverse can return null, and Create drops nulls, so a child with no
			// reverse, such as TMoveTo, is left out; if every child gives null, the result is
			// null.
			List<TAction> actionList = new List<TAction>();
			foreach (var action in m_actionList)
			{
				actionList.Add(action.Reverse());
			}
			// The list order is reversed, so the last child runs first.
			actionList.Reverse();

			TAction a = TSequence.Create(actionList.ToArray());
			if (a == null) return null;
			a.Reset(m_runTime, m_isPause);
			//---克隆事件
			a.CloneEvent(this);

			return a;
		}

		public override TAction Clone()
		{
			// Children are copied for the clone.
			List<TAction> actionList = new List<TAction>();
			foreach (var child in m_actionList)
			{
				actionList.Add(child.Clone());
			}
			TAction action = TSequence.Create(actionList.ToArray());
			action.Reset(m_runTime, m_isPause);
			//---克隆事件
			action.CloneEvent(this);

			return action;
		}

		public override bool RemoveInChild(TAction child)
		{
			bool isFound = false;
			foreach (var action in m_actionList)
			{
				if (object.ReferenceEquals(action, child))
				{
					// Removing an earlier child shifts the later ones down, so the index is
					// lowered to keep pointing at the same child.
					if (m_actionList.IndexOf(child) < m_actionIndex)
					{
						m_actionIndex--;
					}
					m_actionList.Remove(child);
					isFound = true;
					// The loop breaks right after Remove, so iteration does not continue over the
					// changed list.
					break;
				}
			}

			//update limit time
			if (isFound)
			{
				// m_actionIndex was lowered above when an earlier child was removed.
				m_limitTime = 0;
				// Recomputed as the sum of the remaining children.
				foreach (var action in m_actionList)
				{
					m_limitTime += action.duration;
				}
			}

			return isFound;
		}

	}
}
