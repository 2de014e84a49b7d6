/*
 * Array counterpart of SFSEntity2ObjectWriter. It appends values to an SFSArray in call order
 * instead of storing them under keys, so a reader must consume the elements in the same order.
 * Nested objects are added as elements before they are filled.
 */
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace com.chameleon.moba.data
{
    public class SFSEntity2ObjectArrayWriter : SFSArray, IEntityArrayDataWriter
    {
        public SFSEntity2ObjectArrayWriter()
        {
        }
        public void writebool(bool value)
        {
            // Bools travel as a single byte, 1 or 0, the same encoding
            // SFSObject2EntityReader.readbool decodes with a nonzero test.
            this.AddByte(value ? (byte)1 : (byte)0);
        }
        public void writebyte(byte value)
        {
            this.AddByte(value);
        }
        public void writeshort(short value)
        {
            this.AddShort(value);
        }
        public void writeint(int value)
        {
            this.AddInt(value);
        }

        public void writelong(long value)
        {
            this.AddLong(value);
        }

        public void writefloat(float value)
        {
            this.AddFloat(value);
        }

        public void writedouble(double value)
        {
            this.AddDouble(value);
        }

        public void writestring(string value)
        {
            this.AddUtfString(value);
        }

        /// <summary>
        /// Adds a fresh object writer as the next element, then hands that same instance back for
        /// the caller to fill with keyed fields.
        /// </summary>
        public IEntityDataWriter newItemWriter()
        {
            SFSEntity2ObjectWriter obj = new SFSEntity2ObjectWriter();
            this.AddSFSObject(obj);
            return obj;
        }
    }
}
