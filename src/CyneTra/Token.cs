/*
 * Hands out increasing ids per type T, starting at 0, plus the type's name; each closed T keeps
 * its own counter.
 */
using System;

namespace CyneTra
{
    public class Token<T> where T : new()
    {
        public static UInt32 Vaule { get { return m_iValue ++; } }
        public static string Name { get { return typeof(T).Name; } }
        private static UInt32 m_iValue = 0;
    }
}
