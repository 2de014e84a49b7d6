/*
 * Moves a target in a jump arc to a ground point reached at velocity times limit time, rising by a
 * sine of the strength, with an optional hold at the apex. RunWithTarget asks the begin, change
 * and end callbacks for durations and stretches the limit time to fit them. OnBegin fixes the
 * start and landing points and the phase times. OnUpdate fires the change callback once and
 * positions the target, and OnEnd snaps it to the landing point.
 */
using UnityEngine;
using CyneTra;
using UT_Utility;

namespace UT_Action
{
    public class TJumpBy : TAction
    {
        /// <summary>
        /// The change callback, its arguments and the duration it returned; it fires once mid-jump
        /// in OnUpdate.
        /// </summary>
        protected PlayAction m_changeCall;
        protected object[] m_changeArgs;
        protected float m_changeTime;
        protected Vector3 m_v3From;
        protected Vector3 m_v3To;

        protected Vector2 m_v2Velocity;
        protected float m_fStrength;
        protected bool m_isFly;

        protected bool m_isForward = true;

        /// <summary>
        /// Reset in OnBegin so the change callback fires once per run.
        /// </summary>
        bool m_isChange;
        /// <summary>
        /// Time at which the jump, including the stay, ends.
        /// </summary>
        float m_hitTime;
        /// <summary>
        /// Elapsed time after which the change callback fires.
        /// </summary>
        float m_flyTime;
        /// <summary>
        /// Phase offset that lets a fly-mode arc start partway up.
        /// </summary>
        float m_floatTime;

        protected float m_stayTime;
        /// <summary>
        /// Cleared by ReplaceEnd, after which Complete does nothing.
        /// </summary>
        bool m_isRise = true;
        /// <summary>
        /// ForbidMove clears it, leaving only facing updates.
        /// </summary>
        bool m_isMove = true;

        public TJumpBy()
        {
        }

        public static TJumpBy Create(float limitTime, float stayTime, Vector2 velocity, float height, bool isFly, bool isForward)
        {
            TJumpBy act = new TJumpBy();
            act.m_v2Velocity = velocity;
            act.m_fStrength = height;
            act.m_isFly = isFly;
            act.m_isForward = isForward;
            act.m_stayTime = stayTime;
            act.OnCreate(limitTime);
            return act;
        }

        public override void RunWithTarget(Agent target)
        {
            m_Target = target;
            if (m_beginCall != null)
            {
                // Called with false here, and each return value is taken as a phase duration.
                m_beginTime = m_beginCall(this, false, m_beginArgs);
            }
            if (m_changeCall != null)
            {
                m_changeTime = m_changeCall(this, false, m_changeArgs);
            }
            if (m_endCall != null)
            {
                m_endTime = m_endCall(this, false, m_endArgs);
            }
            // Limit 1 with begin 0.3, change 0.5 and end 0.4 becomes 1.2.
            m_limitTime = System.Math.Max(m_limitTime, m_beginTime + m_changeTime + m_endTime);
        }

        public TAction SetChange(PlayAction call, params object[] args)
        {
            m_changeCall = call;
            m_changeArgs = args;
            return this;
        }

        public override void OnBegin()
        {
            base.OnBegin();
            m_v3From = m_Target.transform.position;
            // The landing point uses the limit time before the stay is added, so the stay does not
            // lengthen the distance: velocity (2,0) for 1.5 from the origin lands at (3,0).
            Vector2 pos = m_Target.position + m_v2Velocity * m_limitTime;
            float height = Helper.GetHeight("ground", pos.x, pos.y);
            m_v3To = new Vector3(pos.x, height, pos.y);
            m_isChange = false;
            m_limitTime += m_stayTime;
            if (m_isFly)
            {
                // With limit 2, change 0.5 and end 0.3, the hit time is 1.2 and the change fires
                // at 0.97.
                m_flyTime = m_limitTime - m_changeTime - m_endTime - 0.23f;
                m_hitTime = m_limitTime - m_changeTime - m_endTime;
                float height2 = Helper.GetHeight("ground", m_v3From.x, m_v3From.z);
                // Gives the phase of an arc already at this height: 1 above ground with strength 2
                // gives asin 0.5, so floatTime is hitTime/6. A height above ground greater than
                // the strength starts the arc at its apex.
                float angle = Mathf.Asin(Mathf.Clamp((m_v3From.y - height2) / m_fStrength, -1f, 1f));
                m_floatTime = m_hitTime * angle / Mathf.PI;
                // The arc is measured from the ground, and m_floatTime skips the part already
                // risen.
                m_v3From.y = height2;
            }
            else
            {
                // Without fly, the change fires after the begin duration, and the hit time
                // excludes only the end duration.
                m_flyTime = m_beginTime;
                m_hitTime = m_limitTime - m_endTime;
                m_floatTime = 0;
            }
        }

        public override void OnUpdate(float deltaTime)
        {
            if (isPause) return;
            float passTime = this.passTime;
            if (!m_isChange && passTime > m_flyTime)
            {
                if (m_changeCall != null)
                {
                    m_changeCall(this, true, m_changeArgs);
                }
                m_isChange = true;
            }
            float jumpTime = m_hitTime - m_stayTime;
            // Between half the jump time and that plus the stay, the target is not moved and holds
            // at the apex: with jump 1 and stay 0.4, it holds from 0.5 to 0.9.
            if (passTime <= 0.5f * jumpTime || passTime >= 0.5f * jumpTime + m_stayTime)
            {
                float k = Mathf.Clamp01(passTime / jumpTime);
                float kJump = Mathf.Clamp01((passTime + m_floatTime) / jumpTime);
                float kFall = Mathf.Clamp01((passTime + m_floatTime - m_stayTime) / jumpTime);
                // Rising uses kJump capped at 0.5; falling subtracts the stay, so it resumes from
                // 0.5: at pass 1.2 with jump 1 and stay 0.4, kFall is 0.8.
                float valueK = k < 0.5f ? Mathf.Min(kJump, 0.5f) : kFall;

                Vector3 pos = Vector3.Lerp(m_v3From, m_v3To, valueK);
                // The sine is 0 at both ends and 1 at 0.5, so the peak is m_fStrength above the
                // straight line.
                float addH = Mathf.Sin(Mathf.PI * valueK) * m_fStrength;
                if (m_isFly)
                {
                    float gh = Helper.GetHeight("ground", pos.x, pos.z);
                    float maxH = gh + addH;
                    // Keeps the arc above ground that rises higher than the line between the
                    // endpoints.
                    pos.y = System.Math.Max(pos.y + addH, maxH);
                }
                else
                {
                    pos.y = pos.y + addH;
                }
                if (m_isMove)
                {
                    m_Target.MoveTo(pos);
                }
                if (m_isForward)
                {
                    m_Target.Forward(m_v2Velocity.x, m_v2Velocity.y);
                }
            }
            base.OnUpdate(deltaTime);
        }

        public override void OnEnd()
        {
            base.OnEnd();
            if (m_isMove)
            {
                m_Target.MoveTo(m_v3To);
            }
        }

        public override TAction Reverse()
        {
            // Only the velocity is negated, and the landing is recomputed from the position at
            // begin.
            TAction act = Create(m_limitTime, m_stayTime, -m_v2Velocity, m_fStrength, m_isFly, m_isForward).SetChange(m_changeCall, m_changeArgs).SetBegin(m_beginCall, m_beginArgs).SetEnd(m_endCall, m_endArgs);
            act.Reset(m_runTime, m_isPause);
            act.CloneEvent(this);
            return act;
        }

        public override TAction Clone()
        {
            TAction act = Create(m_limitTime, m_stayTime, m_v2Velocity, m_fStrength, m_isFly, m_isForward).SetChange(m_changeCall, m_changeArgs).SetBegin(m_beginCall, m_beginArgs).SetEnd(m_endCall, m_endArgs);
            act.Reset(m_runTime, m_isPause);
            act.CloneEvent(this);
            return act;
        }

        public override void Complete()
        {
            // Only runs the base completion while the end callback has not been replaced.
            if (m_isRise)
            {
                base.Complete();
            }
        }

        public override void ReplaceEnd(PlayAction call, params object[] args)
        {
            m_isRise = false;
            base.ReplaceEnd(call, args);
        }

        public void ForbidMove()
        {
            m_isMove = false;
        }
    }
}
