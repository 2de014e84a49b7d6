using com.chameleon.moba.data;

namespace com.chameleon.moba.entitys
{
    /// <summary>
    /// Message with nine fields: Playerid, X, Z, Fwdfacex, Fwdfacez, Time, Rebirthcfg,
    /// HitPlayerName and HitPlayerid. Each has a get/set pair. write sends the SFSMessage fields
    /// first and then each field under a key identical to its name. read restores them with the
    /// same keys and types, and the static helpers forward to the instance methods.
    /// </summary>
    public class s2c_PlayerDie : SFSMessage
    {
        /// <summary>
        /// Each field is serialized with a writer method matching its type (int, float, long or
        /// string); changing a field's type means changing both the write call and the read call.
        /// </summary>
        protected int Playerid;
        protected float X;
        protected float Z;
        protected float Fwdfacex;
        protected float Fwdfacez;
        protected long Time;
        protected int Rebirthcfg;
        protected string HitPlayerName;
        protected int HitPlayerid;

        public s2c_PlayerDie ()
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

        public long getTime()
        {
            return (this.Time);
        }

        public void setTime(long val)
        {
            this.Time = val;
        }

        public int getRebirthcfg()
        {
            return (this.Rebirthcfg);
        }

        public void setRebirthcfg(int val)
        {
            this.Rebirthcfg = val;
        }

        public string getHitPlayerName()
        {
            return (this.HitPlayerName);
        }

        public void setHitPlayerName(string val)
        {
            this.HitPlayerName = val;
        }

        public int getHitPlayerid()
        {
            return (this.HitPlayerid);
        }

        public void setHitPlayerid(int val)
        {
            this.HitPlayerid = val;
        }


        public static void writeEntity(s2c_PlayerDie entity, IEntityDataWriter writer)
        {
            entity.write(writer);
        }

        /// <summary>
        /// Every key written here has a read counterpart below with the same name and type. A field
        /// added to the class must be added to both methods, or it will not survive a round trip.
        /// </summary>
        public override void write(IEntityDataWriter writer)
        {
            base.write(writer);
            writer.writeint("Playerid", this.Playerid);
            writer.writefloat("X", this.X);
            writer.writefloat("Z", this.Z);
            writer.writefloat("Fwdfacex", this.Fwdfacex);
            writer.writefloat("Fwdfacez", this.Fwdfacez);
            writer.writelong("Time", this.Time);
            writer.writeint("Rebirthcfg", this.Rebirthcfg);
            // The only string field, written with writestring; how a null value is handled is up
            // to the writer.
            writer.writestring("HitPlayerName", this.HitPlayerName);
            writer.writeint("HitPlayerid", this.HitPlayerid);
        }

        public static void readEntity(IEntityDataReader reader, s2c_PlayerDie entity)
        {
            entity.read(reader);
        }

        /// <summary>
        /// Calls base.read first, so fields owned by SFSMessage are filled before this class's own.
        /// </summary>
        public override void read(IEntityDataReader reader)
        {
            base.read(reader);
            this.Playerid = reader.readint("Playerid");
            this.X = reader.readfloat("X");
            this.Z = reader.readfloat("Z");
            this.Fwdfacex = reader.readfloat("Fwdfacex");
            this.Fwdfacez = reader.readfloat("Fwdfacez");
            this.Time = reader.readlong("Time");
            this.Rebirthcfg = reader.readint("Rebirthcfg");
            // The read counterpart of writestring, under the same "HitPlayerName" key.
            this.HitPlayerName = reader.readstring("HitPlayerName");
            this.HitPlayerid = reader.readint("HitPlayerid");
        }
    }
}
