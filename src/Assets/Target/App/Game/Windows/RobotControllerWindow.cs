/*
 * A window whose four lifecycle hooks each call the Window base first and then log the hook name
 * in green, prefixed by the runtime type name.
 */
using Assets.Target.App.Game.Modules;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UT_Config;
using CyneTra;
using UT_Data;
using UT_Utility;

namespace Assets.Target.App.Game.Windows
{
    // 二级窗口 Window
    public class RobotControllerWindow : Window
    {
        public RobotControllerWindow()
        {
            // UI界面窗口
        }

        // 二级界面初始化
        protected override void OnInitialize()
        {
            base.OnInitialize();
            // GetType().Name reports the runtime class, so a subclass logs under its own name.
            Debugger.Log("<color=#00FF00>{0}.OnInitialize</color>", this.GetType().Name);
        }

        // 二级界面显示
        protected override void OnShow()
        {
            base.OnShow();
            Debugger.Log("<color=#00FF00>{0}.OnShow</color>", this.GetType().Name);
        }

        protected override void OnHide()
        {
            base.OnHide();
            Debugger.Log("<color=#00FF00>{0}.OnHide</color>", this.GetType().Name);
        }

        protected override void OnFinalize()
        {
            base.OnFinalize();
            Debugger.Log("<color=#00FF00>{0}.OnFinalize</color>", this.GetType().Name);
        }
    }
}
