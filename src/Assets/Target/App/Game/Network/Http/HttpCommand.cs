/*
 * A command is a named request whose JSON parameters the caller fills through Params. HttpClient
 * sets Client when it is queued, fills in a missing Timeout, calls seal to stamp the name into the
 * parameters, and finally calls notifyResponse with the result.
 */
namespace Assets.Target.App.Game.Network.Http
{
    using SFSLitJson;

    using Assets.Target.App.Game.Utils;

    public class HttpCommand
    {
        protected JsonData mParams = new JsonData();
        public delegate void CallBackHandler(HttpResponse data);

        public HttpCommand()
        {
        }

        public HttpClient Client
        {
            get;
            internal set;
        }

        /// <summary>
        /// Null means the client's DefaultTimeout is used, and it is written back here when the
        /// request is built.
        /// </summary>
        public int? Timeout //Seconds
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        protected string Act
        {
            get;
            set;
        }

        public JsonData Params
        {
            get
            {
                return this.mParams;
            }
        }

        public bool Sealed
        {
            get;
            protected set;
        }

        public HttpCommand.CallBackHandler OnResponse
        {
            get;
            set;
        }

        /// <summary>
        /// Runs once: later calls leave the parameters alone, so renaming the command after it is
        /// sealed does not change the "cmd" value already sent.
        /// </summary>
        internal void seal()
        {
            if(!Sealed)
            {
                mParams["cmd"] = this.Name;
                Sealed = true;
            }
        }

        internal void notifyResponse(HttpResponse response)
        {
            // The callback is wrapped in Begin/End tracing. When OnResponse is null, only the
            // trace is recorded.
            CriticalEvent.singleton.Begin(CriticalEventType.Network, string.Format("HttpClient.notifyResponse[{0}]", Name));
            if (OnResponse != null)
            {
                OnResponse(response);
            }
            CriticalEvent.singleton.End(CriticalEventType.Network, string.Format("HttpClient.notifyResponse[{0}]", Name));
        }
    }
}
