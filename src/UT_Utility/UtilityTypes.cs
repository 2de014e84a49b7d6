/*
 * Declares a logger that takes a message, a stack and a LogType, and a listener callback that
 * returns a bool.
 */
using UnityEngine;

namespace UT_Utility
{
    public interface ILogger
    {
        void Log(string msg, string stack, LogType type);
    }

    public delegate bool ListenEventHander();
}
