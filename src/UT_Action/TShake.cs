/*
 * Computes a decaying shake offset after a delay without moving anything itself; each update
 * stores in offset the change since the previous update, for other code to apply. The duration is
 * delay plus shake time. Type 1 shakes on x, 2 on y, 4 on z, and any other value circles in xy
 * with sine on x and cosine on y.
 */
using UnityEngine;
using CyneTra;

namespace UT_Action
{
    /// <summary>
    /// type
    /// 0 2D摇晃||
    /// 1 X轴摇晃＜＞
    /// 2 Y轴摇晃‖
    /// 4 Z轴摇晃☆
    /// 
    /// delay 延迟时间
    /// time 摇晃时间
    /// strength 摇晃强度
    /// rate 摇晃频率
    /// </summary>
    public class TShake : TAction
    {
        protected byte m_type;
        protected float m_delay;
        protected float m_time =  0.5f;
        protected float m_strength = 0.3f;
        /// <summary>
        /// Multiplies normalized progress into the radians passed to sine; e.g. 30 gives about 30 /
        /// 2π ≈ 4.8 cycles over the shake.
        /// </summary>
        protected float m_rate = 30;

        /// <summary>
        /// The last absolute offset, kept so that offset can report only the change.
        /// </summary>
        private Vector3 m_lastPosition = Vector3.zero;

        public Vector3 offset { get; private set; }

        public TShake() { }

        public static TShake Create(byte type, float delay, float time, float strength, float rate)
        {
            TShake action = new TShake();
            action.m_type = type;
            action.m_delay = delay;
            action.m_time = time;
            action.m_strength = strength;
            action.m_rate = rate;

            action.OnCreate(delay + time);
            return action;
        }

        public override void OnBegin()
        {
            // Reset so the first offset is measured from rest.
            m_lastPosition = Vector3.zero;
            base.OnBegin();
        }

        public override void OnUpdate(float deltaTime)
        {
            float localPassTime = passTime;
            // During the delay nothing is computed, and offset keeps its last value.
            if (localPassTime > m_delay)
            {
                // Runs from 0 to 1 over the shake time; e.g. delay 0.2, time 0.5 and passTime 0.45
                // give 0.5.
                float expectMoveRate = Mathf.Clamp01((localPassTime - m_delay) / m_time);
                float percent = m_rate * expectMoveRate;
                Vector3 newPosition;
                if (m_type == 1)
                {
                    // The amplitude falls linearly from strength to 0; e.g. strength 0.3 at
                    // progress 0.5 gives 0.15.
                    newPosition = new Vector3(Mathf.Sin(percent), 0, 0) * Mathf.Lerp(m_strength, 0f, expectMoveRate);
                }
                else if (m_type == 2)
                {
                    newPosition = new Vector3(0, Mathf.Sin(percent), 0) * Mathf.Lerp(m_strength, 0f, expectMoveRate);
                }
                else if (m_type == 4)
                {
                    newPosition = new Vector3(0, 0, Mathf.Sin(percent)) * Mathf.Lerp(m_strength, 0f, expectMoveRate);
                }
                else
                {
                    newPosition = new Vector3(Mathf.Sin(percent), Mathf.Cos(percent), 0) * Mathf.Lerp(m_strength, 0f, expectMoveRate);
                }
                // Reports the change rather than the position, so adding each offset in turn
                // reproduces the oscillation.
                offset = newPosition - m_lastPosition;
                m_lastPosition = newPosition;
            }
        }

        public override TAction Clone()
        {
            TAction action = TShake.Create(m_type, m_delay, m_time, m_strength, m_rate);
            action.Reset(m_runTime, m_isPause);
            //---克隆事件
            action.CloneEvent(this);
            return action;
        }
    }
}
