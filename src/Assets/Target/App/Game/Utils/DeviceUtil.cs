/*
 * Provides two static device queries: whether a debug switch directory exists on either SD card
 * path, and a string map describing language, build channel, network, OS and hardware for
 * reporting.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

namespace Assets.Target.App.Game.Utils
{
    class DeviceUtil
    {
        /// <summary>
        /// Either directory existing turns the toggle on; the first match ends the search.
        /// </summary>
        static readonly string[] DebugToggleDirPaths = new[] { 
            "/storage/sdcard0/gs/debugtoggle/debugbutton",
            "/storage/sdcard1/gs/debugtoggle/debugbutton",
        };

        public static bool IsDebugToggleEnabled()
        {
            bool enabled = false;
            // Any exception while checking leaves the result false, so the toggle is off unless a
            // directory is positively found.
            try
            {
                foreach (var path in DebugToggleDirPaths)
                {
                    if (Directory.Exists(path))
                    {
                        enabled = true;
                        break;
                    }
                }
            }
            catch (System.Exception)
            {
            }
            return enabled;
        }

        public static Dictionary<string, string> GetDeviceInfo()
        {
            Dictionary<string, string> infoDict = new Dictionary<string, string> ();
            infoDict ["lang"] = Application.systemLanguage.ToString ();

            // Platforms other than Android and iOS report "none" as the channel prefix.
            string appChannel = "none";
            switch (Application.platform) {
            case RuntimePlatform.Android:
                appChannel = "android";
                break;
            case RuntimePlatform.IPhonePlayer:
                appChannel = "ios";
                break;
            default:
                break;
            }
            // For example Android with identifier com.example.game gives
            // "android_com_example_game".
            infoDict ["channel"] = string.Format ("{0}_{1}", appChannel, Application.identifier.Replace ('.', '_'));

            // Unreachable or unknown network reports "None", capitalized unlike the channel
            // default.
            string appNetwork = "None";
            switch (Application.internetReachability) {
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                appNetwork = "wifi";
                break;
            case NetworkReachability.ReachableViaCarrierDataNetwork:
                appNetwork = "mobile";
                break;
            default:
                break;
            }

            infoDict ["network"] = appNetwork;

            infoDict ["os"] = SystemInfo.operatingSystem;
            // Both "os" and "os_version" get the same full operating system string.
            infoDict ["os_version"] = SystemInfo.operatingSystem;
            infoDict ["model"] = SystemInfo.deviceModel;
            infoDict ["modelname"] = SystemInfo.deviceName;
            // Unity reports system memory in megabytes.
            infoDict ["memory"] = SystemInfo.systemMemorySize.ToString ();
            infoDict ["cpu"] = SystemInfo.processorType;
            infoDict ["opengl"] = SystemInfo.graphicsDeviceVersion;
            // The resolution list can be empty, in which case both width and height keys are left
            // out of the map; otherwise the first entry is used.
            if (Screen.resolutions.Length > 0) {
                infoDict ["phone_width"] = Screen.resolutions[0].width.ToString ();
                infoDict ["phone_height"] = Screen.resolutions[0].height.ToString ();
            }
            infoDict ["shaderlvl"] = SystemInfo.graphicsShaderLevel.ToString ();
            infoDict ["graphicdevice"] = SystemInfo.graphicsDeviceName;
            // Graphics memory is also in megabytes.
            infoDict ["graphicmemory"] = SystemInfo.graphicsMemorySize.ToString ();
            return infoDict;
        }
    }
}
