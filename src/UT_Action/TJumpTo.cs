/*
 * Builds a jump toward a ground point given in xz coordinates, taking its y from the height lookup
 * for the "ground" label. Create stores the target, arc height, speed, stay time and flags, and
 * creates the action with zero limit time. OnBegin reads the agent's current position, derives the
 * limit time and the horizontal velocity, and only then hands off to TJumpBy's begin. Clone
 * rebuilds through Create and replays run time, callbacks and events; Reverse logs an error and
 * returns null.
 */
using CyneTra;
using UnityEngine;
using UT_Utility;

namespace UT_Action
{
	/// <summary>
	/// 执行条件:目标单位必须有Move函数;
	/// 跳跃到指定地点，使用完整参数构建.速度为0表示瞬移.
	/// </summary>
	public class TJumpTo : TJumpBy
	{
		/// <summary>
		/// Horizontal speed in units per second; 0 makes the jump take no time.
		/// </summary>
		private float m_speed;  //xz单位最大速度

        /// <summary>
        /// Drops y from the stored 3D point, so its z becomes the Vector2's y; the same holds for
        /// to.
        /// </summary>
        public Vector2 from
        {
            get { return new Vector2(m_v3From.x, m_v3From.z); }
        }

        public Vector2 to
        {
            get { return new Vector2(m_v3To.x, m_v3To.z); }
        }

	    public float speed
	    {
	        get { return m_speed; }
	    }

		public static TJumpTo Create(float speed, float stayTime, 
            Vector2 v2To, float height, bool isFly, bool isForward)
		{
			TJumpTo action = new TJumpTo();
            // Only x and z are given, so the landing height is looked up here; the point's y is
            // stored as the result.
            float y = Helper.GetHeight("ground", v2To.x, v2To.y);
            action.m_v3To = new Vector3(v2To.x, y, v2To.y);
            action.m_fStrength = height;
			action.m_speed = speed;
			action.m_stayTime = stayTime;
            action.m_isFly = isFly;
            action.m_isForward = isForward;

			// The limit time starts at 0, so the Max in OnBegin normally settles on distance
			// divided by speed.
			action.OnCreate(0.0f);
			return action;
		}

		public override void OnBegin()
		{
			// The start is read at begin time, not in Create, so the jump always leaves from
			// wherever the agent stands when it starts.
			m_v3From = m_Target.transform.position;
			Vector2 v2From = m_Target.position;
			Vector2 v2To = new Vector2(m_v3To.x, m_v3To.z);

			float distance = Vector2.Distance(v2From, v2To);
            // A jump in place would get no duration, so twice the arc height stands in for the
            // distance; e.g. height 1 at speed 4 gives 2 / 4 = 0.5 s.
            if (distance == 0)
            {
                distance = m_fStrength * 2;
            }
			// A limit time already larger than distance / speed is kept; e.g. 6 units at speed 3
			// gives 2 s unless m_limitTime already exceeds 2.
			if(m_speed == 0)
			{
				m_limitTime = 0;
			}
            else
			{
				//两者较大
				m_limitTime = Mathf.Max(m_limitTime, distance / m_speed);
			}
			// The zero case avoids dividing by zero. Otherwise, e.g. from (0,0) to (6,0) in 2 s
			// gives velocity (3,0); a jump in place gets zero velocity because the two points
			// match.
			if(m_limitTime == 0)
			{
				m_v2Velocity = Vector2.zero;
			}
			else
			{
				//计算跳跃速度
				m_v2Velocity = (v2To - v2From) / m_limitTime;
			}

			// The base begin runs last, so it sees the limit time, start point and velocity set
			// above.
			base.OnBegin();
		}


		public override TAction Reverse()
		{
			Debugger.LogError("JumpTo不支持反向操作!");
			return null;
		}

		public override TAction Clone()
		{
            Vector2 v2To = new Vector2(m_v3To.x, m_v3To.z);
			//克隆新行为，重置新行为
            TAction action = TJumpTo.Create(m_speed, m_stayTime, v2To, m_fStrength, m_isFly, m_isForward)
                .SetChange(m_changeCall, m_changeArgs)
				.SetBegin(m_beginCall, m_beginArgs)
				.SetEnd(m_endCall, m_endArgs);
			// Reset replays the elapsed run time and pause state onto the copy.
			action.Reset(m_runTime, m_isPause);
            //---克隆事件
            action.CloneEvent(this);

			return action;
		}
	}
}
