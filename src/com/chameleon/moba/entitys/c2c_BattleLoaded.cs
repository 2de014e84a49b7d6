/*
 * Carries a single player id as a message. The id is written after the SFSMessage base fields
 * under the key "Playerid" and read back from the same key.
 */
using com.chameleon.moba.data;

namespace com.chameleon.moba.entitys
{
    public class c2c_BattleLoaded : SFSMessage
    {
        #region c2c_BattleLoaded成员

        protected int Playerid;

        #endregion

        #region c2c_BattleLoaded包装函数


        public int getPlayerid()
        {
            return Playerid;
        }

        public void setPlayerid(int val)
        {
            Playerid = val;
        }

        public static void writeEntity(c2c_BattleLoaded entity, IEntityDataWriter writer)
        {
            entity.write(writer);
        }

        public override void write(IEntityDataWriter writer)
        {
            base.write(writer);
            writer.writeint("Playerid", Playerid);
        }

        public static void readEntity(IEntityDataReader reader, c2c_BattleLoaded entity)
        {
            entity.read(reader);
        }

        public override void read(IEntityDataReader reader)
        {
            // Mirrors write: base fields first, then Playerid from the same key. A missing key
            // leaves it at whatever the reader returns, which is 0 from SFSUser2EntityReader.
            base.read(reader);
            Playerid = reader.readint("Playerid");
        }

        #endregion

    }
}
