/*
 * Registers config record types by reflection and caches their loaded rows per type. Register
 * scans the script assembly for DataAttribute types, records each under its table name with the
 * list of its Field-marked fields, and fills the per-type string decoders and encoders. Load<T,C>
 * and Save<C> hand that field list and the shared per-type cache to an IConfig implementation, and
 * the GetData, GetAll, GetDataSet and Find queries read that cache. Register must run first: Load
 * and Save do nothing for unregistered types, and GetValueList returns an empty list without
 * decoders.
 */
using System.Collections.Generic;
using System.Reflection;
using System;
using System.Globalization;
using UnityEngine;
using CyneTra;
using UT_Database;
using UT_Utility;

namespace UT_Config
{
    #region Attribute
    /// <summary>
    /// 数据.
    /// </summary>
    public class DataAttribute : Attribute
    {
        string m_name;

        /// <summary>
        /// 构造.
        /// </summary>
        /// <param name="name">表名</param>
        public DataAttribute(string name)
        {
            m_name = name;
        }
        /// <summary>
        /// 表名.
        /// </summary>
        public string name
        {
            get
            {
                return m_name;
            }
        }
    }

    /// <summary>
    /// 生成数据库表.
    /// </summary>
    public class ToTableAttribute : Attribute
    {
        // 表类型
        static Type m_tableType = typeof(Table);
        // 类型
        Type m_type;

        /// <summary>
        /// 构造.
        /// </summary>
        /// <param name="type">表类型</param>
        public ToTableAttribute(Type type)
        {
            // A type that is not Table or a subclass of it is stored as null, and FlushTable then
            // writes nothing for records carrying this attribute.
            if (m_tableType.IsAssignableFrom(type))
            {
                m_type = type;
            }
            else
            {
                m_type = null;
            }
        }

        /// <summary>
        /// 类型.
        /// </summary>
        public Type type
        {
            get
            {
                return m_type;
            }
        }
    }

    /// <summary>
    /// 字段.
    /// </summary>
    public class FieldAttribute : Attribute
    {
        /// <summary>
        /// 名字.
        /// </summary>
        public string name;

        /// <summary>
        /// 构造.
        /// </summary>
        public FieldAttribute()
        {
            // Register overwrites this with the C# field name, so a name given here does not
            // survive into the field list.
            name = string.Empty;
        }
    }
    #endregion

    /// <summary>
    /// 数据.
    /// </summary>
    public class Data
	{
        /// <summary>
        /// 唯一ID.
        /// </summary>
		[Field]
		public int id = 0;

		/// <summary>
		/// 字段绑定标识.
		/// </summary>
		public static BindingFlags bindingFlags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
        /// <summary>
        /// 属性类型.
        /// </summary>
        public static Type itemType = typeof(FieldAttribute);

        /// <summary>
        /// 已注册的配置.
        /// </summary>
        static Dictionary<string, Type> m_resgiterConfigs = new Dictionary<string, Type>();
        /// <summary>
        /// 配置字段表.
        /// </summary>
        static Dictionary<Type, List<FieldAttribute>> m_configFields = new Dictionary<Type, List<FieldAttribute>>();
        /// <summary>
        /// 配置数据.
        /// </summary>
        static Dictionary<Type, List<Data>> m_dataList = new Dictionary<Type, List<Data>>();
        /// <summary>
        /// 解码器.
        /// </summary>
        static Dictionary<Type, decoder> m_decoders = new Dictionary<Type, decoder>();
        /// <summary>
        /// 编码器.
        /// </summary>
        static Dictionary<Type, encoder> m_encoders = new Dictionary<Type, encoder>();

        /// <summary>
        /// 解码器.
        /// </summary>
        public static Dictionary<Type, decoder> decoders
        {
            get
            {
                // Returns the live dictionary, so entries added through it are used by
                // GetValueList and by the Color decoder.
                return m_decoders;
            }
        }

        /// <summary>
        /// 编码器.
        /// </summary>
        public static Dictionary<Type, encoder> encoders
        {
            get
            {
                return m_encoders;
            }
        }

        /// <summary>
        /// 注册所有类型.
        /// </summary>
		public static void Register()
        {
            // Assembly-CSharp is Unity's default assembly for project scripts; data types compiled
            // into any other assembly are not found.
            Assembly assembly = Assembly.Load("Assembly-CSharp");
            Type[] types = assembly.GetTypes();

            foreach (Type type in types)
            {
                DataAttribute dataAttribute = Helper.GetAttribute<DataAttribute>(type, false);
                if (dataAttribute != null)
                {
                    // Register(table, type) ignores a table name it has already seen, so a
                    // repeated call, or a second type claiming the same name, keeps the first
                    // type.
                    Register(dataAttribute.name, type);
                }
            }

            // 解码器
            m_decoders.Clear();
            // The dictionaries are cleared just before each block because AddDecoder and
            // AddEncoder use Dictionary.Add, which throws on a key that is already present;
            // clearing lets Register be called again. The scalar parsers use the current culture
            // and throw a FormatException on text they cannot parse.
            AddDecoder<System.Boolean>((string target) => { return bool.Parse(target); });
            AddDecoder<System.Byte>((string target) => { return byte.Parse(target); });
            AddDecoder<System.SByte>((string target) => { return sbyte.Parse(target); });
            AddDecoder<System.Int16>((string target) => { return short.Parse(target); });
            AddDecoder<System.UInt16>((string target) => { return ushort.Parse(target); });
            AddDecoder<System.Int32>((string target) => { return int.Parse(target); });
            AddDecoder<System.UInt32>((string target) => { return uint.Parse(target); });
            AddDecoder<System.Int64>((string target) => { return long.Parse(target); });
            AddDecoder<System.UInt64>((string target) => { return ulong.Parse(target); });
            AddDecoder<System.Single>((string target) => { return float.Parse(target); });
            AddDecoder<System.Double>((string target) => { return double.Parse(target); });
            AddDecoder<string>((string target) => { return target; });
            AddDecoder<Vector2>((string target) =>
            {
                string[] array = target.Split(',');
                // "3,4" gives (3, 4), and any other part count, such as "1,2,3", gives
                // Vector2.zero. The parts are read with the invariant culture, so the decimal mark
                // is always a dot.
                return array.Length == 2 ? new Vector2(float.Parse(array[0], CultureInfo.InvariantCulture), float.Parse(array[1], CultureInfo.InvariantCulture)) : Vector2.zero;
            });
            AddDecoder<Vector3>((string target) =>
            {
                string[] array = target.Split(',');
                return array.Length == 3 ? new Vector3(float.Parse(array[0], CultureInfo.InvariantCulture), float.Parse(array[1], CultureInfo.InvariantCulture), float.Parse(array[2], CultureInfo.InvariantCulture)) : Vector3.zero;
            });
            AddDecoder<Color>((string target) =>
                {
                    // Reads 0-255 channel values through the int decoder, so "255,128,0" gives (1,
                    // about 0.502, 0) with Unity's default alpha of 1; any count other than three
                    // gives white.
                    List<int> array = GetValueList<int>(target, ',');
                    if (array.Count != 3)
                    {
                        return Color.white;
                    }
                    const float pct = 1.0f / 255.0f;
                    return new Color(array[0] * pct, array[1] * pct, array[2] * pct);
                });

            // 编码器
            m_encoders.Clear();
            AddEncoder<System.Boolean>((object target) => { return target.ToString(); });
            AddEncoder<System.Byte>((object target) => { return target.ToString(); });
            AddEncoder<System.SByte>((object target) => { return target.ToString(); });
            AddEncoder<System.Int16>((object target) => { return target.ToString(); });
            AddEncoder<System.UInt16>((object target) => { return target.ToString(); });
            AddEncoder<System.Int32>((object target) => { return target.ToString(); });
            AddEncoder<System.UInt32>((object target) => { return target.ToString(); });
            AddEncoder<System.Int64>((object target) => { return target.ToString(); });
            AddEncoder<System.UInt64>((object target) => { return target.ToString(); });
            AddEncoder<System.Single>((object target) => { return target.ToString(); });
            AddEncoder<System.Double>((object target) => { return target.ToString(); });
            AddEncoder<string>((object target) => { return target.ToString(); });
            AddEncoder<Vector2>((object target) =>
            {
                Vector2 point = (Vector2)target;
                // Written with the invariant culture and a comma separator, matching what the
                // Vector2 decoder splits and parses.
                return string.Format(CultureInfo.InvariantCulture, "{0},{1}", point.x, point.y);
            });
            AddEncoder<Vector3>((object target) =>
            {
                Vector3 point = (Vector3)target;
                return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", point.x, point.y, point.z);
            });
            AddEncoder<Color>((object target) =>
            {
                Color color = (Color)target;
                // Channels are scaled to 0-255 and truncated, so 0.5 is written as 127 and reads
                // back as about 0.498. Alpha is not written.
                int rValue = (int)(color.r * 255.0f);
                int gValue = (int)(color.g * 255.0f);
                int bValue = (int)(color.b * 255.0f);
                return string.Format("{0},{1},{2}", rValue, gValue, bValue);
            });
        }

        /// <summary>
        /// 添加解码器.
        /// </summary>
        /// <typeparam name="T">字段类型</typeparam>
        public static void AddDecoder<T>(decoder dc)
        {
            // Keyed by typeof(T); adding a second decoder for the same type throws instead of
            // replacing the first.
            m_decoders.Add(typeof(T), dc);
        }

        /// <summary>
        /// 添加编码器.
        /// </summary>
        /// <typeparam name="T">字段类型</typeparam>
        public static void AddEncoder<T>(encoder ec)
        {
            m_encoders.Add(typeof(T), ec);
        }

        /// <summary>
        /// 注册配置.
        /// </summary>
        /// <param name="table">配置表名</param>
        /// <param name="type">类型</param>
        static void Register(string table, Type type)
        {
            if (!m_resgiterConfigs.ContainsKey(table))
            {
                // The table-name map and the per-type field list are filled together here, so a
                // type appears in m_configFields only if some table name registered it.
                m_resgiterConfigs.Add(table, type);

                // With these flags the call returns every field declared on the type plus
                // inherited fields that are not private, such as id.
                FieldInfo[] fields = type.GetFields(bindingFlags);

                List<FieldAttribute> array = new List<FieldAttribute>();
                foreach (FieldInfo field in fields)
                {
                    object[] fa = field.GetCustomAttributes(itemType, false);
                    if (fa.Length > 0)
                    {
                        // Only the first FieldAttribute on a field is used.
                        FieldAttribute attibute = fa[0] as FieldAttribute;
                        attibute.name = field.Name;
                        array.Add(attibute);
                    }
                }
                m_configFields.Add(type, array);
            }
        }

        /// <summary>
        /// 取消注册.
        /// </summary>
        public static void UnRegister()
        {
            // The name map and field lists are cleared; loaded data stays.
            m_resgiterConfigs.Clear();
            // After this, Load and Save return without doing anything until Register runs again,
            // while the queries still see cached records.
            m_configFields.Clear();
        }

        /// <summary>
        /// 获取数值列表.
        /// </summary>
        /// <returns>数值列表</returns>
        public static List<T> GetValueList<T>(string text, char separator)
        {
            List<T> array = new List<T>();
            // Splits on the single separator and decodes each part: "1,2,3" with ',' and int gives
            // [1, 2, 3]. With no decoder for T the result is an empty list.
            string[] buffers = text.Split(new char[] { separator });
            Type type = typeof(T);
            decoder dc;
            if (m_decoders.TryGetValue(type, out dc))
            {
                for (int i = 0; i < buffers.Length; ++i)
                {
                    array.Add((T)dc(buffers[i]));
                }
            }
            return array;
        }

        /// <summary>
        /// 获取字段列表.
        /// </summary>
        /// <returns>字段列表</returns>
		public List<FieldAttribute> GetFields()
        {
            List<FieldAttribute> fields;
            // Looks up by runtime type. An unregistered type gives null, and the list returned is
            // the shared registration list, not a copy.
            m_configFields.TryGetValue(GetType(), out fields);
            return fields;
        }

        /// <summary>
        /// 加载表.
        /// </summary>
        /// <typeparam name="T">数据类型</typeparam>
        /// <typeparam name="C">数据处理</typeparam>
		public static void Load<T, C>() where T : Data, new() where C : IConfig, new()
        {
            // Returns without loading when T has no DataAttribute or is not registered. Otherwise
            // the cache list for T, created empty on first use, is passed to the loader, so
            // whatever the loader places there is what the queries return.
            DataAttribute dataAttribute = Helper.GetAttribute<DataAttribute>(typeof(T), false);
            if (dataAttribute == null)
            {
                return;
            }

            List<FieldAttribute> fields;
            Type type = typeof(T);
            if (m_configFields.TryGetValue(type, out fields))
            {
                List<Data> buffers;
                if (!m_dataList.TryGetValue(type, out buffers))
                {
                    buffers = new List<Data>();
                    m_dataList.Add(type, buffers);
                }
                C loader = new C();
                loader.Load<T>(dataAttribute.name, buffers, fields);
            }
        }

        /// <summary>
        /// 保存表.
        /// </summary>
        /// <typeparam name="C">数据处理</typeparam>
        public void Save<C>() where C : IConfig, new()
        {
            // Uses the record's runtime type, not the static type at the call site, to find its
            // table name, field list and cache.
            DataAttribute dataAttribute = Helper.GetAttribute<DataAttribute>(GetType(), false);
            if (dataAttribute == null)
            {
                return;
            }

            List<FieldAttribute> fields;
            Type type = GetType();
            if (m_configFields.TryGetValue(type, out fields))
            {
                List<Data> buffers;
                if (!m_dataList.TryGetValue(type, out buffers))
                {
                    buffers = new List<Data>();
                    m_dataList.Add(type, buffers);
                }
                C loader = new C();
                // Each Save adds this record to the cache once; saving it again keeps a single entry.
                loader.Save(dataAttribute.name, this, fields);
                if (!buffers.Contains(this))
                {
                    buffers.Add(this);
                }
            }
        }

        /// <summary>
        /// 查询数据.
        /// </summary>
        /// <typeparam name="T">数据类型</typeparam>
        /// <returns>数据</returns>
        public static T GetData<T>(Predicate<Data> match) where T : Data
        {
            List<Data> buffers;
            // Only the exact type T is looked up, so records cached under a subclass are not
            // searched. Returns the first match in cache order, or null.
            if (m_dataList.TryGetValue(typeof(T), out buffers))
            {
                return buffers.Find(match) as T;
            }
            return null;
        }

        /// <summary>
        /// 获取数据数量.
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        public static int GetCount<T>() where T : Data
        {
            List<Data> buffers;
            if (m_dataList.TryGetValue(typeof(T), out buffers))
            {
                return buffers.Count;
            }
            // Also returns zero when T was never loaded or saved.
            return 0;
        }

        /// <summary>
        /// 数据列表.
        /// </summary>
        /// <typeparam name="T">数据类型</typeparam>
        /// <returns>数据</returns>
        public static List<T> GetAll<T>() where T : Data
        {
            // Builds a new list on each call, so changing it leaves the cache alone, though the
            // records in it are the same objects.
            List<T> buffers = new List<T>();
            List<Data> list;
            if (m_dataList.TryGetValue(typeof(T), out list))
            {
                foreach (Data data in list)
                {
                    buffers.Add(data as T);
                }
            }
            return buffers;
        }

        /// <summary>
        /// 数据列表.
        /// </summary>
        public static List<Data> GetAll(Type type)
        {
            List<Data> list;
            // Unlike GetAll<T>, returns the cache list itself, or null when the type has none.
            m_dataList.TryGetValue(type, out list);
            return list;
        }

        /// <summary>
		/// 数据列表.
        /// </summary>
		/// <typeparam name="T">数据类型</typeparam>
        public static List<T> GetDataSet<T>(Predicate<T> match) where T : Data
        {
            List<T> set = new List<T>();
            List<Data> list;
            if (m_dataList.TryGetValue(typeof(T), out list))
            {
                foreach (Data data in list)
                {
                    T target = data as T;
                    // The predicate sees every cached record of T in cache order, and the result
                    // is a fresh list.
                    if (match(target))
                    {
                        set.Add(target);
                    }
                }
            }
            return set;
        }

        /// <summary>
        /// 查找数据.
        /// </summary>
        /// <typeparam name="T">数据类型</typeparam>
        public static T Find<T>(int id) where T : Data
        {
            // Scans the cache linearly. With duplicate ids the first cached record wins, and an
            // unknown id gives null.
            return GetData<T>((Data data) =>
            {
                T target = data as T;
                return target.id == id;
            });
        }

		/// <summary>
		/// 从数据库表读取.
		/// </summary>
		/// <param name="table">数据库</param>
		public void FromTable(Table table)
        {
			// Update runs on the table before its values are read. Each table item is then copied
			// by name from the table's field to this record's field of the same name, so both
			// types need matching field names.
			table.Update();

			List<ItemAttribute> items = table.GetItems();
			foreach(ItemAttribute item in items)
			{
                object value = Helper.GetFieldValue(table, item.name, Table.bindingFlags);
				Helper.SetFiledValue(this, item.name, value, bindingFlags);
			}
        }

		/// <summary>
		/// 写入数据库表.
		/// </summary>
		/// <param name="dbAdapter">数据库</param>
		private void FlushTable(IAdapter dbAdapter)
        {
			ToTableAttribute ttAttribute = Helper.GetAttribute<ToTableAttribute>(GetType(), false);
			// Writes nothing unless the record's type has a ToTableAttribute naming a Table type.
			// Expects the adapter to have been opened already by the ToTable callers.
			if (ttAttribute != null && ttAttribute.type != null)
			{
				Table table = Table.CreateTable(dbAdapter, ttAttribute.type);
				table.FromData(this);
				table.Commit();
			}
        }

        /// <summary>
        /// 写入数据库表.
        /// </summary>
        public void ToTable(IAdapter dbAdapter)
        {
            // When Open fails, nothing is written and Close is not called.
            if (dbAdapter.Open())
            {
                FlushTable(dbAdapter);
                dbAdapter.Close();
            }
        }

        /// <summary>
        /// 批量写入数据库表.
        /// </summary>
        /// <typeparam name="T">数据类型</typeparam>
        public static void ToTable<T>(IAdapter dbAdapter) where T : Data
        {
            if (dbAdapter.Open())
            {
                // One open and close covers all the records. Only records already in the cache for
                // T, put there by Load or Save, are written.
                List<T> list = Data.GetAll<T>();
                foreach (Data data in list)
                {
                    data.FlushTable(dbAdapter);
                }
                dbAdapter.Close();
            }
        }
    }
}
