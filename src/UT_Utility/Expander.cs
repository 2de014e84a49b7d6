/*
 * Pools one StringBuilder per thread: Acquire hands out the cached builder when it is large
 * enough, and Release puts a builder back.
 */
using System;
using System.Text;

namespace UT_Utility
{
    public static class Expander
    {
        [ThreadStatic]
        private static StringBuilder m_cache = new StringBuilder();

        public static StringBuilder Acquire(int capacity = 256)
        {
            var sb = m_cache;
            // The cache can be null here; a cached builder smaller than the request is left in
            // place and a new one is allocated.
            if (sb != null && sb.Capacity >= capacity)
            {
                // Taking the builder empties the cache, so two Acquire calls in a row never share
                // one.
                m_cache = null;
                sb.Length = 0;
                return sb;
            }

            return new StringBuilder(capacity);
        }

        public static string ToStringAndRelease(this StringBuilder sb)
        {
            var s = sb.ToString();
            sb.Release();
            return s;
        }

        public static void Release(this StringBuilder sb)
        {
            // Builders with a capacity of 512 or less replace the cached one; larger ones are not
            // kept.
            if (sb.Capacity <= 512)
            {
                m_cache = sb;
            }
        }

        public static void Clear(this StringBuilder sb)
        {
            sb.Length = 0;
        }
    }
}
