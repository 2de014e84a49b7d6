/*
 * Carries one hit report as a message: the acting player id, a target id, a skill id, a
 * Targetlifeframe value and a TargetIsDie value, all as ints. write and read handle the SFSMessage
 * base first, then these five ints under keys matching their names, in the same order.
 */
using com.chameleon.moba.data;

namespace com.chameleon.moba.entitys
{
    public class c2c_hurt : SFSMessage
    {
        #region c2c_hurt成员

        protected int Playerid;

        protected int Targetid;

        protected int Skillid;

        protected int Targetlifeframe;

        /// <summary>
        /// Held as an int rather than a bool and sent with writeint, so any integer the sender sets
        /// passes through unchanged. Nothing here limits it to 0 or 1.
        /// </summary>
        protected int TargetIsDie;

        #region c2c_hurt包装函数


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

        public int getSkillid()
        {
            return Skillid;
        }

        public void setSkillid(int val)
        {
            Skillid = val;
        }

        public int getTargetlifeframe()
        {
            return Targetlifeframe;
        }

        public void setTargetlifeframe(int val)
        {
            Targetlifeframe = val;
        }

        public int getTargetIsDie()
        {
            return TargetIsDie;
        }

        public void setTargetIsDie(int val)
        {
            TargetIsDie = val;
        }

        public static void writeEntity(c2c_hurt entity, IEntityDataWriter writer)
        {
            entity.write(writer);
        }

        public override void write(IEntityDataWriter writer)
        {
            base.write(writer);
            writer.writeint("Playerid", Playerid);
            writer.writeint("Targetid", Targetid);
            writer.writeint("Skillid", Skillid);
            writer.writeint("Targetlifeframe", Targetlifeframe);
            writer.writeint("TargetIsDie", TargetIsDie);
        }

        public static void readEntity(IEntityDataReader reader, c2c_hurt entity)
        {
            entity.read(reader);
        }

        /// <summary>
        /// Mirrors write field for field. A key absent from the source leaves that field at
        /// whatever the reader returns, which is 0 from SFSUser2EntityReader.
        /// </summary>
        public override void read(IEntityDataReader reader)
        {
            base.read(reader);
            Playerid = reader.readint("Playerid");
            Targetid = reader.readint("Targetid");
            Skillid = reader.readint("Skillid");
            Targetlifeframe = reader.readint("Targetlifeframe");
            TargetIsDie = reader.readint("TargetIsDie");
        }

        #endregion
        #endregion

    }
}
