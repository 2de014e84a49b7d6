/*
 * Changes the agent's local scale by a per-second step on each axis, in increments through
 * ScaleBy, and applies the remainder at the end. OnBegin records the start scale and the end
 * scale. Reset sets the scale absolutely by interpolating between them. Reverse negates the step,
 * and Clone copies it.
 */
namespace UT_Action
{
	using UnityEngine;
    using CyneTra;

	/// <summary>
	/// 缩放动作，可以缩放vector3
	/// </summary>
	public class TScaleBy : TAction
	{
		protected Vector3 m_v3From;
		protected Vector3 m_v3To;
		/// <summary>
		/// Change per second on each axis, not the total.
		/// </summary>
		protected Vector3 m_v3Step;
        private float m_lastProgress;

        public TScaleBy()
		{ }

		public static TScaleBy Create(float limitTime, Vector3 step)
		{
			return Create(limitTime, step.x, step.y, step.z);
		}

		/// <summary>
		/// A single value scales all three axes alike.
		/// </summary>
		public static TScaleBy Create(float limitTime, float step){
			return Create (limitTime, step, step, step);
		}

        public static TScaleBy Create(float limitTime, float stepX, float stepY, float stepZ)
        {
            TScaleBy action = new TScaleBy();
            action.m_v3Step = new Vector3(stepX, stepY, stepZ);
            action.OnCreate(limitTime);
            return action;
        }

        public override void OnBegin()
        {
            m_lastProgress = 0f;
            base.OnBegin();

            this.m_v3From = m_Target.gameObject.transform.localScale;
            // E.g. start (1,1,1) with step (0.5,0.5,0.5) over 2 s ends at (2,2,2).
            this.m_v3To = m_v3From + this.m_v3Step * this.m_limitTime;
        }

        public override void OnUpdate(float deltaTime)
        {
			float progress = this.progress;
            // Applies the share of the total change gained since the last update; e.g. progress
            // 0.5 to 0.75 with a total of (1,1,1) adds 0.25 on each axis.
            m_Target.ScaleBy(m_v3Step * m_limitTime * (progress - m_lastProgress));
            m_lastProgress = progress;
        }

		public override void OnEnd()
		{
			base.OnEnd();

            // Adds what is left, so the total equals step × limit time; progress 1 makes a
            // repeated OnEnd add nothing.
            m_Target.ScaleBy(m_v3Step * m_limitTime * (1 - m_lastProgress));
            m_lastProgress = 1.0f;
		}

		public override void Reset(float runTime, bool isPause)
		{
			base.Reset(runTime, isPause);

			if(isActive)
			{
                // Sets the scale absolutely between the start and end scales recorded at the last
                // begin, using the progress after the base reset.
                m_Target.ScaleTo(Vector3.Lerp(m_v3From, m_v3To, progress));
			}
		}

		public override TAction Reverse()
		{
			TAction action = TScaleBy.Create(this.m_limitTime, -this.m_v3Step.x, -this.m_v3Step.y, -this.m_v3Step.z)
				.SetBegin(m_beginCall, m_beginArgs)
				.SetEnd(m_endCall, m_endArgs);
			action.Reset(m_runTime, m_isPause);
			//---克隆事件
			action.CloneEvent(this);

			return action;
		}

		public override TAction Clone()
		{
			TAction action = TScaleBy.Create(this.m_limitTime, this.m_v3Step.x, this.m_v3Step.y, this.m_v3Step.z)
				.SetBegin(m_beginCall, m_beginArgs)
				.SetEnd(m_endCall, m_endArgs);
			action.Reset(m_runTime, m_isPause);
			//---克隆事件
			action.CloneEvent(this);

			return action;
		}
	}
}
