/*
 * Caches two Text labels, the score and the state line, and offers setters that write plain
 * strings into them. Initialisation also finds a named scene agent and rotates it. The setters
 * rely on OnInitialize having run first.
 */
using UnityEngine;
using UnityEngine.UI;
using CyneTra;
using UT_Utility;

namespace UT_Windows
{
    public class InGameUIWindow : Window
    {
        // 倒计时
        private Text mTxtScore;
        private Text mTxtState;

        public InGameUIWindow()
        {
            // UI界面窗口
        }

        // 二级界面初始化
        protected override void OnInitialize()
        {
            base.OnInitialize();

            // 在初始化时赋值，以免没有设置引用
            // 灯光顺时针旋转
            Agent light = Agent.FindAgent("灯光");
            // RotateTo runs once, during initialisation, on the agent found by name.
            light.RotateTo(50, 150, 0);

            // 倒计时 Timer/Text
            mTxtScore = GetComponent<Text>(gameObject, "Panel/ImageScoreBg/Text");
            mTxtState = GetComponent<Text>(gameObject, "Panel/ImageTimerBg/Text");
        }

        public void updateStateString(string state)
        {
            mTxtState.text = state;
        }
        public void updateScoreString(string score)
        {
            mTxtScore.text = score;
        }
    }
}
