// Stand-in for the behaviac runtime: agent metas (registered members by id), method and property wrappers, comparers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace behaviac
{
    public interface IInstantiatedVariable { }

    public interface IInstanceMember
    {
        object GetValueObject(Agent self);
    }

    public interface IMethod : IInstanceMember
    {
        IMethod Clone();
        void Load(string instance, string[] paramStrs);
    }

    public interface IProperty
    {
        object GetValueObject(Agent self);
    }

    public class TValue<T>
    {
        public T value;
    }

    class CInstanceMember : IInstanceMember
    {
        readonly Func<Agent, object> m_get;
        public CInstanceMember(Func<Agent, object> get) { m_get = get; }
        public object GetValueObject(Agent self) { return m_get(self); }
    }

    public class AgentMeta
    {
        static readonly Dictionary<uint, AgentMeta> ms_metas = new Dictionary<uint, AgentMeta>();
        static readonly Dictionary<string, Type> ms_types = new Dictionary<string, Type>();
        static BehaviorLoader ms_loader;

        public static uint TotalSignature { get; set; }
        public static Dictionary<uint, AgentMeta> _AgentMetas_ { get { return ms_metas; } }

        readonly Dictionary<uint, IMethod> m_methods = new Dictionary<uint, IMethod>();
        readonly Dictionary<uint, IProperty> m_properties = new Dictionary<uint, IProperty>();

        /// <summary>
        /// The signature is ignored in this stub, while behaviac's AgentMeta keeps it.
        /// </summary>
        public AgentMeta(uint signature) { }
        public void RegisterMethod(uint methodId, IMethod method) { m_methods[methodId] = method; }
        public void RegisterMemberProperty(uint propertyId, IProperty property) { m_properties[propertyId] = property; }

        public static bool Register<T>(string typeName) { ms_types[typeName] = typeof(T); return true; }
        public static void UnRegister<T>(string typeName) { ms_types.Remove(typeName); }

        // Runs the generated registration (BehaviorLoaderImplement) of this assembly.
        internal static void Register()
        {
            ms_loader = (BehaviorLoader)Activator.CreateInstance(typeof(AgentMeta).Assembly.GetType("behaviac.BehaviorLoaderImplement"));
            ms_loader.Load();
        }

        internal static void UnRegister()
        {
            ms_loader.UnLoad();
            ms_loader = null;
            ms_metas.Clear();
        }

        // Ids of class and member names: CRC-32 (reflected 0xEDB88320, start 0xFFFFFFFF) over the chars as bytes
        // and then the length, without the final xor.
        public static uint MakeVariableId(string name)
        {
            uint crc = 0xFFFFFFFF;
            for (int i = 0; i <= name.Length; i++)
            {
                crc ^= (byte)(i < name.Length ? name[i] : name.Length);
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return crc;
        }

        static AgentMeta Find(string className)
        {
            AgentMeta meta;
            ms_metas.TryGetValue(MakeVariableId(className), out meta);
            return meta;
        }

        // "Instance.Class::Method(arg, ...)", e.g. "Self.AIPlayer::Random()": a loaded copy of the registered method, or null.
        public static IMethod ParseMethod(string value)
        {
            int sep = value.IndexOf("::"), dot = value.IndexOf('.'), open = value.IndexOf('(', sep);
            AgentMeta meta = Find(value.Substring(dot + 1, sep - dot - 1));
            IMethod method;
            if (meta == null || !meta.m_methods.TryGetValue(MakeVariableId(value.Substring(sep + 2, open - sep - 2)), out method))
                return null;
            string args = value.Substring(open + 1, value.LastIndexOf(')') - open - 1).Trim();
            method = method.Clone();
            method.Load(value.Substring(0, dot), args.Length == 0 ? new string[0] : args.Split(','));
            return method;
        }

        public static IInstanceMember ParseProperty<T>(string value) { return ParseProperty(typeof(T), value); }

        // "Instance.Class::Property" reads a registered property of that instance; anything else is a constant of the type.
        internal static IInstanceMember ParseProperty(Type type, string value)
        {
            value = value.Trim();
            int sep = value.IndexOf("::"), dot = value.IndexOf('.');
            if (sep < 0)
            {
                object constant = type.IsEnum ? Enum.Parse(type, value) : typeof(IConvertible).IsAssignableFrom(type) ? Convert.ChangeType(value, type, CultureInfo.InvariantCulture) : value;
                return new CInstanceMember(self => constant);
            }
            string instance = value.Substring(0, dot);
            IProperty property = Find(value.Substring(dot + 1, sep - dot - 1)).m_properties[MakeVariableId(value.Substring(sep + 2))];
            return new CInstanceMember(self => property.GetValueObject(Agent.Resolve(instance, self)));
        }

        internal static IInstanceMember[] ParseArgs(string[] paramStrs, params Type[] types)
        {
            IInstanceMember[] args = new IInstanceMember[types.Length];
            for (int i = 0; i < args.Length; i++)
                args[i] = ParseProperty(types[i], paramStrs[i]);
            return args;
        }
    }

    public abstract class CAgentMethodVoidBase : IMethod
    {
        protected string _instance = "Self";
        internal IInstanceMember[] _args;
        public CAgentMethodVoidBase() { }
        public CAgentMethodVoidBase(CAgentMethodVoidBase rhs) { _instance = rhs._instance; }
        public abstract IMethod Clone();
        public virtual void Load(string instance, string[] paramStrs) { _instance = instance; }
        public abstract void Run(Agent self);
        public object GetValueObject(Agent self) { Run(self); return null; }
    }

    public abstract class CAgentMethodBase<T> : IMethod
    {
        protected string _instance = "Self";
        protected TValue<T> _returnValue = new TValue<T>();
        internal IInstanceMember[] _args;
        public CAgentMethodBase() { }
        protected CAgentMethodBase(CAgentMethodBase<T> rhs) { _instance = rhs._instance; }
        public abstract IMethod Clone();
        public virtual void Load(string instance, string[] paramStrs) { _instance = instance; }
        public abstract void Run(Agent self);
        public T GetValue(Agent self) { Run(self); return _returnValue.value; }
        public object GetValueObject(Agent self) { return GetValue(self); }
    }

    public class CAgentMethod<T> : CAgentMethodBase<T>
    {
        public delegate T FunctionPointer(Agent self);
        readonly FunctionPointer _fp;
        public CAgentMethod(FunctionPointer f) { _fp = f; }
        CAgentMethod(CAgentMethod<T> rhs) : base(rhs) { _fp = rhs._fp; }
        public override IMethod Clone() { return new CAgentMethod<T>(this); }
        public override void Run(Agent self) { _returnValue.value = _fp(Agent.Resolve(_instance, self)); }
    }

    public class CAgentMethod<T, P1> : CAgentMethodBase<T>
    {
        public delegate T FunctionPointer(Agent self, P1 p1);
        readonly FunctionPointer _fp;
        public CAgentMethod(FunctionPointer f) { _fp = f; }
        CAgentMethod(CAgentMethod<T, P1> rhs) : base(rhs) { _fp = rhs._fp; }
        public override IMethod Clone() { return new CAgentMethod<T, P1>(this); }
        public override void Load(string instance, string[] paramStrs) { base.Load(instance, paramStrs); _args = AgentMeta.ParseArgs(paramStrs, typeof(P1)); }
        public override void Run(Agent self) { _returnValue.value = _fp(Agent.Resolve(_instance, self), (P1)_args[0].GetValueObject(self)); }
    }

    public class CAgentMethod<T, P1, P2, P3, P4> : CAgentMethodBase<T>
    {
        public delegate T FunctionPointer(Agent self, P1 p1, P2 p2, P3 p3, P4 p4);
        readonly FunctionPointer _fp;
        public CAgentMethod(FunctionPointer f) { _fp = f; }
        CAgentMethod(CAgentMethod<T, P1, P2, P3, P4> rhs) : base(rhs) { _fp = rhs._fp; }
        public override IMethod Clone() { return new CAgentMethod<T, P1, P2, P3, P4>(this); }
        public override void Load(string instance, string[] paramStrs) { base.Load(instance, paramStrs); _args = AgentMeta.ParseArgs(paramStrs, typeof(P1), typeof(P2), typeof(P3), typeof(P4)); }
        public override void Run(Agent self)
        {
            _returnValue.value = _fp(Agent.Resolve(_instance, self), (P1)_args[0].GetValueObject(self), (P2)_args[1].GetValueObject(self), (P3)_args[2].GetValueObject(self), (P4)_args[3].GetValueObject(self));
        }
    }

    public class CAgentMethodVoid : CAgentMethodVoidBase
    {
        public delegate void FunctionPointer(Agent self);
        readonly FunctionPointer _fp;
        public CAgentMethodVoid(FunctionPointer f) { _fp = f; }
        CAgentMethodVoid(CAgentMethodVoid rhs) : base(rhs) { _fp = rhs._fp; }
        public override IMethod Clone() { return new CAgentMethodVoid(this); }
        public override void Run(Agent self) { _fp(Agent.Resolve(_instance, self)); }
    }

    public class CAgentMethodVoid<P1, P2> : CAgentMethodVoidBase
    {
        public delegate void FunctionPointer(Agent self, P1 p1, P2 p2);
        readonly FunctionPointer _fp;
        public CAgentMethodVoid(FunctionPointer f) { _fp = f; }
        CAgentMethodVoid(CAgentMethodVoid<P1, P2> rhs) : base(rhs) { _fp = rhs._fp; }
        public override IMethod Clone() { return new CAgentMethodVoid<P1, P2>(this); }
        public override void Load(string instance, string[] paramStrs) { base.Load(instance, paramStrs); _args = AgentMeta.ParseArgs(paramStrs, typeof(P1), typeof(P2)); }
        public override void Run(Agent self) { _fp(Agent.Resolve(_instance, self), (P1)_args[0].GetValueObject(self), (P2)_args[1].GetValueObject(self)); }
    }

    public class CAgentStaticMethodVoid<P1> : CAgentMethodVoidBase
    {
        public delegate void FunctionPointer(P1 p1);
        readonly FunctionPointer _fp;
        public CAgentStaticMethodVoid(FunctionPointer f) { _fp = f; }
        CAgentStaticMethodVoid(CAgentStaticMethodVoid<P1> rhs) : base(rhs) { _fp = rhs._fp; }
        public override IMethod Clone() { return new CAgentStaticMethodVoid<P1>(this); }
        public override void Load(string instance, string[] paramStrs) { base.Load(instance, paramStrs); _args = AgentMeta.ParseArgs(paramStrs, typeof(P1)); }
        public override void Run(Agent self) { _fp((P1)_args[0].GetValueObject(self)); }
    }

    public class CMemberProperty<T> : IProperty
    {
        public delegate void SetFunctionPointer(Agent self, T value);
        public delegate T GetFunctionPointer(Agent self);
        readonly GetFunctionPointer _get;
        /// <summary>
        /// The name and the setter are dropped, so this stub can only read the property, while
        /// behaviac's member property can also write it through the setter.
        /// </summary>
        public CMemberProperty(string name, SetFunctionPointer set, GetFunctionPointer get) { _get = get; }
        public object GetValueObject(Agent self) { return _get(self); }
    }

    public static class ComparerRegister
    {
        static Dictionary<Type, ICompareValue> ms_comparers;
        public static void Init() { ms_comparers = new Dictionary<Type, ICompareValue>(); }
        public static void Cleanup() { ms_comparers = null; }
        public static void RegisterType<T, TCOMPARER>() where TCOMPARER : ICompareValue, new() { ms_comparers[typeof(T)] = new TCOMPARER(); }
    }

    public abstract class ICompareValue<T> : ICompareValue
    {
        public abstract bool Equal(T lhs, T rhs);
        public abstract bool NotEqual(T lhs, T rhs);
        public abstract bool Greater(T lhs, T rhs);
        public abstract bool GreaterEqual(T lhs, T rhs);
        public abstract bool Less(T lhs, T rhs);
        public abstract bool LessEqual(T lhs, T rhs);
        public bool ItemEqual(IList ll, IList rl, int index) { return Equal((T)ll[index], (T)rl[index]); }
        public bool MemberEqual<U>(U lo, U ro, FieldInfo field) { return Equal((T)field.GetValue(lo), (T)field.GetValue(ro)); }
    }
}
