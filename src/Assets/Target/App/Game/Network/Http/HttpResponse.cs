/*
 * Holds the outcome of one HTTP command. HttpClient sets Data and IsHttpError; its setters are
 * internal, so callers elsewhere only read it.
 */
namespace Assets.Target.App.Game.Network.Http
{
    using SFSLitJson;

    public class HttpResponse
    {
        /// <summary>
        /// 网络层是否正确处理了(200状态未必就是ErrorCode=0)
        /// </summary>
        public bool IsNetworkError
        {
            get;
            internal set;
        }

        /// <summary>
        /// Http请求是否出错
        /// </summary>
        public bool IsHttpError
        {
            get;
            internal set;
        }

        public string ErrorMessage
        {
            get;
            internal set;
        }

        public long ResponseCode
        {
            get;
            internal set;
        }

        /// <summary>
        /// 原始数据
        /// </summary>
        public JsonData Data
        {
            // Parsed JSON body, assigned only when the body was read and parsed; after a failure,
            // check IsHttpError before using it.
            get;
            internal set;
        }

    }
}
