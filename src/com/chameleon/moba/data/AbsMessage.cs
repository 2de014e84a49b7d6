/*
 * Abstract base for network messages. Subclasses supply decode, encode and dump. They override
 * write and read to move their fields through the entity writer and reader interfaces, whose
 * default bodies here do nothing.
 */
using System;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using com.chameleon.moba.data;

namespace com.chameleon.moba.data
{
    public abstract class AbsMessage : ISerializableEntity
    {
        protected AbsMessage()
        {
            
        }

        public string getName()
        {
            // Uses the runtime type, so a subclass reports its own class name; dump uses it as a
            // header and BattleRoomAgent uses it as a profiler label.
            return this.GetType().Name;
        }


        public abstract void decode(Object val);


        public abstract object encode();

        public abstract string dump();

        #region  ISerializableEntity
        public virtual void write(IEntityDataWriter writer)
        {
        }

        public virtual void read(IEntityDataReader reader)
        {
        }
        #endregion
    }

}
