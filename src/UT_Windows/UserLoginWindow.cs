/*
 * Login screen. It fills the input fields with the current room model and user token. On OK it
 * writes them back to RoomManager and the HTTP session, sets the battle room model, unregisters
 * the login module and starts LoadingModule's login.
 */
using Assets.Target.App.Game.Modules;
using Assets.Target.App.Game.Network.Http;
using com.chameleon.network;
using CyneTra;
using UT_Modules;
using UT_Windows;
using UnityEngine.UI;

namespace UT_Windows
{
    /// <summary>
    /// 用户登陆窗口
    /// 配置： Window/Main/UserLogin.bytes
    /// </summary>
    public class UserLoginWindow : Window
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public UserLoginWindow()
        {

        }

        /// <summary>
        /// 初始化设定
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();
            AttachButton("btn_ok", OnClick_btn_ok);
        }

        protected override void OnFinalize()
        {
            base.OnFinalize();
        }

        /// <summary>
        /// 显示窗口时刷新
        /// </summary>
        protected override void OnShow()
        {            
            SetInputField("input_model", RoomManager.Model.ToString());
            SetInputField("input_playerName", HttpClient.singleton.Session.UserToken);
        }
        
        private void OnClick_btn_ok(Button button, object[] args)
        {
            int model;
            // Text that does not parse gives 0, which takes the default model below.
            int.TryParse(GetInputField("input_model"), out model);
            RoomManager.Model = model;
            RoomManager.PlayerName = GetInputField("input_playerName");
            // An empty name leaves the session's existing token unchanged.
            if(!string.IsNullOrEmpty(RoomManager.PlayerName))
            {
                HttpClient.singleton.Session.UserToken = RoomManager.PlayerName;
            }

            // A model of zero or less falls back to 10.
            if (RoomManager.Model <= 0)
            {
                BattleRoomAgent.singleton.Config.Model = 10;
            } 
            else
            {
                BattleRoomAgent.singleton.Config.Model = RoomManager.Model;
            }
            
            Module.UnRegisterModule<UserLoginModule>();
            // If no LoadingModule is found, the login module is still unregistered but no login
            // starts.
            var module = Module.FindModule<LoadingModule>();
            if (module != null)
            {
                module.doLogin();
            }
        }
    }
}
