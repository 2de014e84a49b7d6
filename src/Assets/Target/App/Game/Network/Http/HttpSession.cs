/*
 * Holds per-client session values that HttpClient adds to every request. The token starts as the
 * device's unique identifier, and the version as the application version. Login state is derived
 * from UserId.
 */
namespace Assets.Target.App.Game.Network.Http
{
    using UnityEngine;
    using UT_Utility;

    public class HttpSession
    {
        protected string mUserToken = SystemInfo.deviceUniqueIdentifier;
        protected string mVersion = Application.version;

        public bool IsLogin
        {
            get
            {
                // Login is inferred only from UserId: null or empty means logged out. The token is
                // not considered.
                return !string.IsNullOrEmpty (this.UserId);
            }
        }

        public string UserToken
        {
            get
            {
                return this.mUserToken;
            }
            set
            {
                //如果当前版本支持多Token，则这儿不报错了
                this.mUserToken = value;
                // The new value is stored and a warning is logged on every set.
                Debugger.LogWarning("User token cannot be set in production mode");
            }
        }

        /// <summary>
        /// 当前用户登陆后有效的ID
        /// </summary>
        public string UserId
        {
            get;
            set;
        }

        public long Points
        {
            get;
            set;
        }

        public string Version
        {
            get
            {
                return this.mVersion;
            }
        }
    }
}
