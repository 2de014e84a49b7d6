/*
 * Attributes for table mapping: TableAttribute names a table, and ToDataAttribute records a type
 * only if it is or derives from UT_Config.Data, storing null otherwise, so readers must check type
 * for null.
 */
using System;

namespace UT_Database
{
    public class TableAttribute : Attribute
    {
        public TableAttribute(string table)
        {
            m_Name = table;
        }

        public string name { get { return m_Name; } }
        private string m_Name;    // 表名
    }

    public class ToDataAttribute : Attribute
    {
        public ToDataAttribute(Type type)
        {
            if (m_dataType.IsAssignableFrom(type))
            {
                m_type=type;
            }
            else
            {
                m_type=null;
            }
        }

        public Type type { get { return m_type; } }
        private Type m_type;    // 数据类型
        private static Type m_dataType = typeof(UT_Config.Data);
    }
}
