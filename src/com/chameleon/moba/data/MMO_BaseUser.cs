/*
 * Base type for user entities, adding an ownership flag and a display name on top of SFSMessage
 * serialization.
 */
using com.chameleon.moba.data;

namespace com.chameleon.moba.data
{
    public class MMO_BaseUser : SFSMessage
    {
        public MMO_BaseUser()
        {
        }

        /// <summary>
        /// Set by BattleRoomAgent from the server's IsItMe flag whenever the user is added or
        /// updated.
        /// </summary>
        public bool IsMine
        {
            get;
            set;
        }

        public string DisplayName
        {
            get;
            set;
        }
    }
}
