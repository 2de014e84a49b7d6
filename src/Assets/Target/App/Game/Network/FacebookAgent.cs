/*
 * Drives Facebook login through the Facebook Unity SDK and writes each SDK callback outcome to the
 * debug log. Login is the entry point: when the SDK is not yet initialized it only calls FB.Init
 * with the init-complete and hide-Unity callbacks, and once FB.IsInitialized is true a later Login
 * call goes through doLogin to request read permissions, with onFBHandleResult receiving the
 * outcome. The init-complete callback logs and returns without starting a login, so the first call
 * on a fresh start does not by itself show the login dialog.
 */
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;
using CyneTra;
using UT_Utility;

namespace Assets.Target.App.Game.Network
{
    /// <summary>
    /// https://github.com/facebook/facebook-csharp-sdk/wiki/Login
    /// </summary>
    public class FacebookAgent : CyneTra.Singleton<FacebookAgent>
    {
        /// <summary>
        /// Every message goes through this one formatter as "FB:state response message", so log
        /// searches can key on the "FB:" prefix.
        /// </summary>
        protected void FBLog(string state , string lastResp , string msg) {
            Debugger.Log("FB:{0} {1} {2}",state , lastResp , msg) ;
        }

        protected void onFBInitCompleted()
        {
            // The SDK calls this even when initialization failed, so the flag is checked before
            // anything is reported as success.
            if (!FB.IsInitialized)
            {
                FBLog("Error", "Cannot initialize", string.Empty);
                return;
            }
            string state = "Success - Check log for details";
            string response = "Success Response: OnInitComplete Called\n";
            string msg = string.Format("OnInitCompleteCalled IsLoggedIn='{0}' IsInitialized='{1}'", FB.IsLoggedIn, FB.IsInitialized);
            FBLog(state, response, msg);
            // A missing access token is only logged; both this branch and the normal path end the
            // method with no further action.
            if (AccessToken.CurrentAccessToken == null)
            {
                FBLog("Error", "CurrentAccessToken null", string.Empty);
                return;
            }
        }

        protected void onFBHandleResult(IResult result)
        {
            // A null result is logged on its own line and nothing else is inspected.
            if (result == null)
            {
                FBLog("Null Response" , string.Empty , string.Empty) ;
                return;
            }

            string state = string.Empty;
            string response = string.Empty;

            // Some platforms return the empty string instead of null.
            if (!string.IsNullOrEmpty(result.Error))
            {
                // Error is tested before Cancelled, so a result carrying both is reported as an
                // error.
                state = "Error - Check log for details";
                response = "Error Response:\n" + result.Error;
            }
            else if (result.Cancelled)
            {
                state = "Cancelled - Check log for details";
                response = "Cancelled Response:\n" + result.RawResult;
            }
            else if (!string.IsNullOrEmpty(result.RawResult))
            {
                state = "Success - Check log for details";
                response = "Success Response:\n" + result.RawResult;
            }
            else
            {
                // State stays empty here, so the log line shows only "Empty Response" for a result
                // with no error, no cancel flag and no raw body.
                response = "Empty Response\n";
            }
            // The result's own ToString goes in the message field so the full SDK result text is
            // kept next to the summary.
            FBLog(state, response, result.ToString());
        }

        /// <summary>
        /// Called by the SDK when its UI hides or shows the game; it only logs the flag and changes
        /// no game state.
        /// </summary>
        protected void onHideUnity(bool isGameShown)
        {
            string state = "Success - Check log for details";
            string response = string.Format("Success Response: OnHideUnity Called {0}\n" , isGameShown);
            string resp = string.Format("Is game shown: {0}" , isGameShown);
            FBLog(state, response, resp);
        }

        protected void doLogin()
        {
            // Guards against sending a second permission request while a session is already
            // active.
            if (!FB.IsLoggedIn)
            {
                List<string> permissionList = new List<string>();
                permissionList.Add("public_profile");
                permissionList.Add("email");
                permissionList.Add("user_friends");
                // The three read permissions are requested together, and the outcome arrives
                // asynchronously in onFBHandleResult.
                FB.LogInWithReadPermissions(permissionList, onFBHandleResult);
            }
        }

        public void Login()
        {
            if (FB.IsLoggedIn)
            {
                FBLog("doLoginFB", "error", "already login");
                return;
            }
            // Only this branch reaches doLogin; the "error" label is just log text, since login
            // still proceeds.
            if (FB.IsInitialized)
            {
                FBLog("doLoginFB", "error", "already IsInitialized");
                doLogin();
                return;
            }
            FBLog("doLoginFB", "start", string.Empty);
            // Init is asynchronous; the "end" line below is logged right away, before
            // onFBInitCompleted runs.
            FB.Init(onFBInitCompleted, onHideUnity);
            FBLog("doLoginFB", "end", string.Empty);
        }

    }
}
