/*
 * Turns input from the fire joystick into facing and firing for one focused role. OnEnter takes
 * the role from its first argument and looks up the role's profession. OnBegin computes a
 * camera-relative yaw, faces the role, and fires a move-and-fire skill when the move joystick
 * given to Create is also held, or a plain fire otherwise. While dragging, OnControl only records
 * the target yaw, and OnUpdate turns the role toward it at a capped rate. OnEnd reads back the
 * role's actual yaw and reports the release, and m_State carries touch, drag or idle between these
 * calls.
 */
using System;

using UnityEngine;

namespace BradeMex
{
    public class FireController : IController
    {
        //*************************
        //公开属性、方法
        //*************************

        //带参数构造对象
        private FireController(float rotateSpeed)
        {
            m_RotateSpeed = rotateSpeed;
        }

        /// <summary>
        /// Holds the last aim as (sin yaw, cos yaw): x is sideways and y is forward, so yaw 0
        /// points along +y.
        /// </summary>
        public Vector2 forward
        {
            get { return m_forward; }
        }

        //静态构造对象
        public static FireController Create( Joystick jMove, float rotateSpeed )
        {
            // The constructor is private, so this is the only way to build one; the move joystick
            // is kept for the move-fire check in OnBegin.
            return new FireController( rotateSpeed ) { m_jMove = jMove};
        }

        //关联焦点角色
        public void AttachRole( Joystick joystick, CyneTra.Role target)
        {
            m_jFire = joystick;
            joystick.AttachController( target.gameObject, this, target );
        }

        //解除焦点角色
        public void DetachRole()
        {
            m_jFire.DetachController();
        }

        //授权检查
        public bool OnAuthorize()
        {
            // Refuses control while the role is being born or is dead; it needs OnEnter to have
            // set m_role.
            return !m_role.IsState<UT_State.TBornState>() && !m_role.IsState<UT_State.TDeathState>();
        }

        //进入状态
        public virtual void OnEnter( Joystick joystick ,params object[] args)
        {
            m_role = args[0] as CyneTra.Role;
            m_dProfression = UT_Config.Data.Find<UT_Data.DProfession>(m_role.profession);
        }

        //退出状态
        public virtual void OnExit( Joystick joystick)
        {
            m_role.Stop();
            m_role = null;
        }

        //开始控制
        public virtual void OnBegin(Joystick joystick, float fX, float fY)
        {
            // The stick yaw is relative to the screen, so the camera's yaw is added to make it a
            // world yaw; a stick pushed straight up (0) with the camera at 90 degrees gives about
            // 1.57 radians and a forward of (1, 0).
            m_YawRadian = CalculateYawRadian( fX, fY );
            m_YawRadian += clampAngle(joystick.MainCamera.transform.eulerAngles.y) * Mathf.Deg2Rad;

            m_forward = new Vector2( Mathf.Sin( m_YawRadian ), Mathf.Cos( m_YawRadian ));
            m_State = FST_TOUCH;

            m_role.Forward(forward);
            m_role.FireTouched(m_forward, true);

            // Fires only if no fire is already running. With the move stick held, the
            // MoveController on it supplies the move direction for MoveFire; otherwise the
            // profession's plain fire skill is used.
            if (!m_role.isFire)
            {
                if(m_jMove.Touched)
                {
                    MoveController mc = m_jMove.GetController<MoveController>();
                    RoleEx.MoveFire(m_role, m_dProfression, mc.forward, m_role.forward);
                }
                else
                {
                    m_role.FireSkill(m_dProfression.fire);
                }
            }
        }

        //正在控制
        public virtual void OnControl(Joystick joystick, float fX, float fY)
        {
            // Only the target yaw changes here; OnUpdate does the actual turning.
            m_YawRadian = CalculateYawRadian(fX, fY);
            m_YawRadian += clampAngle( joystick.MainCamera.transform.eulerAngles.y) * Mathf.Deg2Rad;
            m_State = FST_DRAG;

            m_forward = new Vector2(Mathf.Sin(m_YawRadian), Mathf.Cos(m_YawRadian));
        }

        //结束控制
        public virtual void OnEnd(Joystick joystick, float fX, float fY)
        {
            // The aim snaps to the role's actual yaw, so a turn still in progress is dropped.
            m_YawRadian = GetYawRadian();
            m_forward = new Vector2(Mathf.Sin(m_YawRadian), Mathf.Cos(m_YawRadian));
            m_State = FST_IDLE;

            m_role.FireTouched( m_forward, false );
        }

        public virtual void OnCamera(Joystick joystick)
        {
        }

        //帧更新
        public virtual void OnUpdate( Joystick joystick, float deltaTime )
        {
            CyneTra.Singleton<Assets.Target.App.Game.Utils.SmartProfiler>.singleton.BeginSample(
                Assets.Target.App.Game.Utils.SmartProfiler.Category.Update, "FireController.Update");
            if (OnAuthorize() && m_State == FST_DRAG)
            {
                float yawRadian = GetYawRadian( );

                float diffRadian = m_YawRadian - yawRadian;
                // Shifts the target by a full turn across plus or minus pi so the role turns the
                // short way; a target of 3.0 against a current -3.0 differs by 6.0, so the target
                // becomes about -3.28 and the turn is about -0.28.
                if (Mathf.Abs( diffRadian ) > Mathf.PI)
                {
                    m_YawRadian += m_YawRadian > 0 ? -Mathf.PI * 2 : Mathf.PI * 2;
                    diffRadian = m_YawRadian - yawRadian;
                }
                // Gaps of 10 degrees or less are left alone, and each frame turns at most
                // m_RotateSpeed times deltaTime radians without overshooting; a speed of 10 at
                // 0.016 s allows 0.16 rad.
                if (Mathf.Abs( diffRadian ) > Mathf.Deg2Rad * 10)
                {
                    float step = Mathf.Min( m_RotateSpeed * deltaTime, Mathf.Abs( diffRadian ) );
                    yawRadian += diffRadian > 0 ? step : -step;

                    if(m_role != null)
                    {
                        // The Vector3 has z 0, so converting it gives the same (sin, cos) pair
                        // used for m_forward.
                        Vector2 forward = new Vector3(Mathf.Sin( yawRadian ), Mathf.Cos( yawRadian ));
                        OnRotate( forward );
                    }
                }
            }
            CyneTra.Singleton<Assets.Target.App.Game.Utils.SmartProfiler>.singleton.EndSample(
                Assets.Target.App.Game.Utils.SmartProfiler.Category.Update, "FireController.Update");
        }

        //生成窗口
        public virtual void OnOpen()
        {
        }

        //关闭窗口
        public virtual void OnClose()
        {
        }

        //刷新窗口
        public virtual void OnRefresh()
        {
        }

        /// <summary>
        /// Yaw of the stick, measured from +y and positive to the right, in the range -pi to pi;
        /// (1,1) gives pi/4, (-1,0) gives -pi/2, and zero input gives 0.
        /// </summary>
        private float CalculateYawRadian(float fX, float fY)
        {
            if (fX == 0 && fY == 0)
            {
                return 0;
            }

            Vector3 vDir = new Vector3(fX, 0, fY);
            vDir.Normalize();

            float fRad = Mathf.Acos(vDir.z);
            if (vDir.x < 0)
            {
                fRad = -fRad;
            }

            return fRad;
        }

        //角度值矫正
        private float clampAngle(float value)
        {
            if (value > 180f)
            {
                value -= 360f;
            }
            else if (value < -180f)
            {
                value += 360f;
            }

            value %= 360f;
            return value;
        }

        //矫正射击方向
        protected float GetYawRadian( )
        {
            if (m_role != null)
            {
                Quaternion q = m_role.transform.localRotation;
                float actual = q.eulerAngles.y;
                if (actual > 180)
                {
                    actual -= 360;
                }
                return actual * Mathf.Deg2Rad;
            }
            return 0;
        }
        

        /// <summary>
        /// Sets the local facing and also passes it to RequestHelper.FaceTo.
        /// </summary>
        protected virtual void OnRotate(Vector2 forward)
        {
            m_role.Forward(forward);
            RequestHelper.FaceTo(m_role, forward);
        }

        private const int FST_TOUCH = 1;
        private const int FST_DRAG = 2;
        private const int FST_IDLE = 3;

        protected Vector2 m_forward;
        /// <summary>
        /// The constructor always overwrites this default with the value given to Create.
        /// </summary>
        protected float m_RotateSpeed = 10;
        protected float m_YawRadian = 0f;

        private CyneTra.Role m_role = null;
        private Joystick m_jMove = null;
        private Joystick m_jFire = null;
        private UT_Data.DProfession m_dProfression;
        private int m_State = FST_IDLE;
    }
}
