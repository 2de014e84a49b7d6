/*
 * Launcher window in which each button opens another tool window through Responed, passing an id,
 * a title and two numbers. The camera tool also receives the joystick found under the name JMove.
 * LogWindow.Listen is started in OnCreate, so log listening begins with this window rather than
 * with the log tool's own button.
 */
using UnityEngine;

using UT_UI;

namespace UT_Tool
{
    public class EngineWindow : UIWindow
    {
        //*************************
        //重载实现
        //*************************
        protected override void OnCreate(params object[] args)
        {
            base.OnCreate(args);
            LogWindow.Listen();
        }

        protected override void OnRender(int nID)
        {
            // Every button uses the same 32-pixel layout height.
            float height = 32f;
            if (GUILayout.Button("相机", GUILayout.Height(height)))
            {
                // Ids 2 through 11 are each used once here, one per tool window.
                Responed<BradeMex.ThirdPersionWindow>(2, "相机调试器", 
                    500, 320, BradeMex.Joystick.Find("JMove") );
            }
            if (GUILayout.Button("模块", GUILayout.Height(height)))
            {
                Responed<UT_Tool.ModuleStateWindow>(3, "模块状态",
                    250, 360 );
            }
            if (GUILayout.Button("剧情", GUILayout.Height(height)))
            {
                Responed<UT_Tool.PlotWindow>(4, "剧情编辑器",
                    400, 360 );
            }
            if (GUILayout.Button("状态", GUILayout.Height(height)))
            {
                Responed<UT_Tool.StateWindow>(5, "状态监视器", 
                    200, 300 );
            }
            if (GUILayout.Button("机器人", GUILayout.Height(height)))
            {
                Responed<UT_Tool.RobotStateWindow>(6, "机器人状态", 
                    250, 360 );
            }
            if (GUILayout.Button("日志", GUILayout.Height(height)))
            {
                Responed<UT_Tool.LogWindow>(7, "日志显示器", 
                    640, 480 );
            }
            if (GUILayout.Button("数据", GUILayout.Height(height)))
            {
                Responed<UT_Tool.DataWindow>(8, "数据导入器", 
                    250, 360 );
            }
            if (GUILayout.Button("房间", GUILayout.Height(height)))
            {
                Responed<UT_Tool.RoomStateWindow>(9, "房间状态",
                    280, 500 );
            }
           if (GUILayout.Button("喷涂", GUILayout.Height(height)))
            {
                // This is the one tool named without the UT_Tool prefix, so it resolves through
                // the namespace in scope.
                Responed<PaintWindow>(10, "喷涂状态",
                    250, 360);
            }
            if (GUILayout.Button("测试", GUILayout.Height(height)))
            {
                Responed<UT_Tool.DebugWindow>(11, "测试功能",
                    400, 360);
            }
        }
    }
}
