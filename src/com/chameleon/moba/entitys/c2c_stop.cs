/*
 * Carries a stop update as a message: player id, X/Z position, a facing direction as an x/z float
 * pair, a float Movespeed, an int FactionFactor and a long Time. write and read handle the
 * SFSMessage base first, then these eight fields under keys equal to their names, in the same
 * order. It shares its keys with c2c_move but has no move direction pair and no Isadjust.
 */
using com.chameleon.moba.data;

namespace com.chameleon.moba.entitys
{
    public class c2c_stop : SFSMessage
    {
        #region c2c_stop成员

        protected int Playerid;

        protected float X;

        protected float Z;

        /// <summary>
        /// Only the facing pair is kept. Without Fwdmovex or Fwdmovez, a stop message carries no
        /// movement direction.
        /// </summary>
        protected float Fwdfacex;

        protected float Fwdfacez;

        /// <summary>
        /// Movespeed is still carried in a stop message; this code does not set it, so it holds
        /// whatever the sender set.
        /// </summary>
        protected float Movespeed;

        protected int FactionFactor;

        protected long Time;

        #region c2c_stop包装函数


        public int getPlayerid()
        {
            return Playerid;
        }

        public void setPlayerid(int val)
        {
            Playerid = val;
        }

        public float getX()
        {
            return X;
        }

        public void setX(float val)
        {
            X = val;
        }

        public float getZ()
        {
            return Z;
        }

        public void setZ(float val)
        {
            Z = val;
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

        public float getMovespeed()
        {
            return Movespeed;
        }

        public void setMovespeed(float val)
        {
            Movespeed = val;
        }

        public int getFactionFactor()
        {
            return FactionFactor;
        }

        public void setFactionFactor(int val)
        {
            FactionFactor = val;
        }

        public long getTime()
        {
            return Time;
        }

        public void setTime(long val)
        {
            Time = val;
        }

        public static void writeEntity(c2c_stop entity, IEntityDataWriter writer)
        {
            entity.write(writer);
        }

        public override void write(IEntityDataWriter writer)
        {
            base.write(writer);
            writer.writeint("Playerid", Playerid);
            writer.writefloat("X", X);
            writer.writefloat("Z", Z);
            writer.writefloat("Fwdfacex", Fwdfacex);
            writer.writefloat("Fwdfacez", Fwdfacez);
            writer.writefloat("Movespeed", Movespeed);
            writer.writeint("FactionFactor", FactionFactor);
            writer.writelong("Time", Time);
        }

        public static void readEntity(IEntityDataReader reader, c2c_stop entity)
        {
            entity.read(reader);
        }

        /// <summary>
        /// Mirrors write: base fields first, then eight fields by matching keys. If a key is added
        /// to write alone, read leaves that field unchanged.
        /// </summary>
        public override void read(IEntityDataReader reader)
        {
            base.read(reader);
            Playerid = reader.readint("Playerid");
            X = reader.readfloat("X");
            Z = reader.readfloat("Z");
            Fwdfacex = reader.readfloat("Fwdfacex");
            Fwdfacez = reader.readfloat("Fwdfacez");
            Movespeed = reader.readfloat("Movespeed");
            FactionFactor = reader.readint("FactionFactor");
            Time = reader.readlong("Time");
        }

        #endregion
        #endregion

    }
}
