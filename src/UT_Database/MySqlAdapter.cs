/*
 * Implements IAdapter over a single MySqlConnection built from the stored host, port, database,
 * user and password. Open must succeed before ExistTable, Execute or Query do any work; while
 * closed they return false, 0 or an empty list, and the last two log an error. Statements bind
 * dictionary entries as ?-prefixed parameters, and Query turns each result row into a
 * column-name-to-value dictionary.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using UT_Utility;
using System.Data;

namespace UT_Database
{
    public class MySqlAdapter : IAdapter
    {
        #region 构造
        public MySqlAdapter(string ip, UInt32 port, string name, string user, string password)
        {
            m_IP = ip;
            m_Port = port;
            m_Name = name;
            m_User = user;
            m_Password = password;
        }
        #endregion

        #region 实现IAdapter接口

        public string IP
        {
            get { return m_IP; }
        }
        public UInt32 Port
        {
            get { return m_Port; }
        }
        public string Name
        {
            get { return m_Name; }
        }
        public string User
        {
            get { return m_User; }
        }
        public string Password
        {
            get { return m_Password; }
        }
        /// <summary>
        /// True only when a connection object exists and reports Open; a connection that failed to
        /// open or was closed counts as closed.
        /// </summary>
        public bool IsOpen
        {
            get { return m_sqlConnection!=null && m_sqlConnection.State == ConnectionState.Open; }
        }
        /// <summary>
        /// Returns true at once when already open. Only FormatException from building the
        /// connection is caught and logged; other connection errors, such as a refused login, reach
        /// the caller.
        /// </summary>
        public bool Open()
        {
            if (IsOpen)
            {
                return true;
            }

            #region 构造连接命令
            string connect_cmd = string.Format("Server={0};Port={1};Database={2};User ID={3};Password={4}", m_IP, m_Port, m_Name, m_User, m_Password);
            #endregion

            try
            {
                m_sqlConnection = new MySqlConnection(connect_cmd);
                m_sqlConnection.Open();
            }
            catch (System.FormatException ex)
            {
                Debugger.LogException(ex);
            }
            return IsOpen;
        }
        /// <summary>
        /// Does nothing when not open; after closing, the connection object is dropped, so the next
        /// Open builds a new one.
        /// </summary>
        public void Close()
        {
            if (IsOpen)
            {
                try
                {
                    m_sqlConnection.Close();
                    m_sqlConnection = null;
                }
                catch (System.FormatException ex)
                {
                    Debugger.LogException(ex);
                }
            }
            else
            {
            }
        }
        /// <summary>
        /// Counts rows in information_schema.tables for this table name within the schema named by
        /// m_Name, so a table of the same name in another database does not count.
        /// </summary>
        public bool ExistTable(string table)
        {
            if (IsOpen)
            {
                string table_cmd = "select count(*) table_count from information_schema.tables where table_name = ?table_name and table_schema = ?table_schema";
                MySqlCommand command = new MySqlCommand(table_cmd, m_sqlConnection);
                command.Parameters.AddWithValue("?table_name", table);
                command.Parameters.AddWithValue("?table_schema", m_Name);
                MySqlDataReader reader = command.ExecuteReader();
                int count = 0;
                if (reader.Read())
                {
                    count = reader.GetInt32(0);
                }
                reader.Close();
                reader = null;
                command = null;
                return count > 0;
            }
            return false;
        }
        /// <summary>
        /// Keys are given without the prefix: key "id" binds ?id in the SQL. Returns the affected
        /// row count, or 0 when not open or when a FormatException was caught; other exceptions
        /// reach the caller.
        /// </summary>
        public int Execute(string sql, Dictionary<string, object> kvs)
        {
            int effect = 0;
            if (IsOpen)
            {
                try
                {
                    MySqlCommand command = new MySqlCommand(sql, m_sqlConnection);
                    command.CommandType = CommandType.Text;
                    if (kvs != null)
                    {
                        foreach (var item in kvs)
                        {
                            command.Parameters.AddWithValue("?" + item.Key, item.Value);
                        }
                    }
                    effect = command.ExecuteNonQuery();
                    command = null;
                }
                catch (System.FormatException ex)
                {
                    Debugger.LogException(ex);
                }
            }
            else
            {
                Debugger.LogError("数据库尚未连接!");
            }
            return effect;
        }
        /// <summary>
        /// Query errors are not caught here; the finally block only makes sure the reader is
        /// closed.
        /// </summary>
        public List<Dictionary<string, object>> Query(string sql, Dictionary<string, object> kvs)
        {
            List<Dictionary<string, object>> array = new List<Dictionary<string, object>>();
            if (IsOpen)
            {
                MySqlCommand command = new MySqlCommand(sql, m_sqlConnection);
                command.CommandType = CommandType.Text;
                if (kvs != null)
                {
                    foreach (var item in kvs)
                    {
                        command.Parameters.AddWithValue("?"+item.Key, item.Value);
                    }
                }
                MySqlDataReader reader = command.ExecuteReader();
                try
                {
                    int item_count = reader.FieldCount;
                    while (reader.Read())
                    {
                        Dictionary<string, object> found = new Dictionary<string, object>();
                        // Example: a row with columns id=1 and name="a" becomes {id: 1, name:
                        // "a"}; SQL NULL arrives as DBNull.Value. Two result columns with the same
                        // name make Add throw.
                        for (int index = 0; index < item_count; index++)
                        {
                            string key = reader.GetName(index);
                            object val = reader.GetValue(index);
                            found.Add(key, val);
                        }
                        array.Add(found);
                    }
                }
                finally
                {
                    reader.Close();
                }
                reader = null;
                command = null;
            }
            else
            {
                Debugger.LogError("数据库尚未连接!");
            }
            return array;
        }
        #endregion

        #region 成员数据
        private string m_IP;
        private UInt32 m_Port;
        private string m_Name;
        private string m_User;
        private string m_Password;
        /// <summary>
        /// Public, so callers can reach the raw connection; it is null before Open and after Close.
        /// </summary>
        public MySqlConnection m_sqlConnection;
        #endregion
    }
}
