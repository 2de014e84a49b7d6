/*
 * Puts a role into idle. It refuses to switch when the role is already idle, and otherwise stops
 * and clears its actions and plays the idle animation. For a controlled role it also sends a
 * move-stop request with the current position, facing, move speed and ground faction factor.
 */
using com.chameleon.moba.entitys;
using CyneTra;

namespace UT_State
{
    /// <summary>
    /// 空闲状态
    /// </summary>
    public class TIdleState : TState
    {
        /// <summary>
        /// 准备
        /// </summary>
        internal override bool OnSwitch(params object[] args)
        {
            // Returning false when already idle means a repeated idle request does not restart the
            // animation or send a second stop request.
            if (m_owner.IsState<TIdleState>())
            {
                return false;
            }
            return base.OnSwitch(args);
        }
        /// <summary>
        /// 进入
        /// </summary>
        internal override void OnEnter(params object[] args)
        {
            m_owner.StopAction();
            m_owner.ClearAction();
            m_owner.Play(PlayID.Idle);
            if (m_owner.controlled)
            {
                sbyte fortFactor = RoleEx.GetFactionFactorOnGround(m_owner);
                RequestHelper.MoveStop(m_owner, m_owner.position, m_owner.forward, m_owner[PT.MoveSpeed], fortFactor);
            }
        }
    }
}
