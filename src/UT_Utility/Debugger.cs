using System;
using UnityEngine;

namespace UT_Utility
{
    /// <summary>
    /// Logging front end: formats only when arguments are given and hands the text to UnityEngine.Debug
    /// (which LogWindow listens to). May be called from any thread.
    /// </summary>
    public static class Debugger
    {
        private static readonly object m_lock = new object();

        private static string Format(string format, object[] args)
        {
            return args == null || args.Length == 0 ? format : string.Format(format, args);
        }

        public static void Log(string format, params object[] args)
        {
            string text = Format(format, args);
            lock (m_lock) Debug.Log(text);
        }

        public static void LogWarning(string format, params object[] args)
        {
            string text = Format(format, args);
            lock (m_lock) Debug.LogWarning(text);
        }

        public static void LogError(string format, params object[] args)
        {
            string text = Format(format, args);
            lock (m_lock) Debug.LogError(text);
        }

        public static void LogException(Exception ex)
        {
            lock (m_lock) Debug.LogException(ex);
        }

        public static void LogException(string format, Exception ex, params object[] args)
        {
            string text = Format(format, args) + "\n" + ex;
            lock (m_lock) Debug.LogError(text);
        }
    }
}
