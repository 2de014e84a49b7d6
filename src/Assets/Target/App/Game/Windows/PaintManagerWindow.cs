/*
 * A window with no behaviour of its own: each lifecycle hook only passes through to the Window
 * base, and OnFinalize also writes a green-tinted log line after the base teardown.
 */
using UnityEngine;
using UnityEngine.UI;
using CyneTra;
using UT_Utility;

namespace Assets.Target.App.Game.Windows
{
    public class PaintManagerWindow : Window
    {
        public PaintManagerWindow()
        {
            // UI界面窗口
        }

        // 二级界面初始化
        protected override void OnInitialize()
        {
            base.OnInitialize();
        }

        // 二级界面显示
        protected override void OnShow()
        {
            base.OnShow();
        }

        protected override void OnHide()
        {
            base.OnHide();
        }

        protected override void OnFinalize()
        {
            base.OnFinalize();

            // The logged label is a fixed string, not this class's type name.
            Debugger.Log("<color=#00FF00>{0}</color>", "_TemplateWindow.OnFinalize");
        }
    }
}
