using com.chameleon.moba.data;

namespace com.chameleon.moba.entitys
{
    /// <summary>
    /// Message with Playerid, X, Z, Fwdfacex and Fwdfacez on top of the SFSMessage fields, with a
    /// get/set pair for each. write and read handle the base fields first, then each field under a
    /// key equal to its name, and the static helpers forward to them.
    /// </summary>
    public class s2c_PlayerRebirth : SFSMessage
    {
        protected int Playerid;
        protected float X;
        protected float Z;
        protected float Fwdfacex;
        protected float Fwdfacez;

        public s2c_PlayerRebirth ()
        {
        }

        public int getPlayerid()
        {
            return (this.Playerid);
        }

        public void setPlayerid(int val)
        {
            this.Playerid = val;
        }

        public float getX()
        {
            return (this.X);
        }

        public void setX(float val)
        {
            this.X = val;
        }

        public float getZ()
        {
            return (this.Z);
        }

        public void setZ(float val)
        {
            this.Z = val;
        }

        public float getFwdfacex()
        {
            return (this.Fwdfacex);
        }

        public void setFwdfacex(float val)
        {
            this.Fwdfacex = val;
        }

        public float getFwdfacez()
        {
            return (this.Fwdfacez);
        }

        public void setFwdfacez(float val)
        {
            this.Fwdfacez = val;
        }


        public static void writeEntity(s2c_PlayerRebirth entity, IEntityDataWriter writer)
        {
            entity.write(writer);
        }

        /// <summary>
        /// The keys and types written here (one int and four floats) must stay in step with read
        /// below; a key that differs on one side leaves that field unfilled after reading.
        /// </summary>
        public override void write(IEntityDataWriter writer)
        {
            base.write(writer);
            writer.writeint("Playerid", this.Playerid);
            writer.writefloat("X", this.X);
            writer.writefloat("Z", this.Z);
            writer.writefloat("Fwdfacex", this.Fwdfacex);
            writer.writefloat("Fwdfacez", this.Fwdfacez);
        }

        public static void readEntity(IEntityDataReader reader, s2c_PlayerRebirth entity)
        {
            entity.read(reader);
        }

        /// <summary>
        /// Mirrors write: the base fields first, then the same five keys with the same reader
        /// types.
        /// </summary>
        public override void read(IEntityDataReader reader)
        {
            base.read(reader);
            this.Playerid = reader.readint("Playerid");
            this.X = reader.readfloat("X");
            this.Z = reader.readfloat("Z");
            this.Fwdfacex = reader.readfloat("Fwdfacex");
            this.Fwdfacez = reader.readfloat("Fwdfacez");
        }
    }
}
