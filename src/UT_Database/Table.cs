/*
 * Maps Table subclasses onto database tables by reflection. Register scans the Assembly-CSharp
 * assembly for classes that carry a TableAttribute. For each table name it records the type and
 * the ItemAttribute of each public field. CreateTable then builds and caches the SQL text for that
 * name once, and creates the table in the database if it is missing. Instances read and write rows
 * through their IAdapter: Commit inserts or updates, Update reloads by primary key, Delete removes
 * by primary key, and GetTables loads every row. Register must run before CreateTable, because
 * without registered columns no SQL is cached and the row methods do nothing.
 */
using System; 
using System.Collections.Generic; 
using System.Reflection; 
using UnityEngine; 
using UT_Config;
using UT_Utility; 

namespace UT_Database
{
    // 表
    public class Table
    {
        /// <summary>
        /// Public instance and static fields. Used both to find columns at registration and to look
        /// up fields by column name, so an inherited public field such as id is included.
        /// </summary>
        public static BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
        /// <summary>
        /// Type of the value an adapter row holds for an SQL NULL; such values are skipped when
        /// rows are copied into fields.
        /// </summary>
        private static Type DBNULL = typeof(DBNull);
        private static Type itemType = typeof(ItemAttribute);
        /// <summary>
        /// Table name to mapped type. Filled by Register and read by CreateTable(string), GetTables
        /// and the row methods.
        /// </summary>
        private static Dictionary<string, Type> m_ResgiterTable = new Dictionary<string, Type>();
        /// <summary>
        /// Table name to its columns, in the order GetFields returned the fields; every generated
        /// statement lists columns in this order.
        /// </summary>
        private static Dictionary<string, List<ItemAttribute>> m_TableItems = new Dictionary<string, List<ItemAttribute>>();
        /// <summary>
        /// Table name to its generated statements. Built on the first CreateTable for that name,
        /// and kept even after UnRegister.
        /// </summary>
        private static Dictionary<string, TableSql> m_TableSql = new Dictionary<string, TableSql>();
        protected IAdapter m_dbAdapter                  = null; 
        /// <summary>
        /// Set by CreateTable from the TableAttribute; it is the key used in all three static maps.
        /// </summary>
        protected string m_tableName                    = string.Empty;

        /// <summary>
        /// Declared on the base class, so every subclass inherits id as a mapped column of its
        /// table.
        /// </summary>
        [Item("id", "int", 11, true, false, "表标志")]
        public int id;

        // 注册数据库映射表
        public static void Register()
        {
            // Only types compiled into Unity's default script assembly are scanned; table classes
            // in other assemblies are never registered.
            var assembly = System.Reflection.Assembly.Load("Assembly-CSharp");

            foreach (Type t in assembly.GetTypes()) {
                var attr = Helper.GetAttribute<TableAttribute>(t);
                if (attr != null) {
                    Register(attr.name, t);
                }
            }
        }

        private static void Register(string table, Type type)
        {
            // The first type registered under a name wins; a later class with the same table name
            // is ignored.
            if (!m_ResgiterTable.ContainsKey(table)) {
                m_ResgiterTable.Add(table, type);

                var fieldInfoList = type.GetFields(bindingFlags);
                var itemList = new List<ItemAttribute>();

                foreach (var fieldInfo in fieldInfoList) {
                    // Fields without an Item attribute are not columns; if several are returned,
                    // only the first is used.
                    var item = fieldInfo.GetCustomAttributes(itemType, false);
                    if (item.Length > 0) {
                        var itemInfo = item[0] as ItemAttribute;
                        itemList.Add(itemInfo);
                    }
                }

                m_TableItems[table] = itemList;
            }
        }

        // 注销数据库映射表
        public static void UnRegister()
        {
            // Only the type map is cleared. Cached columns and SQL stay, and registering again
            // rebuilds the column list for each table name.
            m_ResgiterTable.Clear();
        }

        public string tableName
        {
            get { return m_tableName; }
        }

        // 创建表
        public static Table CreateTable(IAdapter dbAdapter, Type type)
        {
            // Returns null when the type has no TableAttribute, and also when it does not derive
            // from Table, since the cast then gives null.
            var attr = Helper.GetAttribute<TableAttribute>(type);
            if (attr != null) {
                var name = attr.name;
                var instance = Activator.CreateInstance(type) as Table;
                if (instance != null) {
                    instance.m_tableName = name;
                    instance.m_dbAdapter = dbAdapter;

                    TableSql tableSql;
                    // SQL is built only on the first call for a table name. Later calls reuse it
                    // and skip Create, so the exists-then-create check runs once per name.
                    if (!m_TableSql.TryGetValue(name, out tableSql)) {
                        tableSql = new TableSql();

                        List<ItemAttribute> itemList = null;

                        // If the name was never registered, no SQL is cached and no table is
                        // created. The instance is still returned, but its Commit, Update and
                        // Delete return without touching the database.
                        if (m_TableItems.TryGetValue(name, out itemList)) {
                            string cmdItem;
                            string sql, sqlNull, sqlFormat;

                            var sqlCreateTable = "(";
                            var sqlCommitKey = string.Empty;
                            var sqlCommitValue = "(";
                            var sqlCommitUpdate = string.Empty;
                            var sqlFetchKey = string.Empty;
               
                            var count = itemList.Count;
                            for (var i = 0; i < count; i++) {
                                ItemAttribute item = itemList[i];

                                // Primary-key columns form the where clause used by query and
                                // delete; every other column goes into the update list. With
                                // columns id (primary) and path, sqlFetchKey is "where id=?id" and
                                // sqlCommitUpdate is "path=?path".
                                if (item.Primary) {
                                    cmdItem = "primary key";
                                    if (sqlFetchKey.Length == 0) {
                                        sqlFetchKey += $"where {item.name}=?{item.name}";
                                    }
                                    else {
                                        sqlFetchKey += $",{item.name}=?{item.name}";
                                    }
                                }
                                else {
                                    cmdItem = string.Empty;
                                    if (sqlCommitUpdate.Length == 0) {
                                        sqlCommitUpdate += $"{item.name}=?{item.name}";
                                    }
                                    else {
                                        sqlCommitUpdate += $",{item.name}=?{item.name}";
                                    }
                                }

                                sqlNull = item.Empty ? "null" : "not null";

                                // Every column but the last ends with a comma; the last one closes
                                // the parenthesis opened in sqlCreateTable and sqlCommitValue.
                                if (i < count - 1) {
                                    if (item.Length > 0) {
                                        sqlFormat = "{0} {1}({2}) {3} {4} comment '{5}',";
                                    }
                                    else {
                                        sqlFormat = "{0} {1} {2} {3} comment '{4}',";
                                    }
                                    sqlCommitKey += $"{item.name},";
                                    sqlCommitValue += $"?{item.name},";
                                }
                                else {
                                    if (item.Length > 0) {
                                        sqlFormat = "{0} {1}({2}) {3} {4} comment '{5}')";
                                    }
                                    else {
                                        sqlFormat = "{0} {1} {2} {3} comment '{4}')";
                                    }
                                    sqlCommitKey += $"{item.name}";
                                    sqlCommitValue += $"?{item.name})";
                                }

                                // A Length of 0 leaves out the size: id gives "id int(11) primary
                                // key ...", while a zero-length mediumblob column gets no "(n)"
                                // after its type.
                                if (item.Length > 0) {
                                    sqlCreateTable += string.Format(sqlFormat,
                                       item.name, item.Type, item.Length,
                                       cmdItem, sqlNull, item.Comment
                                    );
                                }
                                else {
                                    sqlCreateTable += string.Format(sqlFormat,
                                      item.name, item.Type, cmdItem,
                                      sqlNull, item.Comment
                                   );
                                }
                            }

                            // For columns id (primary) and path in table avatar, commit is "insert
                            // into avatar (id,path) values (?id,?path) on duplicate key update
                            // path=?path". Query is "select id,path from avatar where id=?id",
                            // fetch is the same without the where clause, and delete is "delete
                            // from avatar where id=?id". The ?name placeholders are matched
                            // against the keys of the dictionary passed to the adapter.
                            tableSql.m_sqlCreate = $"create table {name} {sqlCreateTable}";
                            tableSql.m_sqlCommit = $"insert into {name} ({sqlCommitKey}) values {sqlCommitValue} on duplicate key update {sqlCommitUpdate}";
                            tableSql.m_sqlQuery = $"select {sqlCommitKey} from {name} {sqlFetchKey}";
                            tableSql.m_sqlFetch = $"select {sqlCommitKey} from {name}";
                            tableSql.m_sqlDelete = $"delete from {name} {sqlFetchKey}";

                            m_TableSql.Add(name, tableSql);

                            // Runs only when the SQL was just built, creating the database table
                            // if the adapter reports it missing.
                            instance.Create();
                        }
                    }
                }
                return instance;
            }
            return null;
        }

        // 创建表
        public static Table CreateTable(IAdapter dbAdapter, string tableName)
        {
            // Returns null for a name that Register did not record.
            Table table = null;

            Type type;
            if (m_ResgiterTable.TryGetValue(tableName, out type)) {
                table = CreateTable(dbAdapter, type);
            }

            return table;
        }

        // 创建表
        public static T CreateTable<T>(IAdapter dbAdapter) where T : Table
        {
            var table = CreateTable(dbAdapter, typeof(T));
            return table as T;
        }

        public static List<T> GetTables<T>(IAdapter dbAdapter) where T : Table
        {
            var tableList = new List<T>();
            if (dbAdapter != null) {
                List<ItemAttribute> itemList;

                var type = typeof(T);
                var attr = Helper.GetAttribute<TableAttribute>(type);
                var name = attr.name;

                // Called first so that T's SQL is cached and its table exists before the lookups
                // below; this instance itself is never added to the result.
                var table = CreateTable<T>(dbAdapter);

                TableSql tableSql;
                if (m_TableItems.TryGetValue(name, out itemList) && m_ResgiterTable.TryGetValue(name, out type) && m_TableSql.TryGetValue(name, out tableSql)) {
                    // Fetch takes no parameters and returns every row; each row is read by column
                    // name.
                    var dataList = dbAdapter.Query(tableSql.m_sqlFetch, null);

                    foreach (var data in dataList) {
                        // Each row gets a fresh instance bound to the same adapter.
                        table = CreateTable<T>(dbAdapter);

                        for (var i = 0; i < itemList.Count; i++) {
                            var item = itemList[i];
                            var fieldInfo = type.GetField(item.name, bindingFlags);

                            var value = data[item.name];

                            // Columns holding DBNull are skipped, so the field keeps its default,
                            // e.g. 0 for an int or null for a string.
                            if (!value.GetType().IsAssignableFrom(DBNULL)) {
                                // FieldInfo.SetValue throws if the adapter's value cannot be
                                // stored in the field's type, so column types must match the C#
                                // field types.
                                fieldInfo.SetValue(table, data[item.name]);
                            }
                        }
                        tableList.Add(table);
                    }
                }
            }
            else {
                // With no adapter, an empty list is returned.
                Debugger.LogError("更新数据失败:请关联一个合法的数据库适配器");
            }
            return tableList;
        }

        // 是否存在此表
        private bool isExist()
        {
            // Without an adapter the table counts as missing.
            if (m_dbAdapter != null) {
                return m_dbAdapter.ExistTable(m_tableName);
            }
            return false;
        }

        // 创建数据库
        private void Create()
        {
            if (m_dbAdapter != null) {
                if (!isExist()) {
                    TableSql tableSql;
                    if (m_TableSql.TryGetValue(m_tableName, out tableSql)) {
                        m_dbAdapter.Execute(tableSql.m_sqlCreate, null);
                    }
                }
            }
            else {
                Debugger.LogError("请关联一个合法的数据库");
            }
        }

        // 提交数据
        public int Commit()
        {
            if (m_dbAdapter != null) {
                List<ItemAttribute> itemList;
                Type type;
                TableSql tableSql;

                // All three maps must hold the table name, meaning Register and a SQL-building
                // CreateTable have run; otherwise 0 is returned without any log.
                if (m_TableItems.TryGetValue(m_tableName, out itemList) && m_ResgiterTable.TryGetValue(m_tableName, out type) && m_TableSql.TryGetValue(m_tableName, out tableSql)) {
                    var dataDir = new Dictionary<string, object>();
                    for (var i = 0; i < itemList.Count; i++) {
                        var item = itemList[i];

                        var fieldInfo = type.GetField(item.name, bindingFlags);
                        // Every column, primary key included, becomes a named parameter that
                        // matches the ?name placeholders in both the insert and the update parts.
                        dataDir.Add(item.name, fieldInfo.GetValue(this));
                    }
                    // Returns the adapter's Execute result; 0 when the table is unmapped or there
                    // is no adapter.
                    return m_dbAdapter.Execute(tableSql.m_sqlCommit, dataDir);
                }
            }
            else {
                Debugger.LogError("提交数据失败:请关联一个合法的数据库适配器");
            }
            return 0;
        }

        // 更新数据
        public void Update()
        {
            if (m_dbAdapter != null) {
                List<ItemAttribute> itemList;
                Type type;
                TableSql tableSql;

                if (m_TableItems.TryGetValue(m_tableName, out itemList) && m_ResgiterTable.TryGetValue(m_tableName, out type) && m_TableSql.TryGetValue(m_tableName, out tableSql)) {
                    // All columns are passed, though the query reads only the primary-key
                    // placeholders.
                    var dataDir = new Dictionary<string, object>();
                    foreach (var item in itemList) {
                        var fieldInfo = type.GetField(item.name, bindingFlags);
                        dataDir.Add(item.name, fieldInfo.GetValue(this));
                    }

                    var dataList = m_dbAdapter.Query(tableSql.m_sqlQuery, dataDir);
                    // Only the first matching row is used, and primary-key fields are never
                    // overwritten, so the instance keeps the keys it was looked up by.
                    if (dataList.Count > 0) {
                        var data = dataList[0];
                        for (var i = 0; i < itemList.Count; i++) {
                            var item = itemList[i];

                            if (!item.Primary) {
                                var fieldInfo = type.GetField(item.name, bindingFlags);
                                var value = data[item.name];

                                if (!value.GetType().IsAssignableFrom(DBNULL)) {
                                    fieldInfo.SetValue(this, data[item.name]);
                                }
                            }
                        }
                    }
                    else {
                        // When no row matches, fields stay unchanged and only this error is
                        // logged.
                        Debugger.LogError("更新数据失败:数据库[{0}]中表[{1}]不存在项", m_dbAdapter.Name, m_tableName);
                    }
                }
            }
            else {
                Debugger.LogError("更新数据失败:请关联一个合法的数据库适配器");
            }
        }

        // 删除数据
        public int Delete()
        {
            if (m_dbAdapter != null) {
                List<ItemAttribute> itemList;
                Type type;
                TableSql tableSql;

                if (m_TableItems.TryGetValue(m_tableName, out itemList) && m_ResgiterTable.TryGetValue(m_tableName, out type) && m_TableSql.TryGetValue(m_tableName, out tableSql)) {
                    // Values of every column are passed; the delete statement reads only the
                    // primary-key ones.
                    var dataDir = new Dictionary<string, object>();
                    foreach (var item in itemList) {
                        var fieldInfo = type.GetField(item.name, bindingFlags);
                        dataDir.Add(item.name, fieldInfo.GetValue(this));
                    }

                    return m_dbAdapter.Execute(tableSql.m_sqlDelete, dataDir);
                }
            }
            else {
                Debugger.LogError("删除数据失败:请关联一个合法的数据库适配器");
            }
            return 0;
        }

        public List<ItemAttribute> GetItems()
        {
            // Uses the runtime type's TableAttribute. Returns null if the class has no attribute
            // or its name was never registered.
            var type = GetType();
            var attr = Helper.GetAttribute<TableAttribute>(type);

            if (attr != null) {
                List<ItemAttribute> itemList;
                m_TableItems.TryGetValue(attr.name, out itemList);
                return itemList;
            }
            return null;
        }

        /// <summary>
        /// Copies each field of data onto the field of the same name here, so names must match
        /// between the Data type and this table.
        /// </summary>
        public void FromData(Data data)
        {
            var fieldInfoList = data.GetFields();

            foreach (var fieldInfo in fieldInfoList) {
                var value = Helper.GetFieldValue(data, fieldInfo.name, Data.bindingFlags);
                Helper.SetFiledValue(this, fieldInfo.name, value, bindingFlags);
            }
        }

        private void FlushData<C>() where C : IConfig, new()
        {
            // The ToDataAttribute on the concrete class names the Data type to convert into;
            // without it nothing is saved.
            var attr = Helper.GetAttribute<ToDataAttribute>(GetType());
            if (attr != null) {
                if (attr.type != null) {
                    var data = Activator.CreateInstance(attr.type) as Data;
                    // The Data instance fills itself from this row, then saves through config type
                    // C.
                    data.FromTable(this);
                    data.Save<C>();
                }
            }
        }

        public void ToData<C>(IAdapter dbAdapter) where C : IConfig, new()
        {
            // Nothing is written when the adapter fails to open; otherwise the adapter is closed
            // after the flush.
            if (dbAdapter.Open()) {
                FlushData<C>();

                dbAdapter.Close();
            }
        }

        /// <summary>
        /// Loads every row of T, then converts and saves each one as its Data type, all within one
        /// open of the adapter.
        /// </summary>
        public static void ToData<T, C>(IAdapter dbAdapter) where T : Table where C : IConfig, new()
        {
            if (dbAdapter.Open()) {
                var tableList = GetTables<T>(dbAdapter);

                foreach (var table in tableList) {
                    table.FlushData<C>();
                }
                dbAdapter.Close();
            }
        }
    }
}
