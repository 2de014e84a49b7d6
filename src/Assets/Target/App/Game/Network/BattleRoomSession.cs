/*
 * Holds the player name and profession that BattleRoomAgent uses to create the client and to log
 * in, so both must be set before join.
 */
using com.chameleon.moba.data;
using com.chameleon.network.smartfox;

namespace Assets.Target.App.Game.Network 
{
    public class BattleRoomSession
    {
        public BattleRoomSession()         
        {
        }

        public string PlayerName { get; set; }

        public int Profession { get; set; }
    }
}
