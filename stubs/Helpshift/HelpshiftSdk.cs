// Stand-in for the Helpshift support SDK (Helpshift.HelpshiftSdk): records what it was asked to show and logs it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Helpshift
{
    public class HelpshiftSdk
    {
        static HelpshiftSdk s_instance;
        public string apiKey, domain, appId, userIdentifier, name, email;
        public readonly List<string> shown = new List<string>();

        public static HelpshiftSdk getInstance()
        {
            return s_instance ?? (s_instance = new HelpshiftSdk());
        }

        public void install(string apiKey, string domain, string appId)
        {
            this.apiKey = apiKey;
            this.domain = domain;
            this.appId = appId;
        }

        public void setUserIdentifier(string id) { userIdentifier = id; }

        public void setNameAndEmail(string name, string email)
        {
            this.name = name;
            this.email = email;
        }

        public void showFAQs(Dictionary<string, object> config) { Show("FAQs", config); }
        public void showConversation(Dictionary<string, object> config) { Show("Conversation", config); }

        /// <summary>
        /// Only records and logs a line built from the user id, name and config; the Helpshift SDK
        /// would open its support screen instead.
        /// </summary>
        void Show(string what, Dictionary<string, object> config)
        {
            string line = string.Format("Helpshift: show {0} for {1} ({2}) {{{3}}}", what, userIdentifier, name,
                string.Join(", ", config.Select(kv => kv.Key + "=" + kv.Value)));
            shown.Add(line);
            Debug.Log(line);
        }
    }
}
