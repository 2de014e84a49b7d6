/*
 * Declares a keyed serialization API for entities. A writer stores primitives and strings under
 * string keys and opens named nested writers or array writers. A reader mirrors this with keyed
 * reads and named sub-readers. Array readers and writers handle elements without keys, and object
 * elements get their own item reader or writer. ISerializableEntity connects the parts by writing
 * to and reading from these interfaces.
 */
namespace com.chameleon.moba.data
{
    public interface IEntityArrayDataReader
    {
        bool readbool();
        byte readbyte();
        short readshort();
        int readint();
        long readlong();
        float readfloat();
        double readdouble();
        string readstring();
        IEntityDataReader getItemReader();
        /// <summary>
        /// isEmpty, moveNext, getIndex and reset give the array reader a cursor over its elements,
        /// next to the typed reads.
        /// </summary>
        bool isEmpty();
        bool moveNext();
        int getIndex();
        void reset();
    }

    public interface IEntityArrayDataWriter
    {
        void writebool(bool value);
        void writebyte(byte value);
        void writeshort(short value);
        void writeint(int value);
        void writelong(long value);
        void writefloat(float value);
        void writedouble(double value);
        void writestring(string value);
        IEntityDataWriter newItemWriter();
    }

    public interface IEntityDataReader
    {
        bool readbool(string key);
        byte readbyte(string key);
        short readshort(string key);
        int readint(string key);
        long readlong(string key);
        float readfloat(string key);
        double readdouble(string key);
        string readstring(string key);
        IEntityArrayDataReader getSubArrayReaderByName(string key);
        IEntityDataReader getSubReaderByName(string key);
    }

    public interface IEntityDataWriter
    {
        void writebool(string key, bool value);
        void writebyte(string key, byte value);
        void writeshort(string key, short value);
        void writeint(string key, int value);
        void writelong(string key, long value);
        void writefloat(string key, float value);
        void writedouble(string key, double value);
        void writestring(string key, string value);
        IEntityDataWriter createSubWriterByName(string name);
        IEntityArrayDataWriter createArrayWriterByName(string name);
    }

    /// <summary>
    /// An entity implements both directions against the keyed reader and writer, so its layout is
    /// set by the keys and types it uses in write and read.
    /// </summary>
    public interface ISerializableEntity
    {
        void write(IEntityDataWriter writer);
        void read(IEntityDataReader reader);
    }
}
