/*
 * Holds the create, commit, query, fetch and delete SQL strings for one table, each empty by
 * default.
 */
using UnityEngine;

namespace UT_Database
{
    public class TableSql
    {
        public string m_sqlCreate=string.Empty;
        public string m_sqlCommit=string.Empty;
        public string m_sqlQuery=string.Empty;
        public string m_sqlFetch=string.Empty;
        public string m_sqlDelete=string.Empty;
    }
}
