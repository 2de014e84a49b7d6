// Stand-in for the SmartFoxServer 2X client API (Sfs2X.Entities.Data: SFSObject, SFSArray): typed key/value data; not the real client.
using System.Collections.Generic;
using System.Text;

namespace Sfs2X.Entities.Data
{
    public interface ISFSObject
    {
        void PutInt(string key, int val);
        ISFSObject GetSFSObject(string key);
        bool ContainsKey(string key);
        byte GetByte(string key);
        short GetShort(string key);
        int GetInt(string key);
        long GetLong(string key);
        float GetFloat(string key);
        double GetDouble(string key);
        string GetUtfString(string key);
        ISFSArray GetSFSArray(string key);
    }

    /// <summary>
    /// Declares no members, unlike the client's ISFSArray with its Size and Get methods, so code
    /// holding only this interface must cast to SFSArray, as SmartFox.Handle does.
    /// </summary>
    public interface ISFSArray { }

    /// <summary>Values keep their C# type; a getter of another type throws, a missing key gives the default.</summary>
    public class SFSObject : ISFSObject
    {
        internal readonly Dictionary<string, object> Items = new Dictionary<string, object>();

        T Get<T>(string key) { object v; return Items.TryGetValue(key, out v) ? (T)v : default(T); }
        public bool ContainsKey(string key) { return Items.ContainsKey(key); }
        public void PutByte(string key, byte val) { Items[key] = val; }
        public void PutShort(string key, short val) { Items[key] = val; }
        public void PutInt(string key, int val) { Items[key] = val; }
        public void PutLong(string key, long val) { Items[key] = val; }
        public void PutFloat(string key, float val) { Items[key] = val; }
        public void PutDouble(string key, double val) { Items[key] = val; }
        public void PutUtfString(string key, string val) { Items[key] = val; }
        public void PutSFSObject(string key, ISFSObject val) { Items[key] = val; }
        public void PutSFSArray(string key, ISFSArray val) { Items[key] = val; }
        public byte GetByte(string key) { return Get<byte>(key); }
        public short GetShort(string key) { return Get<short>(key); }
        public int GetInt(string key) { return Get<int>(key); }
        public long GetLong(string key) { return Get<long>(key); }
        public float GetFloat(string key) { return Get<float>(key); }
        public double GetDouble(string key) { return Get<double>(key); }
        public string GetUtfString(string key) { return Get<string>(key); }
        public ISFSObject GetSFSObject(string key) { return Get<ISFSObject>(key); }
        public ISFSArray GetSFSArray(string key) { return Get<ISFSArray>(key); }

        /// <summary>
        /// Lists each key with the .NET type name of its value and nests children two spaces
        /// deeper, e.g. {score: 5, pos: {x: 1.5f}} gives "score: (Int32) 5", then "pos: " followed
        /// by a new line and "  x: (Single) 1.5"; this layout is the stub's own, not the client's
        /// dump text.
        /// </summary>
        public string GetDump()
        {
            var sb = new StringBuilder();
            Dump(sb, this, "");
            return sb.ToString();
        }

        static void Dump(StringBuilder sb, object v, string indent)
        {
            if (v is SFSObject o)
                foreach (var e in o.Items) { sb.Append(indent).Append(e.Key).Append(": "); DumpValue(sb, e.Value, indent); }
            else
                foreach (var e in ((SFSArray)v).Items) { sb.Append(indent).Append("- "); DumpValue(sb, e, indent); }
        }

        static void DumpValue(StringBuilder sb, object v, string indent)
        {
            if (v is SFSObject || v is SFSArray) { sb.Append('\n'); Dump(sb, v, indent + "  "); }
            else sb.Append('(').Append(v == null ? "null" : v.GetType().Name).Append(") ").Append(v).Append('\n');
        }
    }

    public class SFSArray : ISFSArray
    {
        internal readonly List<object> Items = new List<object>();

        public int Size() { return Items.Count; }
        public void AddByte(byte val) { Items.Add(val); }
        public void AddShort(short val) { Items.Add(val); }
        public void AddInt(int val) { Items.Add(val); }
        public void AddLong(long val) { Items.Add(val); }
        public void AddFloat(float val) { Items.Add(val); }
        public void AddDouble(double val) { Items.Add(val); }
        public void AddUtfString(string val) { Items.Add(val); }
        public void AddSFSObject(ISFSObject val) { Items.Add(val); }
        public byte GetByte(int i) { return (byte)Items[i]; }
        public short GetShort(int i) { return (short)Items[i]; }
        public int GetInt(int i) { return (int)Items[i]; }
        public long GetLong(int i) { return (long)Items[i]; }
        public float GetFloat(int i) { return (float)Items[i]; }
        public double GetDouble(int i) { return (double)Items[i]; }
        public string GetUtfString(int i) { return (string)Items[i]; }
        public ISFSObject GetSFSObject(int i) { return (ISFSObject)Items[i]; }
    }
}
