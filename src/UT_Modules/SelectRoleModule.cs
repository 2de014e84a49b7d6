/*
 * Runs the role-selection screen. A match request goes out over HTTP, and its reply either fails
 * back to this screen or sets up the battle connection and hands off to a battle controller
 * module. doMatch saves the chosen profession in a field before sending the "rf" command, and
 * onHandleMatchResponse later reads that field. Every failure goes through onMatchFailed, which
 * reuses onMatchDone to re-enable the fight button before showing an alert. Escape opens a quit
 * prompt, and a separate profile request refreshes the points shown in the window.
 */
using System;
using CyneTra;
using UT_Utility;
using UT_Windows;
using UnityEngine;
using SFSLitJson;
using com.chameleon.network;
using Assets.Target.App.Game.Modules;
using Assets.Target.App.Game.Network.Http;

namespace UT_Modules
{
    /// <summary>
    /// m_window is cast to SelectRoleWindow wherever the window is used, and each such use skips
    /// its work when the cast gives null.
    /// </summary>
    [Window(typeof(SelectRoleWindow))]
    public class SelectRoleModule : Module
    {

        #region implementation of Module
        protected override void OnLoad()
        {
            base.OnLoad();

            RegisterModule<MatchModule>();
        }

        protected override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);


            // This is polled every frame, but GetKeyDown is true only on the frame the key goes
            // down, so one press opens one alert.
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                AlertModule alert = FindModule<AlertModule>();
                if (alert != null)
                {
                    alert.SetButtonText(AlertModule.AlertButton.Positive, "Yes");
                    alert.SetButtonText(AlertModule.AlertButton.Nagetive, "Cancel");
                    // Only the Positive button quits; Cancel just closes the alert.
                    Action<AlertModule.AlertButton> callback = (AlertModule.AlertButton button) =>
                    {
                        if (button == AlertModule.AlertButton.Positive)
                        {
                            Application.Quit();
                        }
                    };
                    alert.ShowAlert("Do you really want to leave?",callback);
                }
            }
        }

        protected override void OnUnload()
        {
            base.OnUnload();
        }

        #endregion


        /// <summary>
        /// Carries the profession from doMatch to onHandleMatchResponse, which passes it to
        /// beginMatch; 2 is used if a reply is handled before doMatch has set it.
        /// </summary>
        private int m_profession = 2;


        #region method
        /// <summary>
        /// Sends the match request and, without waiting for the reply, opens the match module
        /// titled "Connecting"; the reply is handled later by onHandleMatchResponse.
        /// </summary>
        public void doMatch(int profession)
        {

            Debugger.Log("<color=#00FF00>{0}</color>","SelectRoleModule.doMatch");

            HttpCommand cmd = new HttpCommand();
            cmd.Name       = "rf";
            cmd.Params["model"] = Singleton<BattleRoomAgent>.singleton.Config.Model;
            cmd.Params["uid"]  = Singleton<HttpClient>.singleton.Session.UserId;

            cmd.OnResponse = onHandleMatchResponse;

            // Stored before SendCommand so the value is already in place whenever the response
            // handler runs.
            m_profession = profession;

            Singleton<HttpClient>.singleton.SendCommand(cmd);


            //start match

            MatchModule match = RegisterModule<MatchModule>();
            if (match != null)
            {
                match.SetTitle("Connecting");
                // When the match module reports completion, onMatchDone re-enables the fight
                // button.
                match.SetMatchDoneCallback(onMatchDone);
            }
        }

        /// <summary>
        /// Requests the user's profile; only its "points" field is used, in
        /// onHandlerUserProfileUpdate.
        /// </summary>
        public void doUpdateUserProfile()
        {
            Debugger.Log("<color=#00FF00>{0}</color>", "SelectRoleModule.doUpdatePoints");

            HttpCommand cmd = new HttpCommand();
            cmd.Name = "up";
            cmd.Params["uid"] = Singleton<HttpClient>.singleton.Session.UserId;

            cmd.OnResponse = onHandlerUserProfileUpdate;
            
            Singleton<HttpClient>.singleton.SendCommand(cmd);
        }


        protected void onHandlerUserProfileUpdate(HttpResponse response)
        {
            if (response.IsHttpError) return;

            if (response.Data.Keys.Contains("points"))
            {
                JsonData pointsToken = response.Data["points"];
                if (pointsToken != null)
                {
                    int points;
                    // A value that does not parse leaves points at 0, and that 0 is still written
                    // to the session.
                    int.TryParse(pointsToken.ToString(), out points);
                    Singleton<HttpClient>.singleton.Session.Points = points;

                    SelectRoleWindow window = m_window as SelectRoleWindow;
                    if (window != null)
                    {
                        window.updatePoints();
                    }
                }
            }

            Debugger.Log("onHandleLoginResponse:{0}",response.ToString());
            Debugger.Log("onHandleLoginResponse:sesion:{0}[{1}]", Singleton<HttpClient>.singleton.Session.UserId,Singleton<HttpClient>.singleton.Session.Points);
        }

        protected void onMatchFailed()
        {

            // Restores the fight button first, so the screen is usable again even when no
            // AlertModule is found.
            onMatchDone();

            AlertModule alert = FindModule<AlertModule>();
            if (alert != null)
            {
                alert.SetButtonText(AlertModule.AlertButton.Positive, "OK");
                // The callback is empty because this alert only informs the user.
                Action<AlertModule.AlertButton> callback = (AlertModule.AlertButton button) =>
                {
                   

                };
                alert.ShowAlert("Match failed!", callback);
            }
        }

        protected void onMatchDone()
        {
            SelectRoleWindow window = m_window as SelectRoleWindow;
            if (window != null)
            {
                window.SetFightButtonEnable(true);
            }
        }


        protected void onHandleMatchResponse(HttpResponse response)
        {

    
            if (response.IsHttpError)
            {
                Debugger.LogError("Cannot join room: http error:{0}", Singleton<HttpClient>.singleton.Session.UserId);
                onMatchFailed();
                return;
            }

    
            // A missing key gives null here, which the next check handles the same way as a
            // non-object value.
            JsonData serverInfo = response.Data.Keys.Contains("serverInfo") ? response.Data["serverInfo"] : null;

       
            if (serverInfo == null || !serverInfo.IsObject)
            {
                Debugger.LogError("Cannot join room: server error:{0}", Singleton<HttpClient>.singleton.Session.UserId);
                onMatchFailed();
                return;
            }

          
            // domain is only logged; ip, port and zone are written into the connection config
            // below.
            string domain = (string)serverInfo["domain"];
            string ip     = (string)serverInfo["ip"];
            int port      = (int)serverInfo["port"];
            string zone   = (string)serverInfo["zone"];


            Debugger.Log("domain:{0}", domain);
            Debugger.Log("ip:{0}", ip);
            Debugger.Log("port:{0}", port);
            Debugger.Log("zone:{0}", zone);

         
            Singleton<BattleRoomAgent>.singleton.Config.ConnectionConfig.Host = ip;
            Singleton<BattleRoomAgent>.singleton.Config.ConnectionConfig.Port = port;
            Singleton<BattleRoomAgent>.singleton.Config.ConnectionConfig.Zone = zone;
  

            // beginMatch gets the same model and user id that were sent in the request, plus the
            // profession saved by doMatch.
            BattleControllerModule battleCtrModule = RegisterModule<BattleControllerModule>();

            battleCtrModule.beginMatch(Singleton<BattleRoomAgent>.singleton.Config.Model, Singleton<HttpClient>.singleton.Session.UserId, m_profession);
        }


        #endregion


        #region of Module Window controll
        public void ShowAllButtons()
        {
            SelectRoleWindow window = m_window as SelectRoleWindow;
            if (window == null) return;

            window.ShowAllButtons();
        }
        #endregion
    }

}
