/*
 * Carries one movement update as a message. It holds a player id, an X/Z position, a move
 * direction and a facing direction as x/z float pairs, a float Movespeed, an int Isadjust, an int
 * FactionFactor and a long Time. write and read handle the SFSMessage base first, then these
 * eleven fields under keys equal to their names, in the same order. Compared with c2c_stop, it
 * adds the Fwdmovex/Fwdmovez pair and Isadjust; the other fields share names, keys and types with
 * that class.
 */
using com.chameleon.moba.data;

namespace com.chameleon.moba.entitys
{
    public class c2c_move : SFSMessage
    {
        #region c2c_move成员

        protected int Playerid;

        /// <summary>
        /// Only X and Z are sent; this message has no Y coordinate.
        /// </summary>
        protected float X;

        protected float Z;

        /// <summary>
        /// The move and face directions are separate pairs, so the two directions can differ. Each
        /// component is its own float key.
        /// </summary>
        protected float Fwdmovex;

        protected float Fwdmovez;

        protected float Fwdfacex;

        protected float Fwdfacez;

        /// <summary>
        /// The key here is "Movespeed", unlike MMO_User's "Speed", so a source filled for one type
        /// does not fill the other's field.
        /// </summary>
        protected float Movespeed;

        /// <summary>
        /// An int, not a bool, sent with writeint; nothing here restricts it to 0 or 1.
        /// </summary>
        protected int Isadjust;

        /// <summary>
        /// Uses the same key and int type as FactionFactor in MMO_User and c2c_stop, so all three
        /// read it from a source key of the same name.
        /// </summary>
        protected int FactionFactor;

        protected long Time;

        #endregion

        #region c2c_move包装函数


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

        public float getFwdmovex()
        {
            return Fwdmovex;
        }

        public void setFwdmovex(float val)
        {
            Fwdmovex = val;
        }

        public float getFwdmovez()
        {
            return Fwdmovez;
        }

        public void setFwdmovez(float val)
        {
            Fwdmovez = val;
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

        public int getIsadjust()
        {
            return Isadjust;
        }

        public void setIsadjust(int val)
        {
            Isadjust = val;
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

        public static void writeEntity(c2c_move entity, IEntityDataWriter writer)
        {
            entity.write(writer);
        }

        public override void write(IEntityDataWriter writer)
        {
            base.write(writer);
            writer.writeint("Playerid", Playerid);
            writer.writefloat("X", X);
            writer.writefloat("Z", Z);
            writer.writefloat("Fwdmovex", Fwdmovex);
            writer.writefloat("Fwdmovez", Fwdmovez);
            writer.writefloat("Fwdfacex", Fwdfacex);
            writer.writefloat("Fwdfacez", Fwdfacez);
            writer.writefloat("Movespeed", Movespeed);
            writer.writeint("Isadjust", Isadjust);
            writer.writeint("FactionFactor", FactionFactor);
            writer.writelong("Time", Time);
        }

        public static void readEntity(IEntityDataReader reader, c2c_move entity)
        {
            entity.read(reader);
        }

        /// <summary>
        /// Mirrors write field for field. If a key is added to write but not here, that field keeps
        /// its previous value after read.
        /// </summary>
        public override void read(IEntityDataReader reader)
        {
            base.read(reader);
            Playerid = reader.readint("Playerid");
            X = reader.readfloat("X");
            Z = reader.readfloat("Z");
            Fwdmovex = reader.readfloat("Fwdmovex");
            Fwdmovez = reader.readfloat("Fwdmovez");
            Fwdfacex = reader.readfloat("Fwdfacex");
            Fwdfacez = reader.readfloat("Fwdfacez");
            Movespeed = reader.readfloat("Movespeed");
            Isadjust = reader.readint("Isadjust");
            FactionFactor = reader.readint("FactionFactor");
            Time = reader.readlong("Time");
        }

        #endregion

    }
}
