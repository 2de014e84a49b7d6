/*
 * Declares Lua interop types: event add and sub operations, delegates for a native callback and a
 * debug hook over a raw Lua state pointer, thread status codes, and flag constants.
 */
using System;

namespace uLua
{
    public enum EventOp
    {
        None,
        Add,
        Sub
    }

    public delegate int LuaCSFunction(IntPtr luaState);

    public delegate void LuaHook(IntPtr L, ref Lua_Debug ar);

    public enum LuaThreadStatus
    {
        LUA_YIELD = 1,
        LUA_ERRRUN = 2,
        LUA_ERRSYNTAX = 3,
        LUA_ERRMEM = 4,
        LUA_ERRERR = 5
    }

    public static class ToLuaFlags
    {
        /// <summary>
        /// INDEX_ERROR (1) and USE_INT64 (2) are separate bits, so they can be combined with | into
        /// 3.
        /// </summary>
        public const int INDEX_ERROR = 1;
        public const int USE_INT64 = 2;
    }
}
