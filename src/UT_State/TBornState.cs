/*
 * Prepares a role as it spawns. OnSwitch clears queued actions and shows the role before the base
 * switch runs. OnEnter then places the role at the x and z passed in args and faces it by faction.
 * It shows the body mesh named in its profession data and attaches its HUD. For the local player
 * it refreshes the move joystick and plays the birth audio. Last, it sets max HP from the current
 * HP, queues a wait animation and plays a faction-coloured birth effect.
 */
using com.chameleon.moba.entitys;
using UT_Action;
using UT_Config;
using CyneTra;
using UT_Data;
using BradeMex;
using UT_Modules;

namespace UT_State
{
    ///<summary>
    ///诞生状态
    ///</summary>
    public class TBornState : TState
    {
        /// <summary>
        /// 准备
        /// </summary>
        internal override bool OnSwitch(params object[] args)
        {
            m_owner.ClearAction();
            m_owner.Show();
            return base.OnSwitch(args);
        }
        /// <summary>
        /// 进入
        /// </summary>
        internal override void OnEnter(params object[] args)
        {
            // args[0] and args[1] are unboxed straight to float, so callers must pass boxed
            // floats; a boxed int or double here throws InvalidCastException.
            float x = (float)args[0];           //位置X
            float z = (float)args[1];           //位置Z
            #region 位置
            m_owner.MoveTo(x, z);
            #endregion
            #region 朝向
            // Red roles face negative z and all other factions face positive z, so the two sides
            // start looking toward each other along the z axis.
            if (RoleEx.GetFaction(m_owner) == Faction.Red)
            {
                m_owner.Forward(0, -1);
            }
            else
            {
                m_owner.Forward(0, 1);
            }
            #endregion
            #region 模型
            DProfession dProfession = Data.Find<DProfession>(m_owner.profession);
            m_owner.ShowNode(dProfession.bodyMeshPath);
            #endregion
            #region HUD
            HUDModule mdlHUD = CyneTra.Module.FindModule<HUDModule>();
            mdlHUD.Attach(m_owner);
            #endregion
            #region 音效
            if (m_owner.isSelf)
            {
                Joystick.Refresh("JMove");
                m_owner.PlayAudio(dProfession.born_audio);
            }
            #endregion
            #region HP
            // Whatever Hp holds when the role spawns becomes the cap, so Hp has to be filled in
            // before this state is entered.
            m_owner[PT.MaxHp] = m_owner[PT.Hp];
            #endregion
            #region Action
            // A zero-delay action starts the wait animation through the owner's action queue
            // rather than playing it directly.
            m_owner.PostAction(TDelay.Create(0f).SetBegin((_, isPlay, vargs) => { return m_owner.Play(PlayID.Wait, isPlay); }));
            #endregion
            #region Effect
            Effect update = Effect.Create(//fx_born
                2008,
                m_owner
                );
            // Effect.Create may return null, in which case no birth effect is shown.
            if (update != null)
            {
                update.SetColor(RoleEx.GetEffectColor(m_owner));
                update.Play();
            }
            #endregion
        }
    }
}
