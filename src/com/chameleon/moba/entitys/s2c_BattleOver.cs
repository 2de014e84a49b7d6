/*
 * Message carrying one long value, T, on top of the SFSMessage fields. write and read handle the
 * base fields first and then T under the key "T"; the static helpers forward to them.
 */
using com.chameleon.moba.data;

namespace com.chameleon.moba.entitys
{
    public class s2c_BattleOver : SFSMessage
    {
        protected long T;

        public s2c_BattleOver ()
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


        public static void writeEntity(s2c_BattleOver entity, IEntityDataWriter writer)
        {
            entity.write(writer);
        }

        public override void write(IEntityDataWriter writer)
        {
            base.write(writer);
            // The key here must match the key read back in read; a mismatch would leave T unfilled
            // on the other side.
            writer.writelong("T", this.T);
        }

        public static void readEntity(IEntityDataReader reader, s2c_BattleOver entity)
        {
            entity.read(reader);
        }

        public override void read(IEntityDataReader reader)
        {
            base.read(reader);
            this.T = reader.readlong("T");
        }
    }
}
