/*
 * Draws an immediate-mode tuning panel for a third-person controller taken from a joystick, and
 * declares a plain data holder whose fields mirror those tunables. Each render pass looks up the
 * ThirdPerson controller and draws one row per parameter: a two-decimal label, a slider that
 * writes back, and a reset button that copies from restoreData. Yaw, pitch and distance are
 * applied together through Restore, and the camera is updated last unless the controller is free.
 */
using UnityEngine;
using UT_UI;
using BradeMex;

namespace BradeMex
{
    //第三人称的窗口
    public class ThirdPersionWindow : UIWindow
    {
        /// <summary>
        /// Source of the ThirdPerson controller; set only in OnCreate and null if no Joystick was
        /// passed.
        /// </summary>
        private Joystick m_joystick;

        public ThirdPersionWindow() : base()
        {

        }

        /// <summary>
        /// Expects the joystick as the first argument; an empty args array throws, and a
        /// non-Joystick first argument leaves the field null so every render returns early.
        /// </summary>
        protected override void OnCreate(params object[] args)
        {
            m_joystick = args[0] as Joystick;
        }

        protected override void OnRender(int nID)
        {
            // Nothing is drawn until a joystick is set.
            if (m_joystick == null)
            {
                return;
            }
            // Fixed pixel widths for the reset buttons and value labels keep the sliders aligned
            // across rows.
            float restoreWidth = 50.0f;
            float lableWidth = 150.0f;

            // Looked up on every render, so the panel follows whatever controller the joystick
            // currently holds and stays empty when there is none.
            ThirdPerson third = m_joystick.GetController<ThirdPerson>();
            if (third != null)
            {
                GUILayout.BeginHorizontal();
                // The label shows the value before this frame's slider change, formatted to two
                // decimals, e.g. 3.14159 appears as 3.14.
                GUILayout.Label(string.Format("移动速度:{0:F2} ", third.m_MoveSpeed), GUILayout.Width(lableWidth));
                third.m_MoveSpeed = GUILayout.HorizontalSlider(third.m_MoveSpeed, 0, 30);
                // The button is checked after the slider, so a click in the same frame overrides
                // any drag with the stored value.
                if (GUILayout.Button("重置", GUILayout.Width(restoreWidth)))
                {
                    third.m_MoveSpeed = third.restoreData.m_MoveSpeed;
                }
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
                GUILayout.Label(string.Format("旋转速度:{0:F2} ", third.m_RotateSpeed), GUILayout.Width(lableWidth));
                third.m_RotateSpeed = GUILayout.HorizontalSlider(third.m_RotateSpeed, 0, 100);
                if (GUILayout.Button("重置", GUILayout.Width(restoreWidth)))
                {
                    third.m_RotateSpeed = third.restoreData.m_RotateSpeed;
                }
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                GUILayout.Label(string.Format("调整速度:{0:F2} ", third.m_CameraSpeed), GUILayout.Width(lableWidth));
                // Unlike the other speeds this range starts at 10, so the slider cannot set the
                // camera speed below 10.
                third.m_CameraSpeed = GUILayout.HorizontalSlider(third.m_CameraSpeed, 10, 50);
                if (GUILayout.Button("重置", GUILayout.Width(restoreWidth)))
                {
                    third.m_CameraSpeed = third.restoreData.m_CameraSpeed;
                }
                GUILayout.EndHorizontal();



                GUILayout.BeginHorizontal();
                GUILayout.Label(string.Format("主相机偏航角度:{0:F2} ", third.m_CameraYawDegree), GUILayout.Width(lableWidth));
                // Yaw, pitch and distance go into locals rather than straight into the controller,
                // because all three are applied together through Restore below.
                float yaw = GUILayout.HorizontalSlider(third.m_CameraYawDegree, -180, 180);
                if (GUILayout.Button("重置", GUILayout.Width(restoreWidth)))
                {
                    yaw = third.restoreData.m_CameraYawDegree;
                }
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                GUILayout.Label(string.Format("主相机仰俯角度:{0:F2} ", third.m_CameraPitchDegree), GUILayout.Width(lableWidth));
                // Pitch and distance limits come from the controller itself rather than fixed
                // constants.
                float pitch = GUILayout.HorizontalSlider(third.m_CameraPitchDegree, third.min_pitch, third.max_pitch);
                if (GUILayout.Button("重置", GUILayout.Width(restoreWidth)))
                {
                    pitch = third.restoreData.m_CameraPitchDegree;
                }
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                GUILayout.Label(string.Format("主相机距离:{0:F2} ", third.m_Distance), GUILayout.Width(lableWidth));
                float dis = GUILayout.HorizontalSlider(third.m_Distance, third.min_distance, third.max_distance);
                if (GUILayout.Button("重置", GUILayout.Width(restoreWidth)))
                {
                    dis = third.restoreData.m_Distance;
                }
                GUILayout.EndHorizontal();
                // Called every frame, even when nothing moved, with the values after any reset;
                // e.g. clicking the pitch reset passes restoreData's pitch while yaw and distance
                // keep their slider values.
                third.Restore(pitch, yaw, dis);

                GUILayout.BeginHorizontal();
                GUILayout.Label(string.Format("主相机横向偏移:{0:F2} ", third.m_Horizontal), GUILayout.Width(lableWidth));
                third.m_Horizontal = GUILayout.HorizontalSlider(third.m_Horizontal, -10, 10);
                if (GUILayout.Button("重置", GUILayout.Width(restoreWidth)))
                {
                    third.m_Horizontal = third.restoreData.m_Horizontal;
                }
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                GUILayout.Label(string.Format("主相机纵向偏移:{0:F2} ", third.m_Vertical), GUILayout.Width(lableWidth));
                third.m_Vertical = GUILayout.HorizontalSlider(third.m_Vertical, 0, 10);
                if (GUILayout.Button("重置", GUILayout.Width(restoreWidth)))
                {
                    third.m_Vertical = third.restoreData.m_Vertical;
                }
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                GUILayout.Label(string.Format("主相机调试速度:{0:F2} ", third.m_DebugSpeed), GUILayout.Width(lableWidth));
                third.m_DebugSpeed = GUILayout.HorizontalSlider(third.m_DebugSpeed, 0, 10);
                if (GUILayout.Button("重置", GUILayout.Width(restoreWidth)))
                {
                    third.m_DebugSpeed = third.restoreData.m_DebugSpeed;
                }
                GUILayout.EndHorizontal();


                GUILayout.BeginHorizontal();
                GUILayout.Label(string.Format("主相机平滑时间:{0:F2} ", third.m_smoothTime), GUILayout.Width(lableWidth));
                third.m_smoothTime = GUILayout.HorizontalSlider(third.m_smoothTime, 0, 1);
                if (GUILayout.Button("重置", GUILayout.Width(restoreWidth)))
                {
                    third.m_smoothTime = third.restoreData.m_smoothTime;
                }
                GUILayout.EndHorizontal();

                // Runs after all edits so the camera reflects this frame's values; skipped while
                // the controller is in free mode.
                if (!third.isFree)
                {
                    third.OnCamera(m_joystick);
                }

            }

        }

    }

    /// <summary>
    /// 第三人称数据
    /// </summary>
    public class ThirdPersonData
    {
        //移动速度
        public float m_MoveSpeed;
        //旋转速度(单位角度）
        public float m_RotateSpeed = 0;

        //调整速度（定时器触发下
        public float m_CameraSpeed;

        //偏航
        public float m_CameraYawDegree = 0;

        //仰俯
        public float m_CameraPitchDegree = 0;

        //距离
        public float m_Distance;

        //横向 (用于旋转
        public float m_Horizontal = 0;

        //纵向 (用于旋转
        public float m_Vertical = 0;

        //调整距离用的速度
        public float m_DebugSpeed = 5;

        //平滑时间
        public float m_smoothTime = 0.3f;

    }
}
