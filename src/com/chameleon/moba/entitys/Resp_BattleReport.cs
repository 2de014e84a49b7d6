/*
 * Message type that adds no fields to SFSMessage. Its serialization is just the base read and
 * write, reached directly or through the static writeEntity and readEntity helpers.
 */
using com.chameleon.moba.data;

namespace com.chameleon.moba.entitys
{
    public class Resp_BattleReport : SFSMessage
    {
        public Resp_BattleReport ()
        {
        }


        public static void writeEntity(Resp_BattleReport entity, IEntityDataWriter writer)
        {
            entity.write(writer);
        }

        public override void write(IEntityDataWriter writer)
        {
            base.write(writer);
        }

        public static void readEntity(IEntityDataReader reader, Resp_BattleReport entity)
        {
            entity.read(reader);
        }

        public override void read(IEntityDataReader reader)
        {
            base.read(reader);
        }
    }
}
