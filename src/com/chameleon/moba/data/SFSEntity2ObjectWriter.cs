/*
 * Implements the entity writer on top of an SFSObject, so a message's write call stores each field
 * directly under its key in this object. SFSMessage.encode returns the filled writer itself as the
 * payload. Nested objects and arrays are attached under their name before they are returned for
 * filling.
 */
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace com.chameleon.moba.data
{
    /// <summary>
    /// Serialize Entity to Sfs UserVariable
    /// </summary>
    public class SFSEntity2ObjectWriter : SFSObject, IEntityDataWriter
    {
        public SFSEntity2ObjectWriter()
        {
        }

        #region  EntityDataWriter

        public void writebool(string key, bool value)
        {
            // Stores true as byte 1 and false as byte 0; SFSObject2EntityReader.readbool maps any
            // nonzero byte back to true.
            this.PutByte(key, value ? (byte)1 : (byte)0);
        }

        public void writebyte(string key, byte value)
        {
            this.PutByte(key, value);
        }

        public void writeshort(string key, short value)
        {
            this.PutShort(key, value);
        }

        public void writeint(string key, int value)
        {
            this.PutInt(key, value);
        }

        public void writelong(string key, long value)
        {
            this.PutLong(key, value);
        }

        public void writefloat(string key, float value)
        {
            this.PutFloat(key, value);
        }

        public void writedouble(string key, double value)
        {
            this.PutDouble(key, value);
        }

        public void writestring(string key, string value)
        {
            this.PutUtfString(key, value);
        }

        /// <summary>
        /// The child is put under the name before it is filled. A second call with the same name
        /// replaces the first child under that key.
        /// </summary>
        public IEntityDataWriter createSubWriterByName(string name)
        {
            SFSEntity2ObjectWriter writer = new SFSEntity2ObjectWriter();
            this.PutSFSObject(name, writer);
            return writer;
        }

        /// <summary>
        /// Works like createSubWriterByName but attaches an array writer, whose elements are
        /// appended positionally.
        /// </summary>
        public IEntityArrayDataWriter createArrayWriterByName(string name)
        {
            SFSEntity2ObjectArrayWriter writer = new SFSEntity2ObjectArrayWriter();
            this.PutSFSArray(name, writer);
            return writer;
        }
        #endregion

    }
}
