// Stand-in for the Adjust Unity SDK (com.adjust.sdk): start() starts the SDK and reports the session and attribution to the callbacks given.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustLogLevel { Verbose }

    public class Adjust : MonoBehaviour
    {
        public bool startManually = true;
        static bool s_enabled;

        /// <summary>
        /// Unlike the Adjust SDK, which reports back later from server responses, this stub calls
        /// the log, session-success and attribution delegates at once, inside start, with a fresh
        /// random adid and no network traffic; the event, failure and deeplink delegates are stored
        /// but never called.
        /// </summary>
        public static void start(AdjustConfig config)
        {
            s_enabled = true;
            string adid = Guid.NewGuid().ToString("N");
            string now = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            if (config.logDelegate != null)
                config.logDelegate(string.Format("[Adjust] Verbose: started, app token {0}, environment {1}, send in background {2}", config.appToken, config.environment, config.sendInBackground));
            if (config.sessionSuccessDelegate != null)
                config.sessionSuccessDelegate(new AdjustSessionSuccess { Message = "Session tracked", Timestamp = now, Adid = adid, JsonResponse = new Dictionary<string, object> { { "adid", adid }, { "timestamp", now } } });
            if (config.attributionChangedDelegate != null)
                config.attributionChangedDelegate(new AdjustAttribution { adid = adid });
        }

        public static bool isEnabled() { return s_enabled; }
    }

    public class AdjustConfig
    {
        internal string appToken;
        internal AdjustEnvironment environment;
        internal bool allowSuppressLogLevel, sendInBackground, launchDeferredDeeplink;
        internal AdjustLogLevel logLevel;
        internal Action<string> logDelegate, deferredDeeplinkDelegate;
        internal Action<AdjustEventSuccess> eventSuccessDelegate;
        internal Action<AdjustEventFailure> eventFailureDelegate;
        internal Action<AdjustSessionSuccess> sessionSuccessDelegate;
        internal Action<AdjustSessionFailure> sessionFailureDelegate;
        internal Action<AdjustAttribution> attributionChangedDelegate;

        public AdjustConfig(string appToken, AdjustEnvironment environment, bool allowSuppressLogLevel)
        {
            this.appToken = appToken;
            this.environment = environment;
            this.allowSuppressLogLevel = allowSuppressLogLevel;
        }

        public void setLogLevel(AdjustLogLevel logLevel) { this.logLevel = logLevel; }
        public void setLogDelegate(Action<string> d) { logDelegate = d; }
        public void setSendInBackground(bool b) { sendInBackground = b; }
        public void setLaunchDeferredDeeplink(bool b) { launchDeferredDeeplink = b; }
        public void setEventSuccessDelegate(Action<AdjustEventSuccess> d, string sceneName) { eventSuccessDelegate = d; }
        public void setEventFailureDelegate(Action<AdjustEventFailure> d, string sceneName) { eventFailureDelegate = d; }
        public void setSessionSuccessDelegate(Action<AdjustSessionSuccess> d, string sceneName) { sessionSuccessDelegate = d; }
        public void setSessionFailureDelegate(Action<AdjustSessionFailure> d, string sceneName) { sessionFailureDelegate = d; }
        public void setDeferredDeeplinkDelegate(Action<string> d, string sceneName) { deferredDeeplinkDelegate = d; }
        public void setAttributionChangedDelegate(Action<AdjustAttribution> d, string sceneName) { attributionChangedDelegate = d; }
    }

    public class AdjustSessionSuccess
    {
        public string Message, Timestamp, Adid;
        public Dictionary<string, object> JsonResponse;

        public string GetJsonResponse() { return LitJson.JsonMapper.ToJson(JsonResponse); }
    }

    public class AdjustSessionFailure : AdjustSessionSuccess
    {
        public bool WillRetry;
    }

    public class AdjustEventSuccess : AdjustSessionSuccess
    {
        public string EventToken;
    }

    public class AdjustEventFailure : AdjustEventSuccess
    {
        public bool WillRetry;
    }

    public class AdjustAttribution
    {
        public string trackerName, trackerToken, network, campaign, adgroup, creative, clickLabel, adid;
    }
}
