// Stand-in for ToLua's LuaDLL (the native library openers), LuaIndexes, Lua_Debug and its attributes, over KeraLua (Lua 5.4).
using System;
using KeraLua;

namespace uLua
{
    public static class LuaDLL
    {
        // Each opener makes its module table, registers it in package.loaded and leaves it on the stack.
        // The native functions of these C libraries are not part of KeraLua, so the modules are empty.
        static int Open(IntPtr p, string name)
        {
            Lua L = Lua.FromIntPtr(p);
            L.NewTable();
            L.GetField(LuaRegistry.Index, "_LOADED");
            L.PushCopy(-2);
            L.SetField(-2, name);
            L.Pop(1);
            return 1;
        }

        public static int luaopen_pb(IntPtr L) { return Open(L, "pb"); }
        public static int luaopen_struct(IntPtr L) { return Open(L, "struct"); }
        public static int luaopen_lpeg(IntPtr L) { return Open(L, "lpeg"); }
        public static int luaopen_cjson(IntPtr L) { return Open(L, "cjson"); }
        public static int luaopen_cjson_safe(IntPtr L) { return Open(L, "cjson.safe"); }
        public static int luaopen_socket_core(IntPtr L) { return Open(L, "socket.core"); }
        public static int luaopen_mime_core(IntPtr L) { return Open(L, "mime.core"); }
    }

    public static class LuaIndexes
    {
        public const int LUA_REGISTRYINDEX = (int)LuaRegistry.Index;
    }

    // The activation record a LuaHook receives (Lua 5.4's lua_Debug).
    public struct Lua_Debug
    {
        public int @event;
        public IntPtr name, namewhat, what, source;
        public UIntPtr srclen;
        public int currentline, linedefined, lastlinedefined;
    }

    [AttributeUsage(AttributeTargets.All)]
    public class NoToLuaAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public Type type;

        public MonoPInvokeCallbackAttribute(Type type) { this.type = type; }
    }
}
