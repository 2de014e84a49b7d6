/*
 * Runs the loading screen. On load it configures BuglyAgent crash reporting and the HelpShift
 * helper, then starts the shared asset bundle preloader. Each loaded bundle moves the progress
 * bar. A separate login request, sent by doLogin, stores the returned uid and points in the
 * HttpClient session. OnUpdate ticks the preloader every frame and waits for two flags, one set
 * when preloading ends and one set by a usable login reply. When both are set, it opens
 * SelectRoleModule and unregisters itself.
 */
using System;
using UnityEngine;
using CyneTra;
using UT_Config;
using UT_Data;
using UT_Modules;
using Assets.Target.App.Game.Windows;
using com.chameleon.network;
using Assets.Target.App.Game.Network;
using Assets.Target.App.Game.Network.Http;
using SFSLitJson;
using Assets.Target.App.Game.Controllors;
using Assets.Target.App.Game.Utils;
using System.Collections.Generic;

namespace Assets.Target.App.Game.Modules
{
    [Window(typeof(LoadingWindow), true)]
    public class LoadingModule : Module
    {
        /// <summary>
        /// Filled in OnLoad by casting the module's window; every progress, version and button call
        /// goes through it.
        /// </summary>
        private LoadingWindow mWindow;
        /// <summary>
        /// Set only by onHandleLoginResponse once a reply carries a "uid" key; never reset, so
        /// later failed retries cannot undo it.
        /// </summary>
        private bool mLoginDone = false;
        /// <summary>
        /// Set by onAssetBundleLoaded when the loaded fraction reaches 1; together with mLoginDone
        /// it gates the move to role selection.
        /// </summary>
        private bool mPreloadDone = false;

        public LoadingModule():base()
        {
            
        }

        private void Log(string format, params object[] para)
        {
        }

        protected override void OnLoad()
        {
            base.OnLoad();
            // Must run before SetProgressValue and doLoadBundles below, because the preload
            // callback writes to mWindow.
            mWindow = this.m_window as LoadingWindow;

            string appId = string.Empty;
            bool isRelease = true;
            BuglyAgent.ConfigDebugMode(false);
            if (isRelease)
            {
                appId = "YOUR_BUGLY_RELEASE_APP_ID";
            }
            else
            {
                appId = "YOUR_BUGLY_DEBUG_APP_ID";
            }
            // Crash reporting is configured only when an app id was chosen above.
            if (!string.IsNullOrEmpty(appId))
            {
                BuglyAgent.ConfigDebugMode(!isRelease);
                BuglyAgent.InitWithAppId(appId);
                BuglyAgent.EnableExceptionHandler();
                BuglyAgent.ConfigAutoReportLogLevel(LogSeverity.LogException);
                // The Bugly user id is the session UserToken, the same value doLogin sends as
                // "deviceId".
                BuglyAgent.SetUserId(Singleton<HttpClient>.singleton.Session.UserToken);
                BuglyAgent.ConfigAutoQuitApplication(true);
            }

            Singleton<HelpShiftHelper>.singleton.Init();

            // Resets the bar before loading starts, so the first callback moves it up from 0.
            mWindow.SetProgressValue(0);
            doLoadBundles();
            mWindow.SetVersion(Application.version);
        }

        protected override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);

            // asset bundle preloader updator ..
            Singleton<AssetBundlePreloader>.singleton.Update();

            // login ..
            if (mLoginDone && mPreloadDone)
            {
                // Registers the next module before unregistering this one; unregistering runs
                // OnUnload, which detaches the preload handler.
                Module.RegisterModule<SelectRoleModule>(true);
                Module.UnRegisterModule<LoadingModule>();
            }
        }

        protected override void OnUnload()
        {
            base.OnUnload();
            // The preloader is a singleton that outlives this module, so without this line it
            // would keep calling a handler on an unloaded module.
            Singleton<AssetBundlePreloader>.singleton.AssetBundleLoadedEvent -= onAssetBundleLoaded;
        }

        /// <summary>
        /// Opens UserLoginModule instead of sending the "ul" command.
        /// </summary>
        public void doTestLogin()
        {
            Module.RegisterModule<UserLoginModule>(true);
        }

        protected void doLoadBundles()
        {
            // Subscribing before BeginLoad means a bundle reported as loaded from inside BeginLoad
            // still reaches the handler.
            Singleton<AssetBundlePreloader>.singleton.AssetBundleLoadedEvent += onAssetBundleLoaded;
            Singleton<AssetBundlePreloader>.singleton.BeginLoad();
        }

        protected void onAssetBundleLoaded(AssetBundlePreloader preloader, ManifestType type, string bundleName)
        {
            // Float division of loaded over total, for example 3 of 12 gives 0.25. With a Count of
            // 0 the result is NaN, which fails the test below.
            float progress = (float)preloader.LoadedCount / preloader.Count;

            Log("onAssetBundleLoaded({0}) = [{1}/{2}]", bundleName, preloader.LoadedCount, preloader.Count);

            // Uses >= rather than == so a count that passes the total still marks preloading as
            // done.
            if (progress >= 1f)
            {
                mPreloadDone = true;
            }

            mWindow.SetProgressValue(progress);
        }

        public void doLogin()
        {
            // The "ul" command carries the session token as deviceId plus every DeviceUtil entry.
            // Device entries are written afterwards, so one with the same key would replace an
            // earlier value.
            HttpCommand cmd = new HttpCommand();
            cmd.Name = "ul";
            cmd.Params["deviceId"] = Singleton<HttpClient>.singleton.Session.UserToken;
            foreach (KeyValuePair<string, string> kvp in DeviceUtil.GetDeviceInfo())
            {
                cmd.Params[kvp.Key] = kvp.Value;
            }
            // The reply goes to onHandleLoginResponse, which either records the session or calls
            // reportConnectFailed.
            cmd.OnResponse = onHandleLoginResponse;
            cmd.Timeout = 10;

            Singleton<HttpClient>.singleton.SendCommand(cmd);

            Log("send:{0}", cmd.Name);
        }

        protected void reportConnectFailed()
        {
            // Login buttons are enabled again first, so the player can act even if no AlertModule
            // is loaded.
            mWindow.setLoginButtonsEnable(true);
            AlertModule alertDialog = FindModule<AlertModule>();

            if (alertDialog != null)
            {
                alertDialog.SetButtonText(AlertModule.AlertButton.Positive, "Retry");
                alertDialog.SetButtonText(AlertModule.AlertButton.Nagetive, "Report");

                // Positive sends the login again; any other button opens a HelpShift conversation.
                Action<AlertModule.AlertButton> listner = delegate (AlertModule.AlertButton button)
                {
                    if (button == AlertModule.AlertButton.Positive)
                    {
                        doLogin();
                    }
                    else
                    {
                        Singleton<HelpShiftHelper>.singleton.ShowConversation();
                    }
                };
                alertDialog.ShowAlert("No Server Connection, Retry Now", listner);
            }
        }

        protected void onHandleLoginResponse(HttpResponse response)
        {
            // An HTTP error, missing data or an empty object all count as a failed connection.
            if (response.IsHttpError || response.Data == null || response.Data.Count == 0)
            {
                reportConnectFailed();
                return;
            }
            // Keys are copied into a set so that "uid" and "points" are only indexed once their
            // presence is known.
            HashSet<string> keySet = new HashSet<string>();
            foreach (string key in response.Data.Keys)
            {
                keySet.Add(key);
            }
            if (!keySet.Contains("uid"))
            {
                reportConnectFailed();
                return;
            }

            JsonData val = response.Data["uid"];
            // A uid that is not a JSON string is ignored, but the login below still counts as
            // done.
            if (val != null && val.IsString)
            {
                Singleton<HttpClient>.singleton.Session.UserId = val.ToString();
                Singleton<HelpShiftHelper>.singleton.SetNameAndEmail(Singleton<HttpClient>.singleton.Session.UserId, string.Empty);
            }
            // Set whenever the "uid" key exists, even if its value was not usable.
            mLoginDone = true;
            // "points" is read only when the key exists. A non-numeric string
            // leaves points at 0.
            JsonData val_points = keySet.Contains("points") ? response.Data["points"] : null;
            // Only string-typed points are applied; a numeric JSON value leaves Session.Points
            // unchanged.
            if (val_points != null && val_points.IsString)
            {
                int points = 0;
                int.TryParse(val_points.ToString(), out points);
                Singleton<HttpClient>.singleton.Session.Points = points;
            }

            Log("onHandleLoginResponse:{0}", response.ToString());
            Log("onHandleLoginResponse:sesion:{0}[{1}]", Singleton<HttpClient>.singleton.Session.UserId, Singleton<HttpClient>.singleton.Session.Points);
        }
    }
}
