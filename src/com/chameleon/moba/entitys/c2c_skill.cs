/*
 * Carries a skill use as a message: the player id, a facing direction as an x/z float pair, and
 * the skill id. write and read handle the SFSMessage base first, then these four fields under keys
 * equal to their names, in the same order.
 */
using com.chameleon.moba.data;

namespace com.chameleon.moba.entitys
{
    public class c2c_skill : SFSMessage
    {
        #region c2c_skill成员

        protected int Playerid;

        /// <summary>
        /// Unlike c2c_move, this message carries no position or move direction, only the facing
        /// pair.
        /// </summary>
        protected float Fwdfacex;

        protected float Fwdfacez;

        protected int Skillid;

        #endregion

        #region c2c_skill包装函数


        public int getPlayerid()
        {
            return Playerid;
        }

        public void setPlayerid(int val)
        {
            Playerid = val;
        }

        public float getFwdfacex()
        {
            return Fwdfacex;
        }

        public void setFwdfacex(float val)
        {
            Fwdfacex = val;
        }

        public float getFwdfacez()
        {
            return Fwdfacez;
        }

        public void setFwdfacez(float val)
        {
            Fwdfacez = val;
        }

        public int getSkillid()
        {
            return Skillid;
        }

        public void setSkillid(int val)
        {
            Skillid = val;
        }

        public static void writeEntity(c2c_skill entity, IEntityDataWriter writer)
        {
            entity.write(writer);
        }

        public override void write(IEntityDataWriter writer)
        {
            base.write(writer);
            writer.writeint("Playerid", Playerid);
            writer.writefloat("Fwdfacex", Fwdfacex);
            writer.writefloat("Fwdfacez", Fwdfacez);
            writer.writeint("Skillid", Skillid);
        }

        public static void readEntity(IEntityDataReader reader, c2c_skill entity)
        {
            entity.read(reader);
        }

        /// <summary>
        /// Mirrors write: base fields first, then the four fields by key. A missing key gives
        /// whatever the reader returns for it, which is 0 from SFSUser2EntityReader.
        /// </summary>
        public override void read(IEntityDataReader reader)
        {
            base.read(reader);
            Playerid = reader.readint("Playerid");
            Fwdfacex = reader.readfloat("Fwdfacex");
            Fwdfacez = reader.readfloat("Fwdfacez");
            Skillid = reader.readint("Skillid");
        }

        #endregion

    }
}
