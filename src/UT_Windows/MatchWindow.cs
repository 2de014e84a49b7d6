/*
 * A matchmaking window whose tip and match-count labels start hidden and appear once SetTitle or
 * SetMatchDetail writes to them. The quit button hides the match module and, if a battle
 * controller exists, calls QuitBattle(false).
 */
using Assets.Target.App.Game.Modules;
using UnityEngine;
using UnityEngine.UI;
using CyneTra;
using UT_Data;
using UT_Utility;

namespace UT_Windows
{
    // 匹配窗口
    public class MatchWindow : Window
    {
        public MatchWindow()
        {
            // UI界面窗口
        }
        // 二级界面初始化
        protected override void OnInitialize()
        {
            base.OnInitialize();

            // The quit handler assumes m_module is a MatchModule.
            AttachButton("btn_quit", OnClick_btn_quit);
            GetComponent<Text>("txt_matchNum").gameObject.SetActive(false);
            GetComponent<Text>("txt_tip").gameObject.SetActive(false);
        }
        public void SetTitle(string title)
        {
            this.SetText("txt_tip", title);
            this.GetComponent<Text>("txt_tip").gameObject.SetActive(true);
        }
        public void SetMatchDetail(string detail)
        {
            this.SetText("txt_matchNum", detail);
            this.GetComponent<Text>("txt_matchNum").gameObject.SetActive(true);
        }
        private void OnClick_btn_quit(Button button, params object[] args)
        {
            (m_module as UT_Modules.MatchModule).Hide();
            // The battle controller is optional; without one, only the match module is hidden.
            BattleControllerModule module = Module.FindModule<BattleControllerModule>();
            if (module != null)
            {
                module.QuitBattle(false);
            }
        }
    }
}
