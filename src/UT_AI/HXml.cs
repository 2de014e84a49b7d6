/*
 * Reads and writes typed values as XML attributes. ReadValue picks a parser from T's type name,
 * after removing "[]" and a trailing '&', and splits array values on commas. A missing or empty
 * attribute, or an unsupported type, returns the given default. Parse uses the current culture and
 * throws on malformed text. The write methods store ToString output, and WriteValue joins arrays
 * with commas.
 */
using System;
using System.Xml;

namespace UT_AI
{
	public static class HXml
	{
		public static T ReadValue<T>(XmlElement element, string key, T tDefault = default(T))
		{
			// GetAttribute returns an empty string for a missing attribute, so missing and empty
			// both return tDefault.
			String attribute = element.GetAttribute(key);
			if (String.IsNullOrEmpty(attribute))
			{
				return tDefault;
			}

			Type type = typeof(T);
			// Example: typeof(int[]) prints as "System.Int32[]", which becomes "System.Int32"
			// here, while type.IsArray stays true and selects the array branch.
			String typeString = type.ToString();
			typeString = typeString.Replace("[]", String.Empty);
			if (typeString.Length > 1 && typeString[typeString.Length - 1] == '&')
			{
				typeString = typeString.Remove(typeString.Length - 1);
			}
			switch (typeString)
			{
				case "System.Single":
				case "Single":
					if(type.IsArray)
					{
						// Example: "1.5,2" gives {1.5f, 2f}; one bad element makes the whole read
						// throw.
						String[] strs = attribute.Split(',');
						Int32 count = strs.Length;
						Single[] result = new Single[count];
						for (Int32 i = 0; i < count; ++i)
						{
							result[i] = Single.Parse(strs[i]);
						}
						return (T)(Object)result;
					}
					else
					{
						return (T)(Object)Single.Parse(attribute);
					}
				case "System.String":
				case "String":
					if (type.IsArray)
					{
						String[] strs = attribute.Split(',');
						// String arrays are split only, so "a,,b" yields three entries with an
						// empty middle one, and any element that contained a comma when written
						// comes back as several entries.
						return (T)(Object)strs;
					}
					else
					{
						return (T)(Object)attribute;
					}
				case "System.Int32":
				case "Int32":
					if (type.IsArray)
					{
						String[] strs = attribute.Split(',');
						Int32 count = strs.Length;
						Int32[] result = new Int32[count];
						for (Int32 i = 0; i < count; ++i)
						{
							result[i] = Int32.Parse(strs[i]);
						}
						return (T)(Object)result;
					}
					else
					{
						return (T)(Object)Int32.Parse(attribute);
					}
				case "System.Int64":
				case "Int64":
					if (type.IsArray)
					{
						String[] strs = attribute.Split(',');
						Int32 count   = strs.Length;
						Int64[] result = new Int64[count];
						for (Int32 i = 0; i < count; ++i)
						{
							result[i] = Int64.Parse(strs[i]);
						}
						return (T)(Object)result;
					}
					else
					{
						return (T)(Object)Int64.Parse(attribute);
					}
				case "System.SByte":
				case "SByte":
					if (type.IsArray)
					{
						String[] strs = attribute.Split(',');
						Int32 count    = strs.Length;
						SByte[] result = new SByte[count];
						for (Int32 i = 0; i < count; ++i)
						{
							result[i]  = SByte.Parse(strs[i]);
						}
						return (T)(Object)result;
					}
					else
					{
						return (T)(Object)SByte.Parse(attribute);
					}
				case "System.Byte":
				case "Byte":
					if (type.IsArray)
					{
						String[] strs = attribute.Split(',');
						Int32 count   = strs.Length;
						Byte[] result = new Byte[count];
						for (Int32 i = 0; i < count; ++i)
						{
							result[i] = Byte.Parse(strs[i]);
						}
						return (T)(Object)result;
					}
					else
					{
						return (T)(Object)Byte.Parse(attribute);
					}
				case "System.Int16":
				case "Int16":
					if (type.IsArray)
					{
						String[] strs = attribute.Split(',');
						Int32 count = strs.Length;
						Int16[] result = new Int16[count];
						for (Int32 i = 0; i < count; ++i)
						{
							result[i] = Int16.Parse(strs[i]);
						}
						return (T)(Object)result;
					}
					else
					{
						return (T)(Object)Int16.Parse(attribute);
					}
				case "System.UInt16":
				case "UInt16":
					if (type.IsArray)
					{
						String[] strs = attribute.Split(',');
						Int32 count   = strs.Length;
						UInt16[] result = new UInt16[count];
						for (Int32 i = 0; i < count; ++i)
						{
							result[i] = UInt16.Parse(strs[i]);
						}
						return (T)(Object)result;
					}
					else
					{
						return (T)(Object)UInt16.Parse(attribute);
					}
				case "System.Char":
				case "Char":
					if (type.IsArray)
					{
						String[] strs  = attribute.Split(',');
						Int32 count    = strs.Length;
						char[] result  = new Char[count];
						for (Int32 i = 0; i < count; ++i)
						{
							// char.Parse needs exactly one character in each element.
							result[i]  = char.Parse(strs[i]);
						}
						return (T)(Object)result;
					}
					else
					{
						return (T)(Object)char.Parse(attribute);
					}
				case "System.UInt32":
				case "UInt32":
					if (type.IsArray)
					{
						String[] strs = attribute.Split(',');
						Int32 count   = strs.Length;
						UInt32[] result = new UInt32[count];
						for (Int32 i = 0; i < count; ++i)
						{
							result[i] = UInt32.Parse(strs[i]);
						}
						return (T)(Object)result;
					}
					else
					{
						return (T)(Object)UInt32.Parse(attribute);
					}
				case "System.UInt64":
				case "UInt64":
					if (type.IsArray)
					{
						String[] strs  = attribute.Split(',');
						Int32 count    = strs.Length;
						UInt64[] result = new UInt64[count];
						for (Int32 i = 0; i < count; ++i)
						{
							result[i]  = UInt64.Parse(strs[i]);
						}
						return (T)(Object)result;
					}
					else
					{
						return (T)(Object)UInt64.Parse(attribute);
					}
				case "System.Decimal":
				case "Decimal":
					if (type.IsArray)
					{
						String[] strs  = attribute.Split(',');
						Int32 count    = strs.Length;
						Decimal[] result = new Decimal[count];
						for (Int32 i = 0; i < count; ++i)
						{
							result[i]  = Decimal.Parse(strs[i]);
						}
						return (T)(Object)result;
					}
					else
					{
						return (T)(Object)Decimal.Parse(attribute);
					}
				case "System.Double":
				case "Double":
					if (type.IsArray)
					{
						String[] strs  = attribute.Split(',');
						Int32 count    = strs.Length;
						Double[] result = new Double[count];
						for (Int32 i = 0; i < count; ++i)
						{
							result[i]  = Double.Parse(strs[i]);
						}
						return (T)(Object)result;
					}
					else
					{
						return (T)(Object)Double.Parse(attribute);
					}
				case "System.Boolean":
				case "Boolean":
					if (type.IsArray)
					{
						String[] strs = attribute.Split(',');
						Int32 count    = strs.Length;
						Boolean[] result = new Boolean[count];
						for (Int32 i = 0; i < count; ++i)
						{
							// Boolean.Parse accepts "True" or "False" in any letter case, which
							// matches what WriteBool and WriteValue write.
							result[i]  = Boolean.Parse(strs[i]);
						}
						return (T)(Object)result;
					}
					else
					{
						return (T)(Object)Boolean.Parse(attribute);
					}
				default:
					// Any other type, such as an enum, returns the default even when the attribute
					// has a value.
					return tDefault;
			}
		}

		public static void WriteValue<T>(XmlElement element, string key, T value)
		{
			Type type = typeof(T);
			if (type.IsArray)
			{
				// A null array writes nothing, so any attribute already stored under key keeps its
				// old value.
				if (value != null) element.SetAttribute(key, string.Join(",", System.Linq.Enumerable.Cast<object>((System.Collections.IEnumerable)value)));
			}
			else
			{
				// Non-array values are stored through ToString, so a null non-array value cannot
				// be written this way.
				element.SetAttribute(key, value.ToString());
			}
		}

		public static Boolean ReadBool(XmlElement element, string key)
		{
			String attribute = element.GetAttribute(key);
			if (String.IsNullOrEmpty(attribute))
			{
				// Missing or empty reads as false.
				return false;
			}
			return Boolean.Parse(attribute);
		}

		public static void WriteBool(XmlElement element, string key, Boolean value)
		{
			element.SetAttribute(key, value.ToString());
		}

		public static Int32 ReadInt(XmlElement element, string key)
		{
			String attribute = element.GetAttribute(key);
			if (String.IsNullOrEmpty(attribute))
			{
				// Missing or empty reads as 0.
				return 0;
			}
			return Int32.Parse(attribute);
		}

		public static void WriteInt(XmlElement element, string key, Int32 value)
		{
			element.SetAttribute(key, value.ToString());
		}

		public static Single ReadFloat(XmlElement element, string key)
		{
			String attribute = element.GetAttribute(key);
			if (String.IsNullOrEmpty(attribute))
			{
				return 0;
			}
			return Single.Parse(attribute);
		}

		public static void WriteFloat(XmlElement element, string key, Single value)
		{
			element.SetAttribute(key, value.ToString());
		}

		public static String ReadString(XmlElement element, string key)
		{
			String attribute = element.GetAttribute(key);
			if (String.IsNullOrEmpty(attribute))
			{
				// Missing or empty reads as String.Empty, never null.
				return String.Empty;
			}
			return attribute;
		}

		public static void WriteString(XmlElement element, string key, String value)
		{
			element.SetAttribute(key, value);
		}
	}
}
