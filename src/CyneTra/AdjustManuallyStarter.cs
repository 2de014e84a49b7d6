/*
 * Starts the Adjust SDK from code when the Adjust component on the same GameObject has
 * startManually set, then logs each tracking callback the SDK reports. Awake checks that flag and,
 * if it is set, StartAdjust builds a production configuration, registers the six callback methods
 * as delegates and starts the SDK. Each callback writes the non-null fields it receives into one
 * shared StringBuilder and passes the finished line to UT_Utility.Debugger.Log. The callbacks only
 * log and do not touch the configuration or SDK state.
 */
using UnityEngine;
using com.adjust.sdk;
using System.Text;

namespace CyneTra
{
	/// <summary>
	/// Unity adds an Adjust component if none is present, so the GetComponent call in Awake has a
	/// component to read.
	/// </summary>
	[RequireComponent(typeof(global::com.adjust.sdk.Adjust))]
public class AdjustManuallyStarter : MonoBehaviour {

	/// <summary>
	/// A single buffer reused by every callback, so each callback must clear it before writing.
	/// </summary>
	private StringBuilder m_logTxt = new StringBuilder();

	void Awake() 
	{
		// When startManually is false this class does nothing, and starting the SDK is left to
		// other code.
		if (GetComponent<global::com.adjust.sdk.Adjust>().startManually) 
		{
			this.StartAdjust();
		}
	}

	/// <summary>
	/// Every setter must run before Adjust.start, because the configuration object is handed to the
	/// SDK at that call.
	/// </summary>
	void StartAdjust() 
	{
		AdjustEnvironment environment = AdjustEnvironment.Production;
		
		AdjustConfig adjustConfig = new AdjustConfig("YOUR_ADJUST_APP_TOKEN", environment, true);
		// Verbose level, together with the log delegate below, sends the SDK's most detailed
		// messages through the game's own Debugger.
		adjustConfig.setLogLevel(AdjustLogLevel.Verbose);
		adjustConfig.setLogDelegate(msg => global::UT_Utility.Debugger.Log(msg));
		adjustConfig.setSendInBackground(true);
		adjustConfig.setLaunchDeferredDeeplink(true);

		// Event and session callbacks.
		adjustConfig.setEventSuccessDelegate(this.EventSuccessCallback, "Adjust");
		adjustConfig.setEventFailureDelegate(this.EventFailureCallback, "Adjust");
		adjustConfig.setSessionSuccessDelegate(this.SessionSuccessCallback, "Adjust");
		adjustConfig.setSessionFailureDelegate(this.SessionFailureCallback, "Adjust");

		// Deferred deeplink callback.
		adjustConfig.setDeferredDeeplinkDelegate(this.DeferredDeeplinkCallback, "Adjust");

		// Attribution callback.
		adjustConfig.setAttributionChangedDelegate(this.AttributionChangedCallback, "Adjust");
		// Starts the SDK with the configuration built above.
		global::com.adjust.sdk.Adjust.start(adjustConfig);
		// Reports whether the SDK is enabled right after the start call, as the word "enable" or
		// "disable".
		global::UT_Utility.Debugger.Log(string.Format("Adjust start, SDK is {0}", global::com.adjust.sdk.Adjust.isEnabled() ? "enable" : "disable"));
	}

	// This callback is invoked when event is tracked successfully.
	void EventSuccessCallback(AdjustEventSuccess eventSuccessData) {
		// Without this, text from the previous callback would stay at the front of this message.
		this.m_logTxt.Clear();
		this.m_logTxt.Append("[Adjust] Event tracked successfully!");
		// Each field is added only when non-null. For example, with only Message "OK" and
		// EventToken "abc" set, the log reads "[Adjust] Event tracked successfully! Message: OK
		// EventToken: abc".
		if (eventSuccessData.Message != null) {
			this.m_logTxt.Append(" Message: ").Append(eventSuccessData.Message);
		}
		if (eventSuccessData.Timestamp != null) {
			this.m_logTxt.Append(" Timestamp: ").Append(eventSuccessData.Timestamp);
		}
		if (eventSuccessData.Adid != null) {
			this.m_logTxt.Append(" Adid: ").Append(eventSuccessData.Adid);
		}
		if (eventSuccessData.EventToken != null) {
			this.m_logTxt.Append(" EventToken: ").Append(eventSuccessData.EventToken);
		}
		if (eventSuccessData.JsonResponse != null) {
			// The null check is on JsonResponse, but the text logged comes from GetJsonResponse().
			this.m_logTxt.Append(" JsonResponse: ").Append(eventSuccessData.GetJsonResponse());
		}
		global::UT_Utility.Debugger.Log(this.m_logTxt.ToString());
	}

	// This callback is invoked when event tracking fails.
	void EventFailureCallback(AdjustEventFailure eventFailureData) {
		this.m_logTxt.Clear();
		this.m_logTxt.Append("[Adjust] Event tracking failed!");
		if (eventFailureData.Message != null) {
			this.m_logTxt.Append(" Message: ").Append(eventFailureData.Message);
		}
		if (eventFailureData.Timestamp != null) {
			this.m_logTxt.Append(" Timestamp: ").Append(eventFailureData.Timestamp);
		}
		if (eventFailureData.Adid != null) {
			this.m_logTxt.Append(" Adid: ").Append(eventFailureData.Adid);
		}
		if (eventFailureData.EventToken != null) {
			this.m_logTxt.Append(" EventToken: ").Append(eventFailureData.EventToken);
		}
		// WillRetry is appended with no null check, so every failure line shows it.
		this.m_logTxt.Append(" WillRetry: ").Append(eventFailureData.WillRetry);
		if (eventFailureData.JsonResponse != null) {
			this.m_logTxt.Append(" JsonResponse: ").Append(eventFailureData.GetJsonResponse());
		}
		global::UT_Utility.Debugger.Log(this.m_logTxt.ToString());
	}

	// This callback is invoked when session is tracked successfully.
	void SessionSuccessCallback(AdjustSessionSuccess sessionSuccessData) {
		// Same layout as the event callbacks, but without EventToken, since session data is logged
		// without one.
		this.m_logTxt.Clear();
		this.m_logTxt.Append("[Adjust] Session tracked successfully!");
		if (sessionSuccessData.Message != null) {
			this.m_logTxt.Append(" Message: ").Append(sessionSuccessData.Message);
		}
		if (sessionSuccessData.Timestamp != null) {
			this.m_logTxt.Append(" Timestamp: ").Append(sessionSuccessData.Timestamp);
		}
		if (sessionSuccessData.Adid != null) {
			this.m_logTxt.Append(" Adid: ").Append(sessionSuccessData.Adid);
		}
		if (sessionSuccessData.JsonResponse != null) {
			this.m_logTxt.Append(" JsonResponse: ").Append(sessionSuccessData.GetJsonResponse());
		}
		global::UT_Utility.Debugger.Log(this.m_logTxt.ToString());
	}

	// This callback is invoked when session tracking fails.
	void SessionFailureCallback(AdjustSessionFailure sessionFailureData) {
		this.m_logTxt.Clear();
		this.m_logTxt.Append("[Adjust] Session tracking failed!");
		if (sessionFailureData.Message != null) {
			this.m_logTxt.Append(" Message: ").Append(sessionFailureData.Message);
		}
		if (sessionFailureData.Timestamp != null) {
			this.m_logTxt.Append(" Timestamp: ").Append(sessionFailureData.Timestamp);
		}
		if (sessionFailureData.Adid != null) {
			this.m_logTxt.Append(" Adid: ").Append(sessionFailureData.Adid);
		}
		// As with event failures, WillRetry is always included.
		this.m_logTxt.Append(" WillRetry: ").Append(sessionFailureData.WillRetry);
		if (sessionFailureData.JsonResponse != null) {
			this.m_logTxt.Append(" JsonResponse: ").Append(sessionFailureData.GetJsonResponse());
		}
		global::UT_Utility.Debugger.Log(this.m_logTxt.ToString());
	}

	// This callback is invoked when deferred deeplink is reported.
	void DeferredDeeplinkCallback(string deeplinkURL) {
		this.m_logTxt.Clear();
		this.m_logTxt.Append("[Adjust] Deferred deeplink reported!");
		// Unlike the other callbacks, a null value is logged explicitly instead of being left out,
		// so an empty report can still be seen.
		if (deeplinkURL != null) {
			this.m_logTxt.Append(" Deeplink URL: ").Append(deeplinkURL);
		} else {
			this.m_logTxt.Append(" Deeplink URL is null!");
		}
		global::UT_Utility.Debugger.Log(this.m_logTxt.ToString());
	}

	// This callback is invoked when attribution data changed.
	void AttributionChangedCallback(AdjustAttribution attributionData) {
		this.m_logTxt.Clear();
		this.m_logTxt.Append("[Adjust] Attribution changed!");
		// If all eight attribution fields are null, only the header "[Adjust] Attribution
		// changed!" is logged.
		if (attributionData.trackerName != null) {
			this.m_logTxt.Append(" Tracker name: ").Append(attributionData.trackerName);
		}
		if (attributionData.trackerToken != null) {
			this.m_logTxt.Append(" Tracker token: ").Append(attributionData.trackerToken);
		}
		if (attributionData.network != null) {
			this.m_logTxt.Append(" Network: ").Append(attributionData.network);
		}
		if (attributionData.campaign != null) {
			this.m_logTxt.Append(" Campaign: ").Append(attributionData.campaign);
		}
		if (attributionData.adgroup != null) {
			this.m_logTxt.Append(" Adgroup: ").Append(attributionData.adgroup);
		}
		if (attributionData.creative != null) {
			this.m_logTxt.Append(" Creative: ").Append(attributionData.creative);
		}
		if (attributionData.clickLabel != null) {
			this.m_logTxt.Append(" Click label: ").Append(attributionData.clickLabel);
		}
		if (attributionData.adid != null) {
			this.m_logTxt.Append(" ADID: ").Append(attributionData.adid);
		}
		// The finished line is logged once, after all fields have been checked.
		global::UT_Utility.Debugger.Log(this.m_logTxt.ToString());
	}
}
}
