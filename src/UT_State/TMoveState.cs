/*
 * Drives a role while it runs. OnSwitch stores the move direction and, for a controlled role,
 * sends a move-forward request on every call, even when the role is already moving. OnEnter starts
 * a one-second tracking timer for controlled roles and starts the run or buffed-run animation.
 * OnUpdate keeps the right animation playing each frame. It returns the local player to idle once
 * the move touch is released, and moves uncontrolled roles by dead reckoning. OnExit kills the
 * timer, and run-animation events registered in OnRegister play the profession's move audio.
 */
using com.chameleon.moba.entitys;
using UnityEngine;
using UT_Action;
using UT_Config;
using CyneTra;
using UT_Data;
using UT_Modules;
using Assets.Target.App.Game.Modules;


namespace UT_State
{
    /// <summary>
    /// 移动状态
    /// </summary>
    public class TMoveState : TState
    {
        /// <summary>
        /// The timer id is a fixed constant, so it is shared by every move state; OnExit kills it
        /// by this same id.
        /// </summary>
        const int                                   m_synchronous_id = 123;
        /// <summary>
        /// Seconds before the tracking packet is sent; OnEnter converts it to milliseconds, so 1f
        /// becomes 1000.
        /// </summary>
        const float                                 m_delayTime = 1f;
        private Vector2                             m_fwdMove;
        private DProfession                         m_dProfression;
        private PaintManagerModule                  m_mdlPaint = null;
        private TSkillState                         m_skillState;
        //--Helper--
        private PaintManagerModule mdlPaint
        {
            // The module is looked up on first use and then cached.
            get
            {
                if (m_mdlPaint == null)
                {
                    m_mdlPaint = CyneTra.Module.FindModule<PaintManagerModule>();
                }
                return m_mdlPaint;
            }
        }
        /// <summary>
        /// The skill state is looked up on first use and cached, so the owner must already have a
        /// TSkillState registered when this is first read.
        /// </summary>
        private TSkillState skillState
        {
            get
            {
                if (m_skillState == null)
                {
                    m_skillState = m_owner.FindState<TSkillState>();
                }
                return m_skillState;
            }
        }
        //
        internal override void OnRegister(CyneTra.Role owner)
        {
            base.OnRegister(owner);
            m_dProfression = Data.Find<DProfession>(m_owner.profession);
            // The same audio callback is hooked to both the Run and Run_Buff animations, so
            // footstep audio follows whichever of the two is playing.
            m_owner.AddEvent(PlayID.Run, 1, true,
                (progress) => { return true; },
                OnRunAudio)
                .AddEvent(PlayID.Run_Buff, 1, true,
                (progress) => { return true; },
                OnRunAudio);
        }
        /// <summary>
        /// The request is sent before the already-moving check below, so a direction change on a
        /// controlled role reaches the server and updates m_fwdMove even though the switch itself
        /// is refused.
        /// </summary>
        internal override bool OnSwitch(params object[] args)
        {
            Vector2 fwd = (Vector2)args[0];
            m_fwdMove = fwd;
            #region 同步
            if (m_owner.controlled)
            {
                sbyte fortFactor = RoleEx.GetFactionFactorOnGround(m_owner);
                RequestHelper.MoveForward(m_owner, m_owner.position, m_fwdMove, m_owner[PT.MoveSpeed], fortFactor, m_owner.forward);
            }
            #endregion;
            if (m_owner.IsState<TMoveState>())
            {
                return false;
            }
            return base.OnSwitch(args);
        }
        internal override void OnEnter(params object[] args)
        {
            #region 简易的同步机制：同一个动作当一个动作开始x秒后发送一个"跟踪包"，防止玩家没有更新位置
            if (m_owner.controlled)
            {
                Timer.SetTimer(m_synchronous_id,
                    (int)(m_delayTime * 1000), (id, es) => { OnSynchronous(id, es); });
            }
            #endregion
            // The run animation is restarted only when the owner is not already in TMoveState.
            if (!m_owner.IsState<TMoveState>())
            {
                m_owner.StopAction();
                m_owner.ClearAction();
                if (skillState.isBuff)
                {
                    m_owner.Play(PlayID.Run_Buff);
                }
                else
                {
                    m_owner.Play(PlayID.Run);
                }
            }
        }
        internal override void OnUpdate(float deltaTime)
        {
            // Whenever ResetPlay reports true, the animation events are reset as well.
            if (m_owner.ResetPlay())
            {
                m_owner.ResetEvent();
            }
            // The animation is chosen every frame, so a buff that starts or ends mid-run swaps
            // between Run and Run_Buff at once.
            if (skillState.isBuff)
            {
                m_owner.Play(PlayID.Run_Buff);
            }
            else
            {
                m_owner.Play(PlayID.Run);
            }
            //位置
            if (m_owner.controlled)
            {
                // Only the local player drops to idle when the move touch is released; other
                // controlled roles stay in this state.
                if (m_owner.isSelf)
                {
                    if (!m_owner.moveTouched)
                    {
                        m_owner.SwitchState<TIdleState>();
                    }
                }
            }
            else
            {
                // Uncontrolled roles advance by speed times frame time along the last received
                // direction; for example, a speed of 5 over 0.02 s moves them 0.1 units.
                float distance = m_owner[PT.MoveSpeed] * deltaTime;
                m_owner.MoveStep(m_fwdMove, distance);
            }
            base.OnUpdate(deltaTime);
        }
        internal override void OnExit(TState next)
        {
            if (m_owner.controlled)
            {
                // Only controlled roles started the timer in OnEnter, so only they kill it here.
                Timer.KillTimer(m_synchronous_id);
            }
            base.OnExit(next);
        }
        private void OnRunAudio(Agent agent, params object[] args)
        {
            m_owner.PlayAudio(m_dProfression.move_audio);
        }
        private void OnSynchronous(int id, float escapeTime)
        {
            sbyte fortFactor = RoleEx.GetFactionFactorOnGround(m_owner);
            // Sends the same move-forward request as OnSwitch with the current position and
            // facing, plus a trailing 1.
            RequestHelper.MoveForward(m_owner, m_owner.position, m_fwdMove, m_owner[PT.MoveSpeed], fortFactor, m_owner.forward, 1);
        }
    }
}
