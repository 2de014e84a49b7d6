/*
 * Loads configuration rows of type T from a Lua table. After AppBase.ReLoad(cfgName), it reads
 * GameConfig.<cfgName>, turns each entry into a new T filled field by field through reflection,
 * and appends it to dataSet. Save is empty, so this source is read-only.
 */
namespace UT_Config
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Reflection;
    using uLua;
    using CyneTra;

    public class LuaConfig : IConfig
    {
        public void Load<T>(string cfgName, List<Data> dataSet, List<FieldAttribute> lstField) where T : Data, new()
        {
            AppBase.ReLoad(cfgName);
            string tableName = string.Format("GameConfig.{0}", cfgName);
            LuaTable cfg = AppBase.GetTable(tableName);
            if (cfg != null)
            {
                System.Type type = typeof(T);
                Dictionary<System.Type, decoder> decoderMap = Data.decoders;
                LuaDictTable tbLuaDictTable = new LuaDictTable(cfg);
                foreach (DictionaryEntry de in tbLuaDictTable)
                {
                    LuaTable tbLuaTable = de.Value as LuaTable;
                    T data = new T();
                    foreach (FieldAttribute attribute in lstField)
                    {
                        object fieldvalue = tbLuaTable[attribute.name];
                        // A nil key leaves the field at its default.
                        if (fieldvalue == null)
                        {
                            continue;
                        }
                        string strfieldvalue = fieldvalue.ToString();
                        // Each attribute name must match a field of T that Data.bindingFlags can
                        // reach.
                        FieldInfo field = type.GetField(attribute.name, Data.bindingFlags);
                        decoder decoder;
                        // The value is passed as text to the decoder for the field's type; with no
                        // decoder, the raw Lua value is assigned as is, so its type must already
                        // match the field.
                        if (decoderMap.TryGetValue(field.FieldType, out decoder))
                        {
                            fieldvalue = decoder(strfieldvalue);
                        }
                        field.SetValue(data, fieldvalue);
                    }
                    dataSet.Add(data);
                }
            }
        }

        public void Save(string cfgName, Data data, List<FieldAttribute> lstField)
        {
        }
    }
}
