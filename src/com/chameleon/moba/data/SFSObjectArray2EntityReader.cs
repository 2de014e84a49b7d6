/*
 * Wraps an SFSArray as a cursor so entity read code can walk its elements one position at a time.
 * A caller reads the element at the current index with a typed read method or getItemReader, then
 * calls moveNext to step forward. The cursor starts at index 0, so the first element is read
 * before any moveNext call, and reset returns to it. A read past the end, including on an empty
 * array, returns 0, false, an empty string or null instead of throwing.
 */
using Sfs2X.Entities.Data;

namespace com.chameleon.moba.data
{
	public class SFSObjectArray2EntityReader : IEntityArrayDataReader
	{
		private int mIndex = 0;
		private SFSArray mArray;

		public SFSObjectArray2EntityReader(SFSArray array)
		{
			mArray = array;

		}

		/// <summary>
		/// The bool is stored as a byte, and any nonzero byte reads as true.
		/// </summary>
		public bool readbool()
		{
			if (mIndex < mArray.Size())
			{
				return 0 != mArray.GetByte(mIndex);
			}
			return false;
		}

		public byte readbyte()
		{
			if (mIndex < mArray.Size())
			{
				return mArray.GetByte(mIndex);
			}
			return 0;
		}

		public short readshort()
		{
			if (mIndex < mArray.Size())
			{
				return mArray.GetShort(mIndex);
			}
			return 0;
		}

		public int readint()
		{
			if (mIndex < mArray.Size())
			{

				return mArray.GetInt(mIndex);
			}
			return 0;
		}

		public long readlong()
		{
			if (mIndex < mArray.Size())
			{
				return mArray.GetLong(mIndex);
			}
			return 0;
		}

		public float readfloat()
		{
			if (mIndex < mArray.Size())
			{
				return mArray.GetFloat(mIndex);
			}
			return 0;
		}

		public double readdouble()
		{
			if (mIndex < mArray.Size())
			{
				return mArray.GetDouble(mIndex);
			}
			return 0;
		}

		public string readstring()
		{
			if (mIndex < mArray.Size())
			{
				return mArray.GetUtfString(mIndex);
			}
			return string.Empty;
		}

		public IEntityDataReader getItemReader()
		{
			if (mIndex < mArray.Size())
			{
				var subobj = (SFSObject) mArray.GetSFSObject(mIndex);
				var reader = new SFSObject2EntityReader(subobj);
				return reader;

			}
			return null;
		}

		public bool isEmpty()
		{
			return 0 == mArray.Size();
		}

		/// <summary>
		/// Advances only if another element exists. On a three-element array the index goes 0, 1,
		/// 2; the call at 2 returns false and leaves the index at 2.
		/// </summary>
		public bool moveNext()
		{
			int next = mIndex + 1;
			if (next < mArray.Size())
			{
				mIndex = next;
				return true;
			}
			return false;
		}

		public void reset()
		{
			mIndex = 0;
		}

		public int getIndex()
		{
			return mIndex;
		}
	}
}
