using com.chameleon.moba.data;

namespace com.chameleon.moba.entitys
{
    /// <summary>
    /// Message carrying two integers, Blue and Red, on top of the SFSMessage fields. The get/set
    /// pairs expose them, and write and read move them under keys that match the field names. Base
    /// fields are handled first in both directions.
    /// </summary>
    public class s2c_BattleResult : SFSMessage
    {
        protected int Blue;
        protected int Red;

        public s2c_BattleResult ()
        {
        }

        public int getBlue()
        {
            return (this.Blue);
        }

        public void setBlue(int val)
        {
            this.Blue = val;
        }

        public int getRed()
        {
            return (this.Red);
        }

        public void setRed(int val)
        {
            this.Red = val;
        }


        public static void writeEntity(s2c_BattleResult entity, IEntityDataWriter writer)
        {
            entity.write(writer);
        }

        /// <summary>
        /// The field keys written here are the same strings read below; renaming a field without
        /// changing both keys would break round-tripping.
        /// </summary>
        public override void write(IEntityDataWriter writer)
        {
            base.write(writer);
            writer.writeint("Blue", this.Blue);
            writer.writeint("Red", this.Red);
        }

        public static void readEntity(IEntityDataReader reader, s2c_BattleResult entity)
        {
            entity.read(reader);
        }

        public override void read(IEntityDataReader reader)
        {
            base.read(reader);
            this.Blue = reader.readint("Blue");
            this.Red = reader.readint("Red");
        }
    }
}
