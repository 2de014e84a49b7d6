/*
 * Holds the connection settings and two integer options that BattleRoomAgent reads when it joins a
 * battle room.
 */
using com.chameleon.moba.data;
using com.chameleon.network.smartfox;

namespace Assets.Target.App.Game.Network 
{
    public class BattleRoomConfig
    {
        protected SmartFoxConnectInfo mRoomConfig = new SmartFoxConnectInfo();
        /// <summary>
        /// Starts at 3 and is passed unchanged to the SmartFoxNetClient constructor in
        /// BattleRoomAgent.join.
        /// </summary>
        protected int mModel = 3;
        /// <summary>
        /// Starts at 1 and is overwritten with the client's DisplayFaction once login succeeds.
        /// </summary>
        protected int mFactionMapping = 1;
        public BattleRoomConfig()         
        {
        }

        public SmartFoxConnectInfo ConnectionConfig { get { return mRoomConfig; } }

        public int Model { get { return mModel; } set { mModel = value;} }

        public int FactionMapping { get { return mFactionMapping ; } set { mFactionMapping = value; } }
    }
}
