// Stand-in for ToLua's object translation and its generated binder (Wrap.LuaBinder): C# objects and types reached from Lua through reflection, over KeraLua.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices;
using KeraLua;
using CFunction = KeraLua.LuaFunction;

namespace uLua
{
    // A C# object in Lua is a userdata holding an id into s_objs; a System.Type stands for its class (static members, constructors).
    static class Bridge
    {
        const string Meta = "uLua.object";
        static readonly Dictionary<int, object> s_objs = new Dictionary<int, object>();
        static int s_next;
        const string WrapCode = "local cf = ... local function check(ok, ...) if not ok then error((...), 2) end return ... end return function(...) return check(cf(...)) end";
        static readonly CFunction s_gc = p => { Lua L = Lua.FromIntPtr(p); lock (s_objs) s_objs.Remove(Marshal.ReadInt32(L.ToUserData(1))); return 0; };
        static readonly CFunction s_eq = p => { Lua L = Lua.FromIntPtr(p); L.PushBoolean(Equals(Get(L, 1), Get(L, 2))); return 1; };
        static readonly CFunction s_index = Guard(Index), s_newindex = Guard(NewIndex), s_call = Guard(Construct), s_invoke = Guard(Invoke);
        static readonly CFunction s_tostring = Guard((L, s) => { L.PushString(Get(L, 1).ToString()); return 1; });

        internal static void Open(Lua L)
        {
            L.LoadString(WrapCode, "uLua.wrap");
            L.SetField((int)LuaRegistry.Index, "uLua.wrap");
            L.NewMetaTable(Meta);
            L.PushCFunction(s_gc);
            L.SetField(-2, "__gc");
            L.PushCFunction(s_eq);
            L.SetField(-2, "__eq");
            foreach (var m in new[] { ("__index", s_index), ("__newindex", s_newindex), ("__call", s_call), ("__tostring", s_tostring) })
            {
                L.PushCFunction(m.Item2);
                Wrap(L);
                L.SetField(-2, m.Item1);
            }
            L.Pop(1);
        }

        // Replaces the C function on top by a Lua function that raises the error the C function reports
        // (C# never raises a Lua error itself: that would unwind through managed frames).
        static void Wrap(Lua L)
        {
            L.GetField(LuaRegistry.Index, "uLua.wrap");
            L.Insert(-2);
            L.Call(1, 1);
        }

        static CFunction Guard(Func<Lua, LuaState, int> body)
        {
            return p =>
            {
                Lua L = Lua.FromIntPtr(p);
                try
                {
                    int n = body(L, LuaState.From(p));
                    L.PushBoolean(true);
                    L.Insert(-n - 1);
                    return n + 1;
                }
                catch (Exception ex)
                {
                    Exception e = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                    LuaException.luaStack = e;
                    L.PushBoolean(false);
                    L.PushString(e.GetType().Name + ": " + e.Message);
                    return 2;
                }
            };
        }

        internal static void Push(Lua L, object o)
        {
            switch (o)
            {
                case null: L.PushNil(); break;
                case bool b: L.PushBoolean(b); break;
                case string str: L.PushString(str); break;
                case LuaBaseRef r: L.RawGetInteger(LuaRegistry.Index, r.reference); break;
                // Enums reach Lua as plain integers in this stub, unlike ToLua, which pushes them
                // as userdata of their enum type.
                case Enum e: L.PushInteger(Convert.ToInt64(e)); break;
                case float or double or decimal: L.PushNumber(Convert.ToDouble(o)); break;
                case sbyte or byte or short or ushort or int or uint or long or ulong or char: L.PushInteger(Convert.ToInt64(o)); break;
                default:
                    int id;
                    lock (s_objs) s_objs[id = ++s_next] = o;
                    Marshal.WriteInt32(L.NewUserData(sizeof(int)), id);
                    L.SetMetaTable(Meta);
                    break;
            }
        }

        internal static object Get(Lua L, int idx)
        {
            IntPtr u = L.TestUserData(idx, Meta);
            object o = null;
            if (u != IntPtr.Zero) lock (s_objs) s_objs.TryGetValue(Marshal.ReadInt32(u), out o);
            return o;
        }

        internal static object ToObject(LuaState s, Lua L, int idx)
        {
            switch (L.Type(idx))
            {
                case LuaType.Boolean: return L.ToBoolean(idx);
                case LuaType.Number: return L.ToNumber(idx);
                case LuaType.String: return L.ToString(idx, false);
                case LuaType.Table: L.PushCopy(idx); return new LuaTable(s, L.Ref(LuaRegistry.Index));
                case LuaType.Function: L.PushCopy(idx); return new LuaFunction(s, L.Ref(LuaRegistry.Index));
                case LuaType.UserData: return Get(L, idx);
                default: return null;
            }
        }

        static object ChangeType(object v, Type t)
        {
            if (v == null || t.IsInstanceOfType(v)) return v;
            if (t.IsEnum) return Enum.ToObject(t, Convert.ToInt64(v));
            LuaFunction f = v as LuaFunction;
            if (f != null && typeof(Delegate).IsAssignableFrom(t)) return ToDelegate(f, t);
            return Convert.ChangeType(v, Nullable.GetUnderlyingType(t) ?? t, CultureInfo.InvariantCulture);
        }

        static object First(object[] rets, Type t)
        {
            return rets.Length > 0 ? ChangeType(rets[0], t) : (t.IsValueType ? Activator.CreateInstance(t) : null);
        }

        // A delegate of type t that calls the Lua function with its arguments.
        static Delegate ToDelegate(LuaFunction f, Type t)
        {
            MethodInfo inv = t.GetMethod("Invoke");
            ParameterExpression[] ps = inv.GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            Expression body = Expression.Call(Expression.Constant(f), typeof(LuaFunction).GetMethod("Invoke", BindingFlags.NonPublic | BindingFlags.Instance),
                Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object)))));
            if (inv.ReturnType != typeof(void))
                body = Expression.Convert(Expression.Call(typeof(Bridge).GetMethod("First", BindingFlags.NonPublic | BindingFlags.Static), body, Expression.Constant(inv.ReturnType)), inv.ReturnType);
            return Expression.Lambda(t, body, ps).Compile();
        }

        static object Target(Lua L, int idx, out Type type, out BindingFlags flags)
        {
            object o = Get(L, idx);
            if (o == null) throw new InvalidOperationException("not a C# object");
            type = o as Type ?? o.GetType();
            flags = BindingFlags.Public | BindingFlags.FlattenHierarchy | (o is Type ? BindingFlags.Static : BindingFlags.Instance);
            return o is Type ? null : o;
        }

        // obj.key / Class.key: a field or property value, or a method (called as obj:Name(...) or Class.Name(...)).
        static int Index(Lua L, LuaState s)
        {
            object o = Target(L, 1, out Type type, out BindingFlags flags);
            string key = L.ToString(2, false);
            MemberInfo m = type.GetMember(key, flags).FirstOrDefault();
            if (m is FieldInfo fi) Push(L, fi.GetValue(o));
            else if (m is PropertyInfo pi) Push(L, pi.GetValue(o));
            else if (m is MethodInfo)
            {
                L.PushString(key);
                if (o == null) L.PushCopy(1); else L.PushNil();
                L.PushCClosure(s_invoke, 2);
                Wrap(L);
            }
            else L.PushNil();
            return 1;
        }

        static int NewIndex(Lua L, LuaState s)
        {
            object o = Target(L, 1, out Type type, out BindingFlags flags);
            string key = L.ToString(2, false);
            MemberInfo m = type.GetMember(key, flags).FirstOrDefault();
            object v = ToObject(s, L, 3);
            if (m is FieldInfo fi) fi.SetValue(o, ChangeType(v, fi.FieldType));
            else if (m is PropertyInfo pi) pi.SetValue(o, ChangeType(v, pi.PropertyType));
            else throw new MissingMemberException(type.Name, key);
            return 0;
        }

        // Picks the first overload with as many parameters as arguments that they convert to.
        static object Call(IEnumerable<MethodBase> overloads, object target, object[] args, string name, out MethodBase used)
        {
            foreach (MethodBase m in overloads)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length != args.Length) continue;
                object[] conv = new object[args.Length];
                try
                {
                    for (int i = 0; i < args.Length; i++) conv[i] = ChangeType(args[i], ps[i].ParameterType);
                }
                catch (Exception)
                {
                    continue;
                }
                used = m;
                return m is ConstructorInfo c ? c.Invoke(conv) : m.Invoke(target, conv);
            }
            throw new MissingMethodException(name + " has no overload for these " + args.Length + " arguments");
        }

        static object[] Args(LuaState s, Lua L, int first)
        {
            object[] args = new object[Math.Max(0, L.GetTop() - first + 1)];
            for (int i = 0; i < args.Length; i++) args[i] = ToObject(s, L, first + i);
            return args;
        }

        static int Invoke(Lua L, LuaState s)
        {
            string name = L.ToString(Lua.UpValueIndex(1), false);
            bool isStatic = !L.IsNil(Lua.UpValueIndex(2));
            Type type;
            BindingFlags flags;
            object o = Target(L, isStatic ? Lua.UpValueIndex(2) : 1, out type, out flags);
            MethodBase used;
            object ret = Call(type.GetMethods(flags).Where(m => m.Name == name), o, Args(s, L, isStatic ? 1 : 2), name, out used);
            if (((MethodInfo)used).ReturnType == typeof(void)) return 0;
            Push(L, ret);
            return 1;
        }

        // Class(...) constructs an instance.
        static int Construct(Lua L, LuaState s)
        {
            Type type = Get(L, 1) as Type;
            if (type == null) throw new InvalidOperationException("not a C# class");
            MethodBase used;
            Push(L, Call(type.GetConstructors(), null, Args(s, L, 2), type.Name, out used));
            return 1;
        }

        // Sets the global at the dotted path to v unless Lua already has a value there.
        internal static void SetGlobal(Lua L, string path, object v)
        {
            string[] keys = path.Split('.');
            L.PushGlobalTable();
            for (int i = 0; i < keys.Length; i++)
            {
                L.PushString(keys[i]);
                LuaType t = L.RawGet(-2);
                if (i == keys.Length - 1)
                {
                    L.Pop(1);
                    if (t != LuaType.Nil) break;
                    L.PushString(keys[i]);
                    Push(L, v);
                    L.RawSet(-3);
                    break;
                }
                if (t == LuaType.Nil)
                {
                    L.Pop(1);
                    L.NewTable();
                    L.PushString(keys[i]);
                    L.PushCopy(-2);
                    L.RawSet(-4);
                }
                else if (t != LuaType.Table)
                {
                    L.Pop(1);
                    break;
                }
                L.Remove(-2);
            }
            L.Pop(1);
        }
    }
}

namespace Wrap
{
    using uLua;

    public static class LuaBinder
    {
        // Registers the public classes of the game and of the engine under their namespaces (UnityEngine.GameObject, CyneTra.AppBase, ...).
        public static void Bind(LuaState state)
        {
            // Every exported non-nested, non-generic type of these two assemblies is reachable
            // here through reflection, unlike ToLua's generated binder, which registers only the
            // classes it has wraps for.
            foreach (Assembly a in new[] { typeof(LuaBinder).Assembly, typeof(UnityEngine.Object).Assembly })
            {
                foreach (Type t in a.GetExportedTypes())
                {
                    if (!t.IsNested && !t.IsGenericTypeDefinition) Bridge.SetGlobal(state.L, t.FullName, t);
                }
            }
        }
    }
}
