/*
 * Message type with no fields beyond SFSMessage. The static helpers and the overrides only forward
 * to the base class serialization.
 */
using com.chameleon.moba.data;

namespace com.chameleon.moba.entitys
{
    public class Resp_JoinRoom : SFSMessage
    {
        public Resp_JoinRoom ()
        {
        }


        public static void writeEntity(Resp_JoinRoom entity, IEntityDataWriter writer)
        {
            entity.write(writer);
        }

        public override void write(IEntityDataWriter writer)
        {
            base.write(writer);
        }

        public static void readEntity(IEntityDataReader reader, Resp_JoinRoom entity)
        {
            entity.read(reader);
        }

        public override void read(IEntityDataReader reader)
        {
            base.read(reader);
        }
    }
}
