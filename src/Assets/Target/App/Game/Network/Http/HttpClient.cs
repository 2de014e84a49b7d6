/*
 * Queues HTTP commands and sends them one at a time as form-encoded POST requests, parses each
 * reply as JSON and hands it to the command's callback. Callers enqueue with SendCommand and must
 * keep calling ProcessCommands. Each call starts at most one request, and it returns early while
 * mHandlingCommand shows that one is in flight. makeRequest seals the command, merges its
 * parameters with fields from HttpSession and writes the body. sendRequest awaits the reply, fills
 * an HttpResponse and clears the flag after the callback, so the next queued command can start.
 */
namespace Assets.Target.App.Game.Network.Http
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.IO;
    using System.Text;

    using CyneTra;
    using UT_Utility;

    using UnityEngine;

    using Assets.Target.App.Game.Utils;

    using SFSLitJson;

    /**
     * HttpClient
     * */
    public class HttpClient : Singleton<HttpClient>
    {
        /// <summary>
        /// True from the moment a command is dequeued until sendRequest has run its callback; it is
        /// what serializes requests.
        /// </summary>
        protected bool mHandlingCommand;
        /// <summary>
        /// First in, first out: commands are sent in the order SendCommand received them.
        /// </summary>
        protected Queue<HttpCommand> mCommandQueue = new Queue<HttpCommand>();

        /// <summary>
        /// Read on every request for the version and token fields, so changes to it affect only
        /// requests built afterwards.
        /// </summary>
        protected HttpSession mHttpSession = new HttpSession();

        /// <summary>
        /// In seconds; makeRequest multiplies it by 1000, because the web request expects
        /// milliseconds.
        /// </summary>
        protected int mDefaultTimeout = 15; //Default 15 second
        /// <summary>
        /// Read when each request is built, so changing Endpoint redirects only commands not yet
        /// dequeued.
        /// </summary>
        protected string mEndpoint = "http://203.0.113.10:8881/www/json.php";

        public string Endpoint
        {
            get
            {
                return this.mEndpoint;
            }

            set
            {
                this.mEndpoint = value;
            }
        }

        public HttpSession Session
        {
            get
            {
                return this.mHttpSession;
            }
        }

        public int DefaultTimeout
        {
            get
            {
                return this.mDefaultTimeout;
            }
            set
            {
                this.mDefaultTimeout = value;
            }
        }

        /// <summary>
        /// Only enqueues; nothing is sent until ProcessCommands runs. A null command is silently
        /// ignored.
        /// </summary>
        public void SendCommand(HttpCommand command)
        {
            if (command != null)
            {
                // Gives the command a back-reference to the client that will send it.
                command.Client = this;
                mCommandQueue.Enqueue(command);
            }
        }

        public void ProcessCommands()
        {
            if (mHandlingCommand)
            {
                return;
            }

            if (mCommandQueue.Count > 0)
            {
                mHandlingCommand = true;

                // makeRequest and the start of sendRequest run on the caller's thread up to the
                // first await, so the body is already written when this call returns.
                HttpCommand command = mCommandQueue.Dequeue();
                WebRequest request = this.makeRequest(command);

                this.sendRequest(request, command);
            }
        }

        protected WebRequest makeRequest(HttpCommand command)
        {
            //Command::Timeout may be null
            if (!command.Timeout.HasValue)
            {
                // The default is written onto the command itself. With no timeout set and
                // DefaultTimeout 15, request.Timeout becomes 15 * 1000 = 15000 ms.
                command.Timeout = (int?)DefaultTimeout;
            }

            //Seal the JsonParam
            command.seal();

            // Every field below is sent on each request, including those that are empty strings.
            Dictionary<string, string> PostData = new Dictionary<string, string>();

            JsonData jsonParam = new JsonData();
            // Params is wrapped in a new JsonData through Add instead of being serialized
            // directly, so _cs carries that outer value.
            jsonParam.Add(command.Params);
            string jsonString = jsonParam.ToJson();

            PostData["_cs"] = jsonString;
            PostData["_cv"] = Session.Version;
            PostData["_h"] = string.Empty;
            PostData["_hn"] = string.Empty;

            //We don't need it, For sending last request timestamp to server
            PostData["_lt"] = string.Empty; 

            // Both _sb and _su carry the same UserToken.
            PostData["_sb"] = Session.UserToken;
            PostData["_su"] = Session.UserToken;
            PostData["_v"] = Session.Version;

            // Only the values are URL-encoded; the keys are written as they are. For example, a
            // value "a b" is sent as "a+b".
            string postDataString = string.Join("&",
            PostData.Select(pair => string.Format("{0}={1}", pair.Key, WebUtility.UrlEncode(pair.Value))
            ));

            HttpWebRequest request = null;

            // The data goes in the request body, so the token stays out of the URL.
            request = (HttpWebRequest)HttpWebRequest.Create(Endpoint);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.Timeout = command.Timeout.Value * 1000;
            // The body is UTF-8 bytes of the already URL-encoded string.
            byte[] body = Encoding.UTF8.GetBytes(postDataString);
            // The body is written synchronously before the response is awaited; disposing the
            // stream ends the upload.
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }

            return request;
        }

        /// <summary>
        /// Runs as async void, so callers cannot await it. Completion is signalled only by the
        /// callback and by mHandlingCommand going false.
        /// </summary>
        protected async void sendRequest(WebRequest request, HttpCommand command)
        {
            CriticalEvent.singleton.Begin(CriticalEventType.Network, string.Format("HttpClient.sendRequest[{0}]", command.Name));

            HttpResponse response = new HttpResponse();
            
            try
            {
                CriticalEvent.singleton.Trace(CriticalEventType.Network, "GetResponseAsync.begin");
                WebResponse webResponse = await request.GetResponseAsync();
                CriticalEvent.singleton.Trace(CriticalEventType.Network, "GetResponseAsync.end");
                var sr = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8);
                string raw_data = sr.ReadToEnd();
                sr.Close();

                // A body that is not valid JSON throws here and is handled by the catch as an HTTP
                // error.
                response.Data = JsonMapper.ToObject(raw_data);
                CriticalEvent.singleton.Trace(CriticalEventType.Network, "response.json.length:" + response.Data.Count);
                response.IsHttpError = false;
            
                // The matching End is traced only on the success path; on failure the catch traces
                // the exception instead.
                CriticalEvent.singleton.End(CriticalEventType.Network, string.Format("HttpClient.sendRequest[{0}]", command.Name));
            }
            catch (Exception ex)
            {
                CriticalEvent.singleton.Trace(CriticalEventType.Network, string.Format("Error:[{0}]", ex.ToString()));
                UT_Utility.Debugger.LogError("HttpClient.getResponse:Error{0}", ex.ToString());
                // Any exception, whether from the network, reading or parsing, is reported only
                // through IsHttpError; Data is then unset unless parsing had already succeeded.
                response.IsHttpError = true;
            }
            
            // The callback always runs, success or failure, and the finally clears the flag even
            // if the callback throws, so the queue keeps moving.
            try
            {
                command.notifyResponse (response);
            }
            finally
            {
                mHandlingCommand = false;
            }
        }
    }
}
