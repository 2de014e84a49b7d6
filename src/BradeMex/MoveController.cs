/*
 * Drives a role from the move joystick on top of the ThirdPerson camera controller, which supplies
 * the stick forward, the camera fields and the hooks overridden here. OnEnter binds the role, its
 * profession and its skill state, and records the role's base move speed. OnBegin and OnEnd start
 * and stop movement, switching to move-and-fire when the fire joystick given to Create is held.
 * Each update decides whether this stick may turn the role. The rotate and move hooks then route
 * into sneaking, move-fire or a plain move, and restoreData holds the values that DetachRole and
 * AutoAdjust return to.
 */
using UnityEngine;

using UT_Action;
using CyneTra;
using UT_Data;
using UT_State;

namespace BradeMex
{
    public class MoveController : ThirdPerson
    {
        //*************************
        //公开属性、方法
        //*************************

        private MoveController(bool smooth, float rotateSpeed,
            float cameraSpeed, float yawDegree, float pitchDegree,
            float minPitch, float maxPitch,
            float distance, float minDistance, float maxDistance, float height)
            : base(smooth, 0, rotateSpeed, cameraSpeed, yawDegree, pitchDegree,
                   minPitch, maxPitch, distance, minDistance, maxDistance, height)
        {
            // The target camera values start from the constructor arguments.
            m_targetDistance = distance;
            m_targetPitch = pitchDegree;
            m_targetYaw = yawDegree;
        }

        //静态构造对象
        public static MoveController Create(Joystick jFire, bool smooth, float rotateSpeed,
            float cameraSpeed, float yawDegree, float pitchDegree, float minPitch, float maxPitch,
            float distance, float minDistance, float maxDistance, float height )
        {
            var controller = new MoveController(smooth, rotateSpeed, cameraSpeed, yawDegree, pitchDegree, 
                minPitch, maxPitch, distance, minDistance, maxDistance, height) { m_jFire = jFire};
            // the camera starts from the settings saved at the last quit (Joystick.Serialize)
            if (PlayerPrefs.HasKey("Camera_m_Distance"))
            {
                controller.Deserialize();
            }
            return controller;
        }

        //关联焦点角色
        public void AttachRole( Joystick joystick, CyneTra.Role target)
        {
            joystick.AttachController(target.gameObject, this, target);
        }

        //解除焦点角色
        public void DetachRole()
        {
            m_joystick.DetachController();
            // Puts back the speed recorded in OnEnter and drops the cached paint module, so the
            // next access looks it up again.
            m_MoveSpeed = restoreData.m_MoveSpeed;
            m_mdlPaint = null;
        }

        //授权检查
        public override bool OnAuthorize()
        {
            // Needs a living role and the base check to pass. Beyond that, the role must be free
            // (not fixed, not in a skill or hurt state), or be move-firing, or have the fire stick
            // held. So a role in TSkillState can still be steered while the fire stick is touched.
            return !m_role.IsState<TBornState>() && !m_role.IsState<TDeathState>() &&
                    ((!m_role.isFixed && !m_role.IsState<TSkillState>() && !m_role.IsState<THurtState>()) ||
                     m_role.isMoveFire || m_jFire.Touched) && base.OnAuthorize();
        }

        //进入状态
        public override void OnEnter(Joystick joystick, params object[] args)
        {
            base.OnEnter(joystick);
            m_role = args[0] as CyneTra.Role;
            m_role.Focus(joystick);

            m_dProfession = UT_Config.Data.Find<UT_Data.DProfession>(m_role.profession);
            // Kept so that AdjustMoveFire can update the skill state's moveForward.
            m_skillState = m_role.FindState<TSkillState>();

            // The role's PT.MoveSpeed is the base move speed; it is also kept in restoreData for
            // DetachRole and AutoAdjust.
            restoreData.m_MoveSpeed = m_MoveSpeed = m_role[PT.MoveSpeed];
        }

        //退出状态
        public override void OnExit(Joystick joystick)
        {
            base.OnExit( joystick );
            m_role.Free();
            m_role.Stop( );
            // Once the reference is cleared, other calls need a fresh OnEnter before they touch
            // m_role.
            m_role = null;
        }

        //开始控制
        public override void OnBegin(Joystick joystick, float fX, float fY)
        {
            base.OnBegin(joystick, fX, fY);
            m_role.MoveTouched(m_forward, true);

            // With the fire stick held, the role moves toward the stick direction while firing and
            // keeps its current facing; otherwise a plain move starts unless a fire is running.
            if (m_jFire.Touched)
            {
                RoleEx.MoveFire(m_role, m_dProfession, m_forward, m_role.forward);
                AdjustMoveFire( m_forward);
            }
            else if (!m_role.isFire)
            {
                m_role.SwitchState<TMoveState>(m_forward);
            }
        }

        //结束控制
        public override void OnEnd(Joystick joystick, float fX, float fY)
        {
            base.OnEnd( joystick, fX, fY );
            m_role.MoveTouched(m_forward, false);
            // Sends a zero move direction if the role is move-firing.
            AdjustMoveFire( Vector2.zero);

            // On release, a held fire stick gives a plain fire, the running-sneak skill drops back
            // to ready-sneak, and a plain move is stopped.
            if (m_jFire.Touched)
            {
                m_role.FireSkill(m_dProfession.fire);
            }
            else if (m_role.skill == m_dProfession.run_sneak)
            {
                m_role.FireSkill(m_dProfession.ready_sneak);
            }
            else if (m_role.IsState<TMoveState>())
            {
                m_role.Stop();
            }
        }

        public override void OnUpdate(Joystick joystick, float deltaTime)
        {
            Singleton<Assets.Target.App.Game.Utils.SmartProfiler>.singleton.BeginSample(
                Assets.Target.App.Game.Utils.SmartProfiler.Category.Update, "MoveController.Update");
            // When the fire stick is held it owns facing, unless PT.Count is below PT.Consume.
            m_rotateTarget = m_jFire == null || !m_jFire.Touched || (m_role[PT.Count] < m_role[PT.Consume]);

            // While the role's actions are locked and this stick is held, OnRefresh runs unless
            // the role is move-firing, and OnCamera runs before the base update.
            if ( m_role.actionLocked  && joystick.Touched )
            {
                if( !m_role.isMoveFire )
                {
                    OnRefresh( );
                }

                OnCamera(joystick);
            }
            base.OnUpdate(joystick, deltaTime);
            Singleton<Assets.Target.App.Game.Utils.SmartProfiler>.singleton.EndSample(
                Assets.Target.App.Game.Utils.SmartProfiler.Category.Update, "MoveController.Update");
        }

        /// <summary>
        /// With m_rotateTarget false, for example PT.Count 3 against PT.Consume 2 while the fire
        /// stick is held, base turning is skipped and false is returned.
        /// </summary>
        protected override bool OnTouch(Joystick joystick, float deltaTime, float speed)
        {
            if( m_rotateTarget )
            {
                return base.OnTouch(joystick, deltaTime, speed);
            }

            return false;
        }

        public override void OnCamera(Joystick joystick)
        {
            base.OnCamera( joystick );

            // The offset of a running TShake action is added after the base has placed the camera.
            TShake shake = m_role.GetRunAction<TShake>();
            if (shake != null && m_mainCamera != null)
            {
                m_mainCamera.transform.position += shake.offset;
            }
        }

        protected override void OnRotate(Vector2 vForward)
        {
            // When sneaking, the move-fire request is updated and the role turns. When actions are
            // locked, it refreshes and updates move-fire without turning. Otherwise it turns and
            // switches into the move state toward the new direction.
            if( m_role.skill == m_dProfession.ready_sneak || m_role.skill == m_dProfession.run_sneak )
            {
                AdjustMoveFire(vForward);
                base.OnRotate(vForward);
            }
            else if (m_role.actionLocked)
            {
                OnRefresh();
                AdjustMoveFire(vForward);   
            }
            else
            {
                base.OnRotate( vForward );
                m_role.SwitchState<TMoveState>(vForward);
            }
        }

        protected override void OnMove(Vector2 forward, float step)
        {
            // The step is divided by the base move speed, so RoleEx.MoveStep gets a fraction; a
            // step of 3 with speed 6 passes 0.5.
            RoleEx.MoveStep(m_role, m_dProfession, forward, step / m_MoveSpeed);
        }



        /// <summary>
        /// Moves value toward the target by at most the size of delta without passing it, and
        /// returns false only when the two are already equal; value 10, target 12 and delta 5 give
        /// 12.
        /// </summary>
        private bool LerpTo(ref float value, float to, float delta)
        {
            if( value != to)
            {
                delta = Mathf.Min( Mathf.Abs(delta), Mathf.Abs(value - to) );
                if ( value > to )
                {
                    delta *= -1;
                }
                value += delta;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 自动矫正相机位置
        /// </summary>
        /// <param name="deltaTime">时间增量</param>
        private void AutoAdjust(float deltaTime)
        {
            // Distance eases back at the move-speed rate, while pitch and yaw ease at a quarter of
            // the rotate speed.
            LerpTo(ref m_Distance, restoreData.m_Distance, m_MoveSpeed * deltaTime);
            LerpTo(ref m_CameraPitchDegree, restoreData.m_CameraPitchDegree, m_RotateSpeed * 0.25f * deltaTime);
            
            float yaw = (GetYawRadian()) * Mathf.Rad2Deg;
            // Shifts the role's yaw by a full turn when the gap is over 180 so the camera turns
            // the short way; a camera at 170 with a role at -170 gives a target of 190.
            if (Mathf.Abs( m_CameraYawDegree - yaw) > 180)
            {
                yaw += m_CameraYawDegree > 0 ? 360 : -360;
            }
            if (!LerpTo(ref m_CameraYawDegree, yaw, m_RotateSpeed * 0.25f * deltaTime))
            {
                // Once the yaw has arrived it is wrapped, and because C# remainder keeps the sign
                // the result stays between -360 and 360.
                m_CameraYawDegree %= 360;
            }
        }

        /// <summary>
        /// 调整移动开火时的朝向和射击点
        /// </summary>
        private void AdjustMoveFire( Vector2 vForward)
        {
            // Does nothing unless the role is move-firing; the faction flag under the role goes
            // with the request, and the direction is stored on the skill state.
            if ( m_role.isMoveFire )
            {
                sbyte flag = RoleEx.GetFactionFactorOnGround(m_role);
                RequestHelper.MoveForward(m_role, m_role.position, vForward, m_role[PT.MoveSpeed], flag, m_role.forward, 2);
                m_skillState.moveForward = vForward;
            }
        }

        private CyneTra.Role m_role = null;
        private Joystick m_jFire = null;
        private UT_Data.DProfession m_dProfession;
        /// <summary>
        /// Looked up on first access and cached; DetachRole clears the cache.
        /// </summary>
        private Assets.Target.App.Game.Modules.PaintManagerModule mdlPaint { get {
                if (m_mdlPaint == null)
                {
                    m_mdlPaint = Module.FindModule<Assets.Target.App.Game.Modules.PaintManagerModule>( );
                }
                return m_mdlPaint;
            } }
        private Assets.Target.App.Game.Modules.PaintManagerModule m_mdlPaint;
        private TSkillState m_skillState;
    }
}
