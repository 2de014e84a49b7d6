/*
 * Message type with no fields of its own: it reads and writes only what SFSMessage handles, and
 * the static writeEntity and readEntity helpers forward to the virtual write and read.
 */
using com.chameleon.moba.data;

namespace com.chameleon.moba.entitys
{
    public class Resp_BattleLoaded : SFSMessage
    {
        public Resp_BattleLoaded ()
        {
        }


        public static void writeEntity(Resp_BattleLoaded entity, IEntityDataWriter writer)
        {
            entity.write(writer);
        }

        public override void write(IEntityDataWriter writer)
        {
            base.write(writer);
        }

        public static void readEntity(IEntityDataReader reader, Resp_BattleLoaded entity)
        {
            entity.read(reader);
        }

        public override void read(IEntityDataReader reader)
        {
            base.read(reader);
        }
    }
}
