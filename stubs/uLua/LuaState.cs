// Stand-in for ToLua's LuaState and its references (LuaTable, LuaFunction, LuaDictTable, LuaEvent, LuaException), running real Lua 5.4 through KeraLua.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using KeraLua;
using CFunction = KeraLua.LuaFunction;

namespace uLua
{
    public class LuaState : IDisposable
    {
        internal Lua L = new Lua(false);
        internal readonly ConcurrentQueue<int> released = new ConcurrentQueue<int>();
        internal static readonly Dictionary<IntPtr, LuaState> states = new Dictionary<IntPtr, LuaState>();
        static readonly List<Delegate> s_keep = new List<Delegate>();
        static readonly CFunction s_traceback = p => { var l = Lua.FromIntPtr(p); l.Traceback(l, l.ToString(1, false), 1); return 1; };
        readonly List<string> m_paths = new List<string>();
        string m_defaultPath;

        public LuaState()
        {
            L.Encoding = Encoding.UTF8;
            states[L.Handle] = this;
        }

        internal static LuaState From(IntPtr p)
        {
            return states[Lua.FromIntPtr(p).MainThread.Handle];
        }

        public void AddSearchPath(string path)
        {
            m_paths.Add(Path.Combine(path, "?.lua"));
            if (m_defaultPath != null) SetPath();
        }

        void SetPath()
        {
            L.GetGlobal("package");
            L.PushString(string.Join(";", m_paths) + ";" + m_defaultPath);
            L.SetField(-2, "path");
            L.Pop(1);
        }

        public void Start()
        {
            L.OpenLibs();
            L.GetGlobal("package");
            L.GetField(-1, "path");
            m_defaultPath = L.ToString(-1, false);
            L.Pop(2);
            SetPath();
            Bridge.Open(L);
        }

        internal void PushCS(LuaCSFunction fn)
        {
            CFunction f = fn.Invoke;
            lock (s_keep) s_keep.Add(f);
            L.PushCFunction(f);
        }

        public void OpenLibs(LuaCSFunction open)
        {
            PushCS(open);
            L.Call(0, 1);
        }

        public void LuaGetField(int idx, string key) { L.GetField(idx, key); }
        public void LuaSetField(int idx, string key) { L.SetField(idx, key); }
        public void LuaSetTop(int top) { L.SetTop(top); }
        public void LuaPop(int n) { L.Pop(n); }
        public string LuaToString(int idx) { return L.ToString(idx, false); }

        public void BeginPreLoad()
        {
            L.GetGlobal("package");
            L.GetField(-1, "preload");
            L.Remove(-2);
        }

        public void RegFunction(string name, LuaCSFunction fn)
        {
            PushCS(fn);
            L.SetField(-2, name);
        }

        public void EndPreLoad() { L.Pop(1); }

        // Calls the function under nargs arguments with a traceback handler; a Lua error becomes a LuaException.
        void SafeCall(int nargs)
        {
            int h = L.GetTop() - nargs;
            L.PushCFunction(s_traceback);
            L.Insert(h);
            LuaStatus st = L.PCall(nargs, 0, h);
            string msg = st == LuaStatus.OK ? null : L.ToString(-1, false);
            L.SetTop(h - 1);
            if (msg != null) throw LuaException.Take(msg);
        }

        void Load(LuaStatus st)
        {
            if (st != LuaStatus.OK)
            {
                string msg = L.ToString(-1, false);
                L.Pop(1);
                throw new LuaException(msg);
            }
            SafeCall(0);
        }

        // Finds fileName (".lua" optional) in the search paths, as require does, and runs it.
        public void DoFile(string fileName)
        {
            string name = fileName.EndsWith(".lua") ? fileName.Substring(0, fileName.Length - 4) : fileName;
            // This stub searches only the directories given to AddSearchPath, on disk, unlike
            // ToLua, which reads the file through its LuaFileUtils loader.
            string file = m_paths.ConvertAll(p => p.Replace("?", name)).Find(File.Exists);
            if (file == null) throw new LuaException(string.Format("cannot open {0}: not in the search paths", fileName));
            Load(L.LoadFile(file));
        }

        public void DoString(string chunk)
        {
            Load(L.LoadString(chunk, "LuaState.DoString"));
        }

        // Forgets the loaded module and requires it again, so edits to its file are seen.
        public void ReLoad(string moduleName)
        {
            L.GetGlobal("package");
            L.GetField(-1, "loaded");
            L.PushNil();
            L.SetField(-2, moduleName);
            L.Pop(2);
            L.GetGlobal("require");
            L.PushString(moduleName);
            SafeCall(1);
        }

        // Pushes the value at a dotted path of globals (raw access), nil when a step is not a table.
        void PushPath(string path)
        {
            L.PushGlobalTable();
            foreach (string key in path.Split('.'))
            {
                if (L.Type(-1) != LuaType.Table)
                {
                    L.Pop(1);
                    L.PushNil();
                    return;
                }
                L.PushString(key);
                L.RawGet(-2);
                L.Remove(-2);
            }
        }

        public LuaTable GetTable(string name)
        {
            PushPath(name);
            if (L.Type(-1) == LuaType.Table) return new LuaTable(this, L.Ref(LuaRegistry.Index));
            L.Pop(1);
            return null;
        }

        public LuaFunction GetFunction(string name)
        {
            PushPath(name);
            if (L.Type(-1) == LuaType.Function) return new LuaFunction(this, L.Ref(LuaRegistry.Index));
            L.Pop(1);
            return null;
        }

        public object[] CheckObjects(int oldTop)
        {
            object[] rets = new object[L.GetTop() - oldTop];
            for (int i = 0; i < rets.Length; i++) rets[i] = Bridge.ToObject(this, L, oldTop + 1 + i);
            return rets;
        }

        // Runs the global Lua function of that name, if the Lua side defines one; the handler stays on the stack
        // (the caller pops it) and, on an error, the message above it. Returns the call's status.
        int CallGlobal(string name, params object[] args)
        {
            L.PushCFunction(s_traceback);
            int h = L.GetTop();
            if (L.GetGlobal(name) != LuaType.Function)
            {
                L.Pop(1);
                return 0;
            }
            foreach (object a in args) Bridge.Push(L, a);
            return (int)L.PCall(args.Length, 0, h);
        }

        public int LuaUpdate(float delta, float unscaled) { return CallGlobal("Update", delta, unscaled); }
        public int LuaLateUpdate() { return CallGlobal("LateUpdate"); }
        public int LuaFixedUpdate(float fixedDelta) { return CallGlobal("FixedUpdate", fixedDelta); }

        // Releases the references whose C# holders were collected.
        public void Collect()
        {
            int r;
            while (released.TryDequeue(out r)) L.Unref(LuaRegistry.Index, r);
        }

        public void Dispose()
        {
            if (L == null) return;
            states.Remove(L.Handle);
            L.Close();
            L = null;
        }

        internal int BeginCall(int reference)
        {
            int oldTop = L.GetTop() + 1;
            L.PushCFunction(s_traceback);
            L.RawGetInteger(LuaRegistry.Index, reference);
            return oldTop;
        }

        internal void Call(int oldTop)
        {
            if (L.PCall(L.GetTop() - oldTop - 1, -1, oldTop) != LuaStatus.OK)
            {
                string msg = L.ToString(-1, false);
                L.SetTop(oldTop - 1);
                throw LuaException.Take(msg);
            }
        }
    }

    public abstract class LuaBaseRef : IDisposable
    {
        internal LuaState state;
        internal int reference;

        internal LuaBaseRef(LuaState state, int reference)
        {
            this.state = state;
            this.reference = reference;
        }

        ~LuaBaseRef()
        {
            if (reference != 0) state.released.Enqueue(reference);
        }

        public void Dispose()
        {
            if (reference != 0 && state.L != null) state.L.Unref(LuaRegistry.Index, reference);
            reference = 0;
            GC.SuppressFinalize(this);
        }
    }

    public class LuaTable : LuaBaseRef
    {
        internal LuaTable(LuaState state, int reference) : base(state, reference) { }

        /// <summary>
        /// The indexer is read-only in this stub, unlike ToLua's LuaTable, whose string indexer
        /// also sets fields.
        /// </summary>
        public object this[string key]
        {
            get
            {
                Lua L = state.L;
                L.RawGetInteger(LuaRegistry.Index, reference);
                L.GetField(-1, key);
                object o = Bridge.ToObject(state, L, -1);
                L.Pop(2);
                return o;
            }
        }

        public LuaFunction GetLuaFunction(string name)
        {
            return this[name] as LuaFunction;
        }
    }

    public class LuaFunction : LuaBaseRef
    {
        int m_oldTop;

        internal LuaFunction(LuaState state, int reference) : base(state, reference) { }

        public int BeginPCall() { return m_oldTop = state.BeginCall(reference); }
        public void Push(object o) { Bridge.Push(state.L, o); }
        public void PCall() { state.Call(m_oldTop); }
        public void EndPCall() { state.L.SetTop(m_oldTop - 1); }

        // Calls it with these arguments and returns its results (a Lua function handed to C# as a delegate).
        internal object[] Invoke(object[] args)
        {
            int top = BeginPCall();
            foreach (object a in args) Push(a);
            PCall();
            object[] rets = state.CheckObjects(top);
            EndPCall();
            return rets;
        }
    }

    // The entries of a Lua table, as DictionaryEntry (key, value).
    public class LuaDictTable : IEnumerable
    {
        LuaTable m_table;

        public LuaDictTable(LuaTable table) { m_table = table; }

        public IEnumerator GetEnumerator()
        {
            LuaState s = m_table.state;
            Lua L = s.L;
            var entries = new List<DictionaryEntry>();
            L.RawGetInteger(LuaRegistry.Index, m_table.reference);
            L.PushNil();
            while (L.Next(-2))
            {
                entries.Add(new DictionaryEntry(Bridge.ToObject(s, L, -2), Bridge.ToObject(s, L, -1)));
                L.Pop(1);
            }
            L.Pop(1);
            return entries.GetEnumerator();
        }
    }

    // An event table of the Lua side, held by its own reference.
    public class LuaEvent : LuaBaseRef
    {
        /// <summary>
        /// This stub only holds the table, unlike ToLua's LuaEvent, which also adds and removes
        /// handlers.
        /// </summary>
        public LuaEvent(LuaTable table) : base(table.state, Copy(table)) { }

        static int Copy(LuaTable table)
        {
            table.state.L.RawGetInteger(LuaRegistry.Index, table.reference);
            return table.state.L.Ref(LuaRegistry.Index);
        }
    }

    public class LuaException : Exception
    {
        // The C# exception raised inside the last failed call from Lua into C#.
        public static Exception luaStack;

        /// <summary>
        /// skip is ignored in this stub, unlike ToLua's LuaException, which uses it to drop frames
        /// from the C# stack trace it records.
        /// </summary>
        public LuaException(string msg, Exception e = null, int skip = 1) : base(msg, e) { }

        internal static LuaException Take(string msg)
        {
            Exception e = luaStack;
            luaStack = null;
            return new LuaException(msg, e);
        }
    }
}
