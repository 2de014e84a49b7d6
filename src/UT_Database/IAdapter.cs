/*
 * Declares a database adapter: connection settings, open and close, a table existence check, and
 * SQL execute or query with a key-value parameter dictionary, where Query returns rows as
 * dictionaries.
 */
using System.Collections.Generic;

namespace UT_Database
{
    public interface IAdapter
    {
        string IP { get; }
        uint Port { get; }
        string Name { get; }
        string User { get; }
        string Password { get; }

        bool Open();
        void Close();
        bool ExistTable(string table);
        int Execute(string sql, Dictionary<string, object> kvs);
        List<Dictionary<string, object>> Query(string sql, Dictionary<string, object> kvs);
    }
}
