/*
 * Reads entity fields back out of an SFSObject by key, mirroring SFSEntity2ObjectWriter: bools as
 * bytes, nested objects and arrays as child readers. SFSMessage.decode builds one over the
 * incoming payload and passes it to read. Absent keys yield zero, false, an empty string or a null
 * child reader instead of an exception.
 */
using Sfs2X.Entities.Data;
using System.Linq;

namespace com.chameleon.moba.data
{
    /// <summary>
    /// Deserialize from sfs2x's SFSObject
    /// </summary>
    public class SFSObject2EntityReader : IEntityDataReader
    {
        /// <summary>
        /// Every method calls ContainsKey on this, so constructing with null makes the first read
        /// throw NullReferenceException.
        /// </summary>
        private ISFSObject mObject = null;
        public SFSObject2EntityReader(ISFSObject val)
        {
            mObject = val;
        }

        #region  EntityDataReader
        public bool readbool(string key)
        {
            if (mObject.ContainsKey(key))
            {
                // Matches the writer's 1/0 byte encoding; any nonzero byte is true.
                return (mObject.GetByte(key) != 0);
            }
            return false;
        }

        public byte readbyte(string key)
        {
            if (mObject.ContainsKey(key))
            {
                return mObject.GetByte(key);
            }
            return 0;
        }

        public short readshort(string key)
        {
            if (mObject.ContainsKey(key))
            {
                return mObject.GetShort(key);
            }
            return 0;
        }

        public int readint(string key)
        {
            if (mObject.ContainsKey(key))
            {
                return mObject.GetInt(key);
            }
            return 0;
        }

        public long readlong(string key)
        {
            if (mObject.ContainsKey(key))
            {
                return mObject.GetLong(key);
            }
            return 0;
        }

        public float readfloat(string key)
        {
            if (mObject.ContainsKey(key))
            {
                return mObject.GetFloat(key);
            }
            return 0;
        }

        public double readdouble(string key)
        {
            if (mObject.ContainsKey(key))
            {
                return mObject.GetDouble(key);
            }
            return 0;
        }

        public string readstring(string key)
        {
            if (mObject.ContainsKey(key))
            {
                return mObject.GetUtfString(key);
            }
            return string.Empty;
        }

        public IEntityArrayDataReader getSubArrayReaderByName(string key)
        {
            if (mObject.ContainsKey(key))
            {
                // The cast requires the stored array to be the concrete SFSArray type; another
                // ISFSArray implementation would throw InvalidCastException.
                var val = (Sfs2X.Entities.Data.SFSArray)mObject.GetSFSArray(key);
                SFSObjectArray2EntityReader objRreader = new SFSObjectArray2EntityReader(val);
                return objRreader;
            }
            return null;
        }

        public IEntityDataReader getSubReaderByName(string key)
        {
            if (mObject.ContainsKey(key))
            {
                // The child reader wraps the nested object, so nested entity reads resolve keys
                // relative to that object.
                var val = (Sfs2X.Entities.Data.SFSObject)mObject.GetSFSObject(key);
                SFSObject2EntityReader objRreader = new SFSObject2EntityReader(val);
                return objRreader;
            }
            // Null on a missing key, so a caller reading an optional nested object must check
            // before using it.
            return null;

        }
        #endregion
    }
}
