/*
 * Drives the loading screen: a progress slider with a percent label, a version label, and two
 * login buttons that start hidden. Each time the window is shown it starts a login through its
 * module, provided that module is a LoadingModule. Once setLoginButtonsEnable reveals the two
 * buttons, they either repeat that normal login or start a test login. The fields are looked up in
 * OnInitialize, so the setters depend on it having run.
 */
using UnityEngine;
using UnityEngine.UI;
using CyneTra;
using UT_Data;
using UT_Utility;
using Assets.Target.App.Game.Modules;

namespace Assets.Target.App.Game.Windows
{
    public class LoadingWindow : Window
    {
        // 进度条
        protected Slider mSliderProgress;
        protected Text mTextProgress;
        private Text m_txt_version;

        public LoadingWindow()
        {
            // UI界面窗口
        }

        // 二级界面初始化
        protected override void OnInitialize()
        {
            Debugger.Log("<color=#00FF00>{0}</color>", "LoadingWindow.OnInitialize");
            base.OnInitialize();

            // 在初始化时赋值，以免没有设置引用
            AttachButton("ButtonNormal", onBtnNormalClicked);
            AttachButton("ButtonTest", onBtnTestClicked);

            // The percent label is the Text child of the slider node.
            mSliderProgress = GetComponent<Slider>("slider_progress");
            mTextProgress = GetComponent<Text>("slider_progress/Text");

            m_txt_version = GetComponent<Text>("txt_version");

            // The buttons start hidden; only setLoginButtonsEnable(true) reveals them.
            setLoginButtonsEnable(false);
        }
        public void setLoginButtonsEnable(bool enable)
        {
            GetGameObject("ButtonNormal").SetActive(enable);
            GetGameObject("ButtonTest").SetActive(enable);
        }
        public void SetProgressValue(float val)
        {
            mSliderProgress.value = val;
            // val is a 0–1 fraction rounded up to a whole percent: 0.423 becomes CeilToInt(42.3) =
            // 43, shown as "43%".
            mTextProgress.text = string.Format("{0}%", Mathf.CeilToInt(val * 100));
        }

        public void SetVersion(string version)
        {
            m_txt_version.text = string.Format("ver:{0}", version);
        }
        protected override void OnShow()
        {
            Debugger.Log("<color=#00FF00>{0}</color>", "LoadingWindow.OnShow");
            base.OnShow();

            // Buttons revealed earlier are hidden again each time the window is shown, before
            // login restarts.
            this.GetGameObject("ButtonNormal").SetActive(false);
            this.GetGameObject("ButtonTest").SetActive(false);

            // Login begins on every show; if the module is any other type, nothing happens.
            LoadingModule lodaingModule = m_module as LoadingModule;
            if (lodaingModule != null)
            {
                lodaingModule.doLogin();
            }
        }
        protected void onBtnNormalClicked(Button btn, params object[] param)
        {
            LoadingModule lodaingModule = m_module as LoadingModule;
            if (lodaingModule != null)
            {
                lodaingModule.doLogin();
            }
        }
        /// <summary>
        /// Makes the same module check as the normal button but calls doTestLogin.
        /// </summary>
        protected void onBtnTestClicked(Button btn, params object[] param)
        {
            LoadingModule lodaingModule = m_module as LoadingModule;
            if (lodaingModule != null)
            {
                lodaingModule.doTestLogin();
            }
        }
        protected override void OnHide()
        {
            base.OnHide();
        }

        protected override void OnFinalize()
        {
            base.OnFinalize();
        }
    }
}
