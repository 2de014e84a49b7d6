/*
 * Draws an immediate-mode tuning panel that edits, live, the camera and rotation parameters of the
 * FirstPerson controller attached to a Joystick. OnCreate takes the joystick from args[0], so the
 * window must be created with a Joystick as its first argument; anything else leaves the field
 * null and OnRender draws nothing. Each OnRender call reads the controller from the joystick and
 * draws one row per parameter. A row has a label, a slider that writes straight back into the
 * controller's public field, and a reset button that copies the value from restoreData. The call
 * then repositions the camera so the edits show at once.
 */
using UnityEngine;

namespace BradeMex
{
    // 调节窗口
    public class FirstPersionWindow : UT_UI.UIWindow
    {
        // 控制器
        private Joystick m_joystick;

        // 构造函数
        public FirstPersionWindow()
            : base()
        {
        }

        // 窗口初始化
        protected override void OnCreate(params object[] args)
        {
            // 摇杆
            m_joystick = args[0] as Joystick;
        }

        // 窗口渲染
        protected override void OnRender(int nID)
        {
            // 如果摇杆不存在
            if (m_joystick == null)
            {
                // 中断处理
                return;
            }

            // 第一人称摇杆控制
            FirstPerson iController = m_joystick.GetController<FirstPerson>();
            // GetController uses an as-cast, so this is null whenever the joystick has no
            // controller or holds one of another type, such as a ThirdPerson; then nothing is
            // drawn.
            if (iController != null)
            {
                // 窗口布局
                float fButtonWidth = 200.0f;
                // Each row is a fixed 250-pixel label, a slider that takes whatever width is left,
                // and a fixed 200-pixel reset button.
                float fSideWidth = 250.0f;

                // 主相机仰俯角
                GUILayout.BeginHorizontal();
                {
                    // 摄像机仰俯角度
                    GUILayout.Label(string.Format("主相机仰俯角度:{0:F2} ", iController.m_CameraPitchDegree), GUILayout.Width(fSideWidth));
                    // An untouched slider returns the value it was given, so assigning it every
                    // frame changes the field only while the user drags; the camera pitch slider
                    // spans [-180, 180].
                    iController.m_CameraPitchDegree = GUILayout.HorizontalSlider(iController.m_CameraPitchDegree, -180.0f, 180.0f);

                    // 复位按钮
                    if (GUILayout.Button("重置", GUILayout.Width(fButtonWidth)))
                    {
                        // restoreData holds the values the FirstPerson constructor received, so
                        // reset returns a field to its construction value, not to its value when
                        // the window opened.
                        iController.m_CameraPitchDegree = iController.restoreData.m_CameraPitchDegree;
                    }
                }
                // Every BeginHorizontal needs its EndHorizontal within the same call, or the
                // GUILayout groups fall out of balance.
                GUILayout.EndHorizontal();

                // 偏航速度
                GUILayout.BeginHorizontal();
                {
                    // 偏航速度
                    GUILayout.Label(string.Format("偏航速度:{0:F2} ", iController.m_YawSpeed), GUILayout.Width(fSideWidth));
                    // FirstPerson.OnUpdate multiplies this speed by stick x, deltaTime and
                    // Rad2Deg, so at 1.0 a full sideways push turns the target about 57.3 degrees
                    // per second.
                    iController.m_YawSpeed = GUILayout.HorizontalSlider(iController.m_YawSpeed, 0.0f, 1.0f);

                    // 复位按钮
                    if (GUILayout.Button("重置", GUILayout.Width(fButtonWidth)))
                    {
                        iController.m_YawSpeed = iController.restoreData.m_YawSpeed;
                    }
                }
                GUILayout.EndHorizontal();

                // 仰俯速度
                GUILayout.BeginHorizontal();
                {
                    // 仰俯速度
                    GUILayout.Label(string.Format("仰俯速度:{0:F2} ", iController.m_PitchSpeed), GUILayout.Width(fSideWidth));
                    iController.m_PitchSpeed = GUILayout.HorizontalSlider(iController.m_PitchSpeed, 0.0f, 1.0f);

                    // 复位按钮
                    if (GUILayout.Button("重置", GUILayout.Width(fButtonWidth)))
                    {
                        iController.m_PitchSpeed = iController.restoreData.m_PitchSpeed;
                    }
                }
                GUILayout.EndHorizontal();

                // 相机横向偏移量
                GUILayout.BeginHorizontal();
                {
                    // 相机水平偏移量
                    GUILayout.Label(string.Format("相机横向偏移量:{0:F2} ", iController.m_XOffset), GUILayout.Width(fSideWidth));
                    // The three offsets share a [-1, 1] slider; FirstPerson.OnCamera scales the
                    // target's right, up and forward axes by them when placing the camera.
                    iController.m_XOffset = GUILayout.HorizontalSlider(iController.m_XOffset, -1.0f, 1.0f);

                    // 复位按钮
                    if (GUILayout.Button("重置", GUILayout.Width(fButtonWidth)))
                    {
                        iController.m_XOffset = iController.restoreData.m_XOffset;
                    }
                }
                GUILayout.EndHorizontal();

                // 相机纵向偏移量
                GUILayout.BeginHorizontal();
                {
                    // 相机垂直偏移量
                    GUILayout.Label(string.Format("相机纵向偏移量:{0:F2} ", iController.m_YOffset), GUILayout.Width(fSideWidth));
                    iController.m_YOffset = GUILayout.HorizontalSlider(iController.m_YOffset, -1.0f, 1.0f);

                    // 复位按钮
                    if (GUILayout.Button("重置", GUILayout.Width(fButtonWidth)))
                    {
                        iController.m_YOffset = iController.restoreData.m_YOffset;
                    }
                }
                GUILayout.EndHorizontal();

                // 相机前后偏移量
                GUILayout.BeginHorizontal();
                {
                    // 相机距离偏移量
                    GUILayout.Label(string.Format("相机前后偏移量:{0:F2} ", iController.m_ZOffset), GUILayout.Width(fSideWidth));
                    iController.m_ZOffset = GUILayout.HorizontalSlider(iController.m_ZOffset, -1.0f, 1.0f);

                    // 复位按钮
                    if (GUILayout.Button("重置", GUILayout.Width(fButtonWidth)))
                    {
                        iController.m_ZOffset = iController.restoreData.m_ZOffset;
                    }
                }
                GUILayout.EndHorizontal();

                // 主角偏航角上限
                GUILayout.BeginHorizontal();
                {
                    // 偏航角度
                    GUILayout.Label(string.Format("偏航角上限:{0:F2} ", iController.m_MinYaw), GUILayout.Width(fSideWidth));
                    // Mathf.Min stops the lower yaw limit from passing the upper one: with
                    // m_MaxYaw at 30, dragging this slider to 50 stores 30. FirstPerson.OnUpdate
                    // clamps yaw between the two, so the pair has to stay ordered.
                    iController.m_MinYaw = Mathf.Min(GUILayout.HorizontalSlider(iController.m_MinYaw, -180.0f, 180.0f), iController.m_MaxYaw);

                    // 复位按钮
                    if (GUILayout.Button("重置", GUILayout.Width(fButtonWidth)))
                    {
                        iController.m_MinYaw = iController.restoreData.m_MinYaw;
                    }
                }
                GUILayout.EndHorizontal();

                // 主角偏航角下限
                GUILayout.BeginHorizontal();
                {
                    // 偏航角度
                    GUILayout.Label(string.Format("偏航角下限:{0:F2} ", iController.m_MaxYaw), GUILayout.Width(fSideWidth));
                    // Mathf.Max mirrors the row above: the upper yaw limit cannot drop below
                    // m_MinYaw, which was already updated earlier in this same call.
                    iController.m_MaxYaw = Mathf.Max(GUILayout.HorizontalSlider(iController.m_MaxYaw, -180.0f, 180.0f), iController.m_MinYaw);

                    // 复位按钮
                    if (GUILayout.Button("重置", GUILayout.Width(fButtonWidth)))
                    {
                        iController.m_MaxYaw = iController.restoreData.m_MaxYaw;
                    }
                }
                GUILayout.EndHorizontal();

                // 主角仰俯角上限
                GUILayout.BeginHorizontal();
                {
                    // 仰俯角度
                    GUILayout.Label(string.Format("仰俯角上限:{0:F2} ", iController.m_MinPitch), GUILayout.Width(fSideWidth));
                    // The pitch limits follow the same ordering rule as the yaw limits and bound
                    // the pitch clamp in FirstPerson.OnUpdate.
                    iController.m_MinPitch = Mathf.Min(GUILayout.HorizontalSlider(iController.m_MinPitch, -180.0f, 180.0f), iController.m_MaxPitch);

                    // 复位按钮
                    if (GUILayout.Button("重置", GUILayout.Width(fButtonWidth)))
                    {
                        iController.m_MinPitch = iController.restoreData.m_MinPitch;
                    }
                }
                GUILayout.EndHorizontal();

                // 主角仰俯角下限
                GUILayout.BeginHorizontal();
                {
                    // 仰俯角度
                    GUILayout.Label(string.Format("仰俯角下限:{0:F2} ", iController.m_MaxPitch), GUILayout.Width(fSideWidth));
                    // Cannot fall below the m_MinPitch written just above.
                    iController.m_MaxPitch = Mathf.Max(GUILayout.HorizontalSlider(iController.m_MaxPitch, -180.0f, 180.0f), iController.m_MinPitch);

                    // 复位按钮
                    if (GUILayout.Button("重置", GUILayout.Width(fButtonWidth)))
                    {
                        iController.m_MaxPitch = iController.restoreData.m_MaxPitch;
                    }
                }
                // OnCamera is called directly after the last row because FirstPerson.OnUpdate
                // moves the camera only while the joystick is touched; without this call, offset
                // or pitch edits would not show until the next touch.
                GUILayout.EndHorizontal();

                // 更新摄像机
                iController.OnCamera(m_joystick);
            }
        }
    }
}
