/*
 * Carries three ints as a message: Playerid, Targetid and GroundModify. They are written after the
 * SFSMessage base fields and read back from the same keys in the same order.
 */
using com.chameleon.moba.data;

namespace com.chameleon.moba.entitys
{
    public class Req_AddPower: SFSMessage
    {
        #region Req_AddPower成员

        protected int Playerid;

        /// <summary>
        /// A target id here, where c2s_AddPower sends a TargetType and a Skillid instead.
        /// </summary>
        protected int Targetid;

        protected int GroundModify;

        #region Req_AddPower包装函数


        public int getPlayerid()
        {
            return Playerid;
        }

        public void setPlayerid(int val)
        {
            Playerid = val;
        }

        public int getTargetid()
        {
            return Targetid;
        }

        public void setTargetid(int val)
        {
            Targetid = val;
        }

        public int getGroundModify()
        {
            return GroundModify;
        }

        public void setGroundModify(int val)
        {
            GroundModify = val;
        }

        public static void writeEntity(Req_AddPower entity, IEntityDataWriter writer)
        {
            entity.write(writer);
        }

        public  override void write(IEntityDataWriter writer)
        {
            base.write(writer);
            writer.writeint("Playerid",Playerid);
            writer.writeint("Targetid",Targetid);
            writer.writeint("GroundModify",GroundModify);
        }

        public static void readEntity(IEntityDataReader reader, Req_AddPower entity)
        {
            entity.read(reader);
        }

        /// <summary>
        /// Mirrors write. A key missing from the source leaves that field at whatever the reader
        /// returns, which is 0 from SFSUser2EntityReader.
        /// </summary>
        public override void read(IEntityDataReader reader)
        {
            base.read(reader);
            Playerid = reader.readint("Playerid");
            Targetid = reader.readint("Targetid");
            GroundModify = reader.readint("GroundModify");
        }

        #endregion
        #endregion
    }
}
