/*
 * Carries a single player id as a message. The id is written after the SFSMessage base fields
 * under "Playerid" and read back from that key, the same layout as c2c_BattleLoaded.
 */
using com.chameleon.moba.data;

namespace com.chameleon.moba.entitys
{
    public class Req_BattleLoaded : SFSMessage
    {
        #region Req_BattleLoaded成员

        protected int Playerid;

        #region Req_BattleLoaded包装函数


        public int getPlayerid()
        {
            return Playerid;
        }

        public void setPlayerid(int val)
        {
            Playerid = val;
        }

        public static void writeEntity(Req_BattleLoaded entity, IEntityDataWriter writer)
        {
            entity.write(writer);
        }

        public override void write(IEntityDataWriter writer)
        {
            base.write(writer);
            writer.writeint("Playerid", Playerid);
        }

        public static void readEntity(IEntityDataReader reader, Req_BattleLoaded entity)
        {
            entity.read(reader);
        }

        /// <summary>
        /// Uses the same key and type as c2c_BattleLoaded, so either class can read a Playerid from
        /// the same source.
        /// </summary>
        public override void read(IEntityDataReader reader)
        {
            base.read(reader);
            Playerid = reader.readint("Playerid");
        }

        #endregion
        #endregion
    }
}
