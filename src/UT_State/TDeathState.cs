/*
 * Tears down a role's presence when it dies. OnSwitch clears queued actions before the base
 * switch. OnEnter resets the current skill and plays death audio for the local player, then hides
 * the body mesh and detaches the HUD. For a controlled role it also releases both fire and move
 * touches, so no input keeps driving it. It then queues the death animation through a shared
 * callback and plays a coloured death effect.
 */
using com.chameleon.moba.entitys;
using UT_Action;
using UT_Config;
using CyneTra;
using UT_Data;
using UT_Modules;

namespace UT_State
{
    /// <summary>
    /// 死亡状态
    /// </summary>
    public class TDeathState : TState
    {
        /// <summary>
        /// The delegate is static and shared by every death state, so it plays on the action's
        /// Target rather than on m_owner, and one instance serves all roles.
        /// </summary>
        private static PlayAction          m_playActionCB = (action, isPlay, vargs) => { return action.Target.Play(PlayID.Death, isPlay); };    //动作回调
        /// <summary>
        /// 准备
        /// </summary>
        internal override bool OnSwitch(params object[] args)
        {
            m_owner.ClearAction();
            return base.OnSwitch(args);
        }
        /// <summary>
        /// 进入
        /// </summary>
        internal override void OnEnter(params object[] args)
        {
            DProfession dProfession = Data.Find<DProfession>(m_owner.profession);
            #region 停止技能使用
            if (m_owner.isSelf)
            {
                Skill.current.Reset();
                m_owner.PlayAudio(dProfession.death_audio);
            }
            #endregion
            #region 模型
            m_owner.HideNode(dProfession.bodyMeshPath);
            #endregion
            #region HUD
            HUDModule mdlHUD = CyneTra.Module.FindModule<HUDModule>();
            mdlHUD.Detach(m_owner);
            #endregion
            #region 摇杆
            // Sending false for both touches, with the role's current fire and move directions,
            // ends any aim or movement still held when the role dies.
            if (m_owner.controlled)
            {
                m_owner.FireTouched(m_owner.fireForward, false);
                m_owner.MoveTouched(m_owner.moveForward, false);
            }
            #endregion;
            #region Action
            m_owner.PostAction(TDelay.Create(0f).SetBegin(m_playActionCB));
            #endregion
            #region Effect
            Effect update = Effect.Create(//fx_death
                2009,
                m_owner
                );
            if (update != null)
            {
                update.SetColor(RoleEx.GetEffectColor(m_owner, true));
                update.Play();
            }
            #endregion
        }
        /// <summary>
        /// Adds nothing beyond the base exit.
        /// </summary>
        internal override void OnExit(TState next)
        {
            base.OnExit(next);
        }
    }
}
