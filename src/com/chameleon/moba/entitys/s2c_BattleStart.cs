using com.chameleon.moba.data;

namespace com.chameleon.moba.entitys
{
    /// <summary>
    /// Message carrying T as a long and Duration as an int on top of the SFSMessage fields. The
    /// get/set pairs give access to them. write and read process the base fields and then these two
    /// under keys named after them, and the static helpers forward to the instance methods.
    /// </summary>
    public class s2c_BattleStart : SFSMessage
    {
        protected long T;
        protected int Duration;

        public s2c_BattleStart ()
        {
        }

        public long getT()
        {
            return (this.T);
        }

        public void setT(long val)
        {
            this.T = val;
        }

        public int getDuration()
        {
            return (this.Duration);
        }

        public void setDuration(int val)
        {
            this.Duration = val;
        }


        public static void writeEntity(s2c_BattleStart entity, IEntityDataWriter writer)
        {
            entity.write(writer);
        }

        public override void write(IEntityDataWriter writer)
        {
            // The base class is written first, mirroring read, so both sides process fields in the
            // same order.
            base.write(writer);
            writer.writelong("T", this.T);
            writer.writeint("Duration", this.Duration);
        }

        public static void readEntity(IEntityDataReader reader, s2c_BattleStart entity)
        {
            entity.read(reader);
        }

        public override void read(IEntityDataReader reader)
        {
            base.read(reader);
            this.T = reader.readlong("T");
            this.Duration = reader.readint("Duration");
        }
    }
}
