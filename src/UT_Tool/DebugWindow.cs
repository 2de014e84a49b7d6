/*
 * Debug panel of immediate-mode buttons. It can close the window, reveal every button of the
 * role-select module, list device information, toggle the pathing and painting grid overlays, and
 * throw a null-reference exception. The device list stays open across frames through
 * mShowDeviceInfo until its back button is pressed.
 */
using System.Collections.Generic;

using UnityEngine;

using Assets.Target.App.Game.Utils;
using UT_UI;
using UT_Modules;

namespace UT_Tool
{
    public class DebugWindow : UIWindow
    {
        protected override void OnRender(int nID)
        {
            if( GUILayout.Button("关闭") )
            {
                this.Hide();
            }

            if( GUILayout.Button("显示角色展示面板所有按钮"))
            {
                // Does nothing when the module is not found.
                SelectRoleModule module = CyneTra.Module.FindModule<SelectRoleModule>( );
                if(module != null)
                {
                    module.ShowAllButtons( );
                }
            }

            if( GUILayout.Button("显示设备信息"))
            {
                mShowDeviceInfo= true;
            }
            // Called every frame; it draws nothing unless the flag is set.
            showDeviceInfo();


            if (GUILayout.Button("显示/关闭寻路地格显示"))
            {
                Game.ShowPathingGrid = !Game.ShowPathingGrid;
            }

            if (GUILayout.Button("显示/关闭喷涂地格显示"))
            {
                Game.ShowPaintingGrid = !Game.ShowPaintingGrid;
            }

            if( GUILayout.Button("模拟空指针崩溃"))
            {
                string s = null;
                // Calling Remove on a null string throws NullReferenceException, which is this
                // button's only effect.
                s.Remove(-10);
            }
        }

        protected bool mShowDeviceInfo;
        protected void showDeviceInfo()
        {
            if (!mShowDeviceInfo)
            {
                return;
            }

            if (GUILayout.Button("返回"))
            {
                mShowDeviceInfo = false;
                // Returns at once, so the list is not drawn in the frame of the press.
                return;
            }
            GUILayout.BeginVertical();
            foreach (var kv in DeviceUtil.GetDeviceInfo())
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label(kv.Key);
                GUILayout.Label(kv.Value);
                GUILayout.EndHorizontal();
            }
            GUILayout.EndVertical();
        }
    }
}
