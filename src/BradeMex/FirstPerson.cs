/*
 * Defines the tunable first-person parameters and a controller that turns joystick input into
 * rotation of a target object and a camera placed relative to it. The constructor writes every
 * value both into the live fields and into restoreData, which later serves as the reset copy. A
 * Joystick calls OnEnter to hand over its target and camera, then OnBegin, OnControl and OnEnd to
 * set a normalized stick direction. Each frame, OnUpdate turns that direction into clamped yaw and
 * pitch on the target's local rotation. OnCamera places the camera at the target's position plus
 * offsets along the target's right, up and forward unit axes, with the target's rotation and an
 * extra pitch. OnExit drops the target, after which OnRotate and OnCamera do nothing.
 */
using System;
using UnityEngine;

namespace BradeMex
{
    // 第一人称数据
    public class FirstPersonData
    {
        // 摄像机仰俯角度(单位：角度;范围：[-180, 180]度)
        public float m_CameraPitchDegree;

        // 主角偏航速度(单位：弧度/秒;范围：[0, 1]弧度/秒)
        public float m_YawSpeed;

        // 主角仰俯速度(单位：弧度/秒;范围：[0, 1]弧度/秒)
        public float m_PitchSpeed;

        // 相机水平偏移量(单位：动画包围盒半轴半径/理论无边界)
        public float m_XOffset;

        // 相机垂直偏移量(单位：动画包围盒半轴半径/理论无边界)
        public float m_YOffset;

        // 相机距离偏移量(单位：动画包围盒半轴半径/理论无边界)
        public float m_ZOffset;

        // 偏航旋转角度下限(单位：度;范围：[-180, 180]度)
        public float m_MinYaw;

        // 偏航旋转角度上限(单位：度;范围：[-180, 180]度)
        public float m_MaxYaw;

        // 仰俯旋转角度下限(单位：度;范围：[-180, 180]度)
        public float m_MinPitch;

        // 仰俯旋转角度上限(单位：度;范围：[-180, 180]度)
        public float m_MaxPitch;
    }

    // 第一人称控制器
    public class FirstPerson : FirstPersonData, IController
    {
        // 朝向
        protected Vector2 m_forward;

        // 控制对象
        protected GameObject m_Target;

        // 主相机
        protected Camera m_mainCamera;

        // 当前的摇杆
        protected Joystick m_joystick;

        // 复位数据
        public FirstPersonData restoreData = new FirstPersonData();

        // 摇杆的方向
        protected Vector2 m_JoystickDirection = Vector2.zero;

        // 构造函数
        public FirstPerson(
            // 摄像机仰俯角度(单位：度;范围：[-180, 180]度)
            float pitchDegree,

            // 偏航速度(单位：弧度/秒;范围：[0, 1]弧度/秒)
            float yawSpeed,

            // 仰俯速度(单位：弧度/秒;范围：[0, 1]弧度/秒)
            float pitchSpeed,

            // 控制点水平偏移量(单位：动画包围盒半轴半径/理论无边界)
            float xOffset,

            // 控制点垂直偏移量(单位：动画包围盒半轴半径/理论无边界)
            float yOffset,

            // 控制点距离偏移量(单位：动画包围盒半轴半径/理论无边界)
            float zOffset,

            // 偏航旋转角度下限(单位：度;范围：[-180, 180]度)
            float minYaw,

            // 偏航旋转角度上限(单位：度;范围：[-180, 180]度)
            float maxYaw,

            // 仰俯旋转角度下限(单位：度;范围：[-180, 180]度)
            float minPitch,

            // 仰俯旋转角度上限(单位：度;范围：[-180, 180]度)
            float maxPitch)
        {
            // 摄像机仰俯角度(单位：角度;范围：[-180, 180]度)
            restoreData.m_CameraPitchDegree = m_CameraPitchDegree = pitchDegree;

            // 主角偏航速度(单位：弧度/秒;范围：[0, 1]弧度/秒)
            restoreData.m_YawSpeed = m_YawSpeed = yawSpeed;

            // 主角仰俯速度(单位：弧度/秒;范围：[0, 1]弧度/秒)
            restoreData.m_PitchSpeed = m_PitchSpeed = pitchSpeed;

            // 相机水平偏移量(单位：动画包围盒半轴半径/理论无边界)
            restoreData.m_XOffset = m_XOffset = xOffset;

            // 相机垂直偏移量(单位：动画包围盒半轴半径/理论无边界)
            restoreData.m_YOffset = m_YOffset = yOffset;

            // 相机距离偏移量(单位：动画包围盒半轴半径/理论无边界)
            restoreData.m_ZOffset = m_ZOffset = zOffset;

            // 偏航旋转角度下限(单位：度;范围：[-180, 180]度)
            restoreData.m_MinYaw = m_MinYaw = minYaw;

            // 偏航旋转角度上限(单位：度;范围：[-180, 180]度)
            restoreData.m_MaxYaw = m_MaxYaw = maxYaw;

            // 仰俯旋转角度下限(单位：度;范围：[-180, 180]度)
            restoreData.m_MinPitch = m_MinPitch = minPitch;

            // 仰俯旋转角度上限(单位：度;范围：[-180, 180]度)
            restoreData.m_MaxPitch = m_MaxPitch = maxPitch;
        }

        // 获取朝向
        public Vector2 forward
        {
            // Only a getter exists, so m_forward changes only through this class or a subclass.
            get
            {
                return m_forward;
            }
        }

        // 接管
        public virtual void OnEnter(Joystick joystick, params object[] args)
        {
            // 设置摇杆
            m_joystick = joystick;

            // 物体引用
            m_Target = joystick.Target;

            // 主相机
            m_mainCamera = joystick.MainCamera;
        }

        // 释放
        public virtual void OnExit(Joystick joystick)
        {
            // 还原物体状态
            m_Target = null;
        }

        // 操纵杆按下
        public virtual void OnBegin(Joystick joystick, float fX, float fY)
        {
            // 设置摇杆的方向
            m_JoystickDirection.Set(fX, fY);

            // 规范化方向
            m_JoystickDirection.Normalize();
        }

        // 操纵杆拖拽
        public virtual void OnControl(Joystick joystick, float fX, float fY)
        {
            // 设置摇杆的方向
            m_JoystickDirection.Set(fX, fY);

            // 规范化方向
            m_JoystickDirection.Normalize();
        }

        // 操纵杆弹起
        public virtual void OnEnd(Joystick joystick, float fX, float fY)
        {
            // 设置摇杆的方向
            m_JoystickDirection.Set(0.0f, 0.0f);
        }

        // 更新操纵杆
        public virtual void OnUpdate(Joystick joystick, float deltaTime)
        {
            // 本地偏航角度和本地仰俯角度
            float fYawRadian = 0.0f;
            // Both values arrive in degrees from eulerAngles, wrapped into (-180, 180] so they
            // compare with the limits; a local yaw of 350 arrives as -10, and with no target both
            // are 0. Yaw then grows with stick x and pitch falls with stick y. With m_YawSpeed
            // 0.5, x 1 and deltaTime 0.02 the step is 0.5 × 1 × 0.02 × 57.2958 ≈ 0.573 degrees,
            // and from 29.8 with m_MaxYaw 30 the clamp gives 30. OnRotate runs only for a nonzero
            // direction, OnCamera only while joystick.Touched.
            float fPitchRadian = 0.0f;

            // 获取本地偏航角度和本地仰俯角度
            this.GetLocalYawAndPitchRadian(out fYawRadian, out fPitchRadian);

            // 如果操纵杆方向不为空
            if ((m_JoystickDirection.x != 0.0f) || (m_JoystickDirection.y != 0.0f))
            {
                // 单帧仰俯角度增量(单位：度)
                float fPitchDegreeDeltaPerFrame = m_PitchSpeed * m_JoystickDirection.y * deltaTime * Mathf.Rad2Deg;

                // 单帧偏航角度增量(单位：度)
                float fYawDegreeDeltaPerFrame = m_YawSpeed * m_JoystickDirection.x * deltaTime * Mathf.Rad2Deg;

                // 偏航角度增量
                fYawRadian = Mathf.Clamp(fYawRadian + fYawDegreeDeltaPerFrame, m_MinYaw, m_MaxYaw);

                // 仰俯角度增量
                fPitchRadian = Mathf.Clamp(fPitchRadian - fPitchDegreeDeltaPerFrame, m_MinPitch, m_MaxPitch);

                // 当操纵方向标量不为空时
                this.OnRotate(fPitchRadian, fYawRadian);
            }

            // 当前操作方式被锁定
            if (joystick.Touched)
            {
                // 更新摄像机
                this.OnCamera(joystick);
            }
        }

        // 更新摄像机
        public virtual void OnCamera(Joystick joystick)
        {
            // 如果操控主角环绕自身旋转
            if ((m_Target != null) && (m_mainCamera != null))
            {
                // 控制对象正前方
                Vector3 Forward = m_Target.transform.forward;

                // 控制对象正上方
                Vector3 Up = m_Target.transform.up;

                // 控制对象正右方
                Vector3 Right = m_Target.transform.right;

                // 更新控制目标
                m_mainCamera.transform.position = m_Target.transform.position + Right * m_XOffset + Up * m_YOffset + Forward * m_ZOffset;
                // The camera first takes the target's full world rotation. The position above uses
                // unit axes, so offsets (0, 0.5, -1) place it half a world unit up and one unit
                // behind the target.
                m_mainCamera.transform.rotation = m_Target.transform.rotation;
                // Rotate is applied after the rotation is overwritten, so the pitch stays relative
                // to the target and does not pile up across calls; calling Rotate alone each frame
                // would tilt the camera further each time.
                m_mainCamera.transform.Rotate(Vector3.right, m_CameraPitchDegree, Space.Self);
            }
        }

        // 操纵杆旋转
        protected virtual void OnRotate(float pitchRadian, float yawRadian)
        {
            // 如果操控主角环绕自身旋转
            if (m_Target != null)
            {
                // 旋转环绕自身旋转
                m_Target.transform.localRotation = Quaternion.Euler(pitchRadian, yawRadian, 0.0f);
            }
        }

        // 授权
        public virtual bool OnAuthorize()
        {
            // Always true, so Joystick forwards every press, drag and release to this controller;
            // derived controllers can override it to ignore input.
            return true;
        }

        // 当绘制窗口时(开启渲染和检测键盘输入)
        public virtual void OnOpen()
        {
        }

        // 当关闭窗口时(关闭渲染和检测键盘输入)
        public virtual void OnClose()
        {
        }

        // 当刷新窗口时(开启渲染但不检测键盘输入)
        public virtual void OnRefresh()
        {
        }

        // 获取本地偏航角度和仰俯角度
        private void GetLocalYawAndPitchRadian(out float fYawRadian, out float fPitchRadian)
        {
            // 如果控制目标存在
            if (m_Target != null)
            {
                // 本地旋转
                Quaternion localRotation = m_Target.transform.localRotation;

                // 相机水平角度
                fYawRadian = localRotation.eulerAngles.y;

                // 如果相机水平角度溢出
                if (fYawRadian > 180.0f)
                {
                    // 约束相机水平角度
                    fYawRadian -= 360.0f;
                }

                // 相机俯仰角度
                fPitchRadian = localRotation.eulerAngles.x;

                // 如果相机俯仰角度溢出
                if (fPitchRadian > 180.0f)
                {
                    // 约束相机俯仰角度
                    fPitchRadian -= 360.0f;
                }
            }

            // 否则如果控制目标不存在
            else
            {
                // 返回固定数据
                fYawRadian = 0.0f;

                // 返回固定数据
                fPitchRadian = 0.0f;
            }
        }
    }
}
