/*
 * Exposes a SmartFoxServer User's variables through the keyed IEntityDataReader interface, so
 * entity read methods can take their fields from user variables. Each read looks up the key with
 * GetVariable. If the user is null or the variable is absent, it returns 0, false or an empty
 * string.
 */
using Sfs2X.Entities;

namespace com.chameleon.moba.data
{
	public class SFSUser2EntityReader : IEntityDataReader
	{
		private User mUser;

		public SFSUser2EntityReader(User val)
		{
			mUser = val;
		}

		public bool readbool(string key)
		{
			if (null != mUser)
			{
				var value = mUser.GetVariable(key);
				if(null != value)
				return 0 != value.GetIntValue();
			}
			return false;
		}

		/// <summary>
		/// Narrows the variable's int value with an unchecked cast, so 300 comes back as 44.
		/// </summary>
		public byte readbyte(string key)
		{
			if (null != mUser)
			{
				var value = mUser.GetVariable(key);
				if (null != value)
					return (byte)value.GetIntValue();
			}
			return 0;
		}

		public short readshort(string key)
		{
			if (null != mUser)
			{
				var value = mUser.GetVariable(key);
				if (null != value)
					return (short)value.GetIntValue();
			}
			return 0;
		}

		public int readint(string key)
		{
			if (null != mUser)
			{
				var value = mUser.GetVariable(key);
				if (null != value)
					return value.GetIntValue();
			}
			return 0;
		}

		/// <summary>
		/// Goes through the double value and truncates toward zero, so 2.9 reads as 2. A double
		/// cannot represent every long above 2^53 exactly.
		/// </summary>
		public long readlong(string key)
		{
			if (null != mUser)
			{
				var value = mUser.GetVariable(key);
				if (null != value)
					return (long)value.GetDoubleValue();
			}
			return 0;
		}

		public float readfloat(string key)
		{
			if (null != mUser)
			{
				var value = mUser.GetVariable(key);
				if (null != value)
					return (float)value.GetDoubleValue();
			}
			return 0;
		}

		public double readdouble(string key)
		{
			if (null != mUser)
			{
				var value = mUser.GetVariable(key);
				if (null != value)
					return value.GetDoubleValue();
			}
			return 0;
		}

		public string readstring(string key)
		{
			if (null != mUser)
			{
				var value = mUser.GetVariable(key);
				if (null != value)
					return value.GetStringValue();
			}
			return string.Empty;
		}

		/// <summary>
		/// Both sub-reader lookups return null, so entities with nested arrays or objects cannot be
		/// filled from a user.
		/// </summary>
		public IEntityArrayDataReader getSubArrayReaderByName(string key)
		{
			return null;
		}

		public IEntityDataReader getSubReaderByName(string key)
		{
			return null;
		}
	}
}
