/*
 * Scales the agent to a fixed local scale by turning the target into a per-second step at begin,
 * then reusing TScaleBy's incremental scaling. The step depends on the starting scale, so Reverse
 * logs an error and returns null. Clone rebuilds from the target scale.
 */
namespace UT_Action
{
	using UnityEngine;
    using CyneTra;
	using UT_Utility;

	/// <summary>
	/// 只能用于缩放非UI对象
	/// </summary>
	public class TScaleTo : TScaleBy
	{
		public TScaleTo()
		{ }

		public static TScaleTo Create(float limitTime, Vector3 to)
		{
			return Create(limitTime, to.x, to.y, to.z);
		}

		public static TScaleTo Create(float limitTime, float s)
		{
			return Create(limitTime, s, s, s);
		}

		/// <summary>
		/// 只能缩放非UI对象.
		/// </summary>
		public static TScaleTo Create(float limitTime, float sX, float sY, float sZ)
		{
			TScaleTo action = new TScaleTo();
			// Only the target is stored; the step is derived in OnBegin.
			action.m_v3To = new Vector3(sX, sY, sZ);
			action.OnCreate(limitTime);
			return action;
		}

		public override void OnBegin()
        {
            m_v3From = m_Target.gameObject.transform.localScale;
            // E.g. from (1,1,1) to (3,3,3) over 2 s gives step (1,1,1).
            m_v3Step = (m_v3To - m_v3From) / m_limitTime;
			// The base runs after, so it sees the step and recomputes the end as start + step ×
			// limit, which equals the target.
			base.OnBegin();
        }

		public override TAction Reverse()
		{
			Debugger.LogError("ScaleTo不支持反向操作!");
			return null;
		}

		public override TAction Clone()
		{
			TAction action = TScaleTo.Create(this.m_limitTime, this.m_v3To.x, this.m_v3To.y, this.m_v3To.z)
				.SetBegin(m_beginCall, m_beginArgs)
				.SetEnd(m_endCall, m_endArgs);
			action.Reset(m_runTime, m_isPause);
			//---克隆事件
			action.CloneEvent(this);

			return action;
		}

	}
}
