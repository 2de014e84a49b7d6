/*
 * Declares config load and save by name and field list, where T must derive from Data and have a
 * parameterless constructor, plus string-object converter delegates.
 */
using System.Collections.Generic;

namespace UT_Config
{
    public interface IConfig
    {
        void Load<T>(string cfgName, List<Data> dataSet, List<FieldAttribute> lstField) where T : Data, new();
        void Save(string cfgName, Data data, List<FieldAttribute> lstField);
    }

    public delegate object decoder(string target);

    public delegate string encoder(object target);
}
