/*
 * Carries four ints as a message: Playerid, TargetType, GroundModify and Skillid. write and read
 * handle the SFSMessage base first, then these fields under keys equal to their names, in the same
 * order.
 */
using com.chameleon.moba.data;

namespace com.chameleon.moba.entitys
{
    public class c2s_AddPower : SFSMessage
    {
        #region c2s_AddPower成员

        protected int Playerid;

        /// <summary>
        /// Req_AddPower sends a Targetid, while this message sends a TargetType and adds a Skillid.
        /// Both classes share the "Playerid" and "GroundModify" keys.
        /// </summary>
        protected int TargetType;

        protected int GroundModify;

        protected int Skillid;

        #endregion

        #region c2s_AddPower包装函数


        public int getPlayerid()
        {
            return Playerid;
        }

        public void setPlayerid(int val)
        {
            Playerid = val;
        }

        public int getTargetType()
        {
            return TargetType;
        }

        public void setTargetType(int val)
        {
            TargetType = val;
        }

        public int getGroundModify()
        {
            return GroundModify;
        }

        public void setGroundModify(int val)
        {
            GroundModify = val;
        }

        public int getSkillid()
        {
            return Skillid;
        }

        public void setSkillid(int val)
        {
            Skillid = val;
        }

        public static void writeEntity(c2s_AddPower entity, IEntityDataWriter writer)
        {
            entity.write(writer);
        }

        public override void write(IEntityDataWriter writer)
        {
            base.write(writer);
            writer.writeint("Playerid", Playerid);
            writer.writeint("TargetType", TargetType);
            writer.writeint("GroundModify", GroundModify);
            writer.writeint("Skillid", Skillid);
        }

        public static void readEntity(IEntityDataReader reader, c2s_AddPower entity)
        {
            entity.read(reader);
        }

        /// <summary>
        /// A missing key leaves its field at whatever the reader returns, which is 0 from
        /// SFSUser2EntityReader.
        /// </summary>
        public override void read(IEntityDataReader reader)
        {
            base.read(reader);
            Playerid = reader.readint("Playerid");
            TargetType = reader.readint("TargetType");
            GroundModify = reader.readint("GroundModify");
            Skillid = reader.readint("Skillid");
        }

        #endregion

    }
}
