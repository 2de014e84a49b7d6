/*
 * Reads entity fields from an item's variables, one variable per key. It is used by
 * BattleRoomAgent to fill MMO_BaseItem instances when item events arrive. Every read falls back to
 * a zero-like default when the item is null or the key is absent, so a missing field never throws
 * here. Only flat values are supported: nested object and array lookups return null.
 */
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;
using System.Linq;

namespace com.chameleon.moba.data
{
    /// <summary>
    /// deSerialize from Sfs Item(UserVariable)
    /// </summary>
    public class SFSItem2EntityReader : IEntityDataReader
    {
        /// <summary>
        /// May be null; every read then returns its default instead of throwing.
        /// </summary>
        private IMMOItem mItem = null;
        public SFSItem2EntityReader(IMMOItem val)
        {
            mItem = val;
        }

        public bool readbool(string key)
        {
            if (mItem != null)
            {
                IMMOItemVariable val = mItem.GetVariable(key);
                if (val != null)
                {
                    // Bools are read from the integer value: any nonzero value, such as 2 or -1,
                    // gives true.
                    return val.GetIntValue() != 0;
                }
            }
            return false;
        }

        public byte readbyte(string key)
        {
            if (mItem != null)
            {
                IMMOItemVariable val = mItem.GetVariable(key);
                if (val != null)
                {
                    // Narrowing cast keeps only the low 8 bits in an unchecked context; for
                    // example, 300 reads as 44.
                    return (byte)val.GetIntValue();
                }
            }
            return 0;
        }

        public short readshort(string key)
        {
            if (mItem != null)
            {
                IMMOItemVariable val = mItem.GetVariable(key);
                if (val != null)
                {
                    // Narrowing cast keeps the low 16 bits in an unchecked context; for example,
                    // 70000 reads as 4464.
                    return (short)val.GetIntValue();
                }
            }
            return 0;
        }

        public int readint(string key)
        {
            if (mItem != null)
            {
                IMMOItemVariable val = mItem.GetVariable(key);
                if (val != null)
                {
                    return val.GetIntValue();
                }
            }
            return 0;
        }

        public long readlong(string key)
        {
            if (mItem != null)
            {
                IMMOItemVariable val = mItem.GetVariable(key);
                if (val != null)
                {
                    // Longs come from the double value, so the fraction is truncated toward zero
                    // (12.9 gives 12). Magnitudes above 2^53 may not round-trip exactly.
                    return (long)val.GetDoubleValue();
                }
            }
            return 0;
        }

        public float readfloat(string key)
        {
            if (mItem != null)
            {
                IMMOItemVariable val = mItem.GetVariable(key);
                if (val != null)
                {
                    // Read as a double and narrowed, so precision beyond a float's is lost.
                    return (float)val.GetDoubleValue();
                }
            }
            return 0;
        }

        public double readdouble(string key)
        {
            if (mItem != null)
            {
                IMMOItemVariable val = mItem.GetVariable(key);
                if (val != null)
                {
                    return val.GetDoubleValue();
                }
            }
            return 0;
        }

        public string readstring(string key)
        {
            if (mItem != null)
            {
                IMMOItemVariable val = mItem.GetVariable(key);
                if (val != null)
                {
                    return val.GetStringValue();
                }
            }
            // A missing key gives an empty string rather than null, so callers can use the result
            // without a null check.
            return string.Empty;
        }

        public IEntityArrayDataReader getSubArrayReaderByName(string key)
        {
            // Items hold only flat variables here, so an entity read that asks for a nested array
            // gets null.
            return null;
        }

        public IEntityDataReader getSubReaderByName(string key)
        {
            // Likewise, a request for a nested object yields null for items.
            return null;
        }
    }
}
