/*
 * Wraps the Helpshift SDK: Init installs it with fixed credentials and tags the user with the HTTP
 * session's token, and entries collected through AddConfig are passed on each FAQ or conversation
 * screen call.
 */
using Helpshift;
using System.Collections.Generic;
using CyneTra;

namespace Assets.Target.App.Game.Utils
{
	class HelpShiftHelper : CyneTra.Singleton<HelpShiftHelper>
	{
		static protected string API_KEY = "YOUR_HELPSHIFT_API_KEY";
		static protected string DOMAIN_NAME = "support.studio.example";
		static protected string APP_ID = "YOUR_HELPSHIFT_APP_ID";

		protected Dictionary<string, object> mConfigMap = new Dictionary<string, object>();

		public void Init()
		{
			// Every method silently does nothing when the SDK instance is null.
			var helpshift = HelpshiftSdk.getInstance();
			if (helpshift != null)
			{
				helpshift.install(API_KEY, DOMAIN_NAME, APP_ID);
				// The HTTP client's session must already exist when Init runs.
				helpshift.setUserIdentifier(Network.Http.HttpClient.singleton.Session.UserToken);
			}
		}

		public void SetNameAndEmail(string name ,string email=""){
			var helpshift = HelpshiftSdk.getInstance();
			if (helpshift != null) {
				// The name is prefixed with "Player", so "42" becomes "Player42".
				helpshift.setNameAndEmail(string.Format("Player{0}" , name),email);
			}
		}

		public void AddConfig(string key,object value){
			object old = null;
			// Removing first turns Add into a replace, so the latest value for a key wins instead
			// of throwing on duplicates.
			if (mConfigMap.TryGetValue (key, out old))
				mConfigMap.Remove (key);
			mConfigMap.Add (key, value);
		}

		public void ShowFAQ(){
			var helpshift = HelpshiftSdk.getInstance();
			if (helpshift != null)
			{
				// The whole accumulated map is passed, and it is never cleared, so earlier entries
				// persist across calls.
				helpshift.showFAQs(mConfigMap);
			}
		}

		public void ShowConversation(){
			var helpshift = HelpshiftSdk.getInstance();

			if (helpshift != null)
			{
				helpshift.showConversation(mConfigMap);
			}
		}
	}
}
