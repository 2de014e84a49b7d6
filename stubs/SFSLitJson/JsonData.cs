// Stand-in for SFSLitJson (the LitJson copy shipped with the SmartFox client): a thin face over the NuGet package LitJson.
using System.Collections.Generic;

namespace SFSLitJson
{
    /// <summary>Wraps a LitJson.JsonData; a missing key reads as null, as the callers expect.</summary>
    public class JsonData
    {
        readonly LitJson.JsonData mData;

        public JsonData() : this(new LitJson.JsonData()) { }
        JsonData(LitJson.JsonData data) { mData = data; }

        internal static JsonData Wrap(LitJson.JsonData data) { return data == null ? null : new JsonData(data); }

        public JsonData this[string key]
        {
            // Also null when the wrapped value is not an object; LitJson's own getter instead
            // throws on a missing key or an array.
            get { return mData.IsObject && mData.ContainsKey(key) ? Wrap(mData[key]) : null; }
            set { mData[key] = value == null ? null : value.mData; }
        }

        public int Add(object value) { return mData.Add(value is JsonData j ? j.mData : value); }
        public string ToJson() { return mData.ToJson(); }
        public int Count { get { return mData.Count; } }
        public ICollection<string> Keys { get { return mData.Keys; } }
        public bool IsObject { get { return mData.IsObject; } }
        public bool IsString { get { return mData.IsString; } }
        public override string ToString() { return mData.ToString(); }

        public static explicit operator string(JsonData data) { return (string)data.mData; }
        public static explicit operator int(JsonData data) { return (int)data.mData; }
        public static implicit operator JsonData(int value) { return new JsonData(new LitJson.JsonData(value)); }
        public static implicit operator JsonData(string value) { return new JsonData(new LitJson.JsonData(value)); }
    }

    public static class JsonMapper
    {
        public static JsonData ToObject(string json) { return JsonData.Wrap(LitJson.JsonMapper.ToObject(json)); }
    }
}
