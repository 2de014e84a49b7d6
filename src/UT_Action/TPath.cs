/*
 * Walks the agent along a polyline of xz vertices at a constant speed. When bound to a target it
 * builds a TSequence of TMoveTo legs, and its duration is that sequence's duration. Begin, update
 * and end are passed to the sequence. Clone rebuilds from the vertex list.
 */
using System.Collections.Generic;

namespace UT_Action
{
	using UnityEngine;
	using CyneTra;
	using UT_Utility;

	/// <summary>
	/// 执行条件:目标单位必须有MoveTo、MoveBy函数;
	/// 一个路径包含若干个顶点
	/// 顶点数至少为1个
	/// </summary>
	public class TPath : TAction
	{
		protected List<Vector2> m_Vertexs = new List<Vector2>();	//路径集合

		/// <summary>
		/// Built in RunWithTarget; it stays null before binding and when no leg has nonzero length.
		/// </summary>
		private TSequence m_sequence;	//执行顺序

		protected float m_speed;	//每段路径行进速度
		private bool m_goTo;		//起点位置是否用MoveTo

		public TPath()
		{
		}

		public TAction[] Lookup
		{
			get { return m_sequence.Lookup; }
		}

		public static TPath Create(float speed, bool goTo, params Vector2[] vertexs)
		{
			// An empty vertex list gives null, so callers must check the result.
			if(vertexs.Length == 0) return null;

			TPath action = new TPath();
			action.m_speed = speed;
			action.m_goTo = goTo;
			action.m_Vertexs.AddRange(vertexs);

			action.OnCreate(0);
			return action;
		}

		public override void RunWithTarget(Agent target)
		{
			m_Target = target;

			int count = m_Vertexs.Count;
			List<TMoveTo> mtList = new List<TMoveTo>();
			Vector2 from;
            // With goTo the first vertex is the start and the agent is placed there in OnBegin;
            // otherwise the first leg starts from the agent's position at bind time.
            if (m_goTo)
            {
                from = m_Vertexs[0];
            }
            else
            {
                from = target.position;
            }
			Vector2 to;
			float distance;
			float time;
			for (int i = m_goTo ? 1 : 0; i < count; i++)
			{
				to = m_Vertexs[i];
				distance = Vector2.Distance(from, to);
				// E.g. (0,0) to (3,4) at speed 5 takes 1 s; zero-length legs give time 0 and are
				// skipped.
				time = distance / m_speed;
				if (time != 0)
				{
					mtList.Add(TMoveTo.Create(time, to, true));
				}
				// The start moves on even for a skipped leg, so the next leg begins at this
				// vertex.
				from = to;
			}
			// Create returns null when there are no legs, e.g. a single vertex with goTo.
			m_sequence = TSequence.Create(mtList.ToArray());
			if (m_sequence == null)
			{
				this.Stop();
				Debugger.LogError("路径不对!");
				return;
			}
			m_sequence.RunWithTarget(target);
			// Taken after binding, since the sequence recomputes its total there.
			m_limitTime = m_sequence.duration;
		}

		public override void OnBegin()
		{
			base.OnBegin();

			if (m_sequence != null)
			{
				if (m_goTo)
				{
					// Placed first so that the first TMoveTo reads this vertex as its start.
					m_Target.MoveTo(m_Vertexs[0]);
				}
				m_sequence.OnBegin();
			}
		}
        public override void OnUpdate(float deltaTime)
        {
			if (m_sequence != null)
			{
				m_sequence.OnUpdate(deltaTime);
			}
        }

        public override void OnEnd()
        {
			if (m_sequence != null)
			{
				m_sequence.OnEnd();
			}
			base.OnEnd();
        }

		public override TAction Reverse()
		{
			return null;
		}

		public override TAction Clone()
		{
			TAction action = TPath.Create(m_speed, m_goTo, m_Vertexs.ToArray())
				.SetBegin(m_beginCall, m_beginArgs)
				.SetEnd(m_endCall, m_endArgs);
			action.Reset(m_runTime, m_isPause);
			//---克隆事件
			action.CloneEvent(this);

			return action;
		}

	}
}
