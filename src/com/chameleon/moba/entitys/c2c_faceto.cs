/*
 * Carries a player id, a facing direction as separate x and z floats, and a long Time value as a
 * message. write and read each handle the SFSMessage base first, then the four fields under keys
 * equal to their names. Both methods must change together to keep the format symmetric.
 */
using com.chameleon.moba.data;

namespace com.chameleon.moba.entitys
{
    public class c2c_faceto : SFSMessage
    {
        #region c2c_faceto成员

        protected int Playerid;

        /// <summary>
        /// The facing direction is split into Fwdfacex and Fwdfacez. Nothing here normalizes the
        /// pair, so the values the sender set are carried as they are.
        /// </summary>
        protected float Fwdfacex;

        protected float Fwdfacez;

        protected long Time;

        #endregion

        #region c2c_faceto包装函数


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

        public long getTime()
        {
            return Time;
        }

        public void setTime(long val)
        {
            Time = val;
        }

        public static void writeEntity(c2c_faceto entity, IEntityDataWriter writer)
        {
            entity.write(writer);
        }

        public override void write(IEntityDataWriter writer)
        {
            base.write(writer);
            writer.writeint("Playerid", Playerid);
            writer.writefloat("Fwdfacex", Fwdfacex);
            writer.writefloat("Fwdfacez", Fwdfacez);
            writer.writelong("Time", Time);
        }

        public static void readEntity(IEntityDataReader reader, c2c_faceto entity)
        {
            entity.read(reader);
        }

        public override void read(IEntityDataReader reader)
        {
            base.read(reader);
            Playerid = reader.readint("Playerid");
            Fwdfacex = reader.readfloat("Fwdfacex");
            Fwdfacez = reader.readfloat("Fwdfacez");
            // Read with readlong under "Time". A missing key yields whatever the reader returns
            // for it, which is 0 from SFSUser2EntityReader.
            Time = reader.readlong("Time");
        }

        #endregion

    }
}
