/*
 * Attribute carrying a database column's description: its name, SQL type, length, whether it is
 * the primary key, the empty flag and a comment. All values are fixed by the constructor and read
 * back through getter-only properties.
 */
using System;

namespace UT_Database
{
    public class ItemAttribute : Attribute
    {
        public ItemAttribute(string item, string type,int length, bool primary, bool empty, string comment)
        {
            m_Name = item;
            m_Type = type;
            m_Length = length;
            m_Primary = primary;
            m_Empty = empty;
            m_Comment = comment;
        }

        public string name { get { return m_Name; } }
        public string Type { get { return m_Type; } }
        public int Length { get { return m_Length; } }
        public bool Primary { get { return m_Primary; } }
        public bool Empty { get { return m_Empty; } }
        public string Comment { get { return m_Comment; } }
        private string m_Name;    // 字段名
        private string m_Type;    // 字段类型
        private int m_Length;    // 字段长度
        private bool m_Primary;    // 主键
        private bool m_Empty;    // 空
        private string m_Comment;    // 说明文字
    }
}
