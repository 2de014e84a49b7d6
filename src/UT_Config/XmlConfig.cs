/*
 * Reads and appends configuration rows in an XML file named after cfgName, inside the Xml folder
 * under Resource.configFolder. Load turns every child element of the GameConfig root into a new T,
 * filling fields from same-named attributes through Data.decoders. Save writes one object's fields
 * through Data.encoders as a new element. Both methods use reflection on the field names listed in
 * lstField.
 */
namespace UT_Config
{
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Xml;
    using UnityEngine;
    using CyneTra;

    public class XmlConfig : IConfig
    {
        public void Load<T>(string cfgName, List<Data> dataSet, List<FieldAttribute> lstField) where T : Data, new()
        {
            string path = string.Format("{0}Xml/{1}.xml", Resource.configFolder, cfgName);
            XmlDocument xml = new XmlDocument();
            // No external DTDs or entities are fetched while parsing.
            xml.XmlResolver = null;
            // On Android the file is fetched with WWW, and the empty loop blocks the caller until
            // the request finishes; a failed or empty request leaves the document empty.
            if (Application.platform == RuntimePlatform.Android)
            {
                WWW www = new WWW(path);
                while (!www.isDone)
                {
                }
                if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
                {
                    xml.LoadXml(www.text);
                }
            }
            else if (File.Exists(path))
            {
                xml.Load(path);
            }
            // An empty document, or one without GameConfig, yields no rows and leaves dataSet
            // unchanged.
            XmlNode root = xml.SelectSingleNode("GameConfig");
            if (root != null)
            {
                System.Type type = typeof(T);
                Dictionary<System.Type, decoder> decoderMap = Data.decoders;
                foreach (XmlElement element in root.ChildNodes)
                {
                    T data = new T();
                    foreach (FieldAttribute attribute in lstField)
                    {
                        string strfieldvalue = element.GetAttribute(attribute.name);
                        FieldInfo field = type.GetField(attribute.name, Data.bindingFlags);
                        decoder decoder;
                        // A field whose type has no decoder keeps its default value.
                        if (decoderMap.TryGetValue(field.FieldType, out decoder))
                        {
                            object fieldvalue = decoder(strfieldvalue);
                            field.SetValue(data, fieldvalue);
                        }
                    }
                    dataSet.Add(data);
                }
            }
        }

        public void Save(string cfgName, Data data, List<FieldAttribute> lstField)
        {
            string path = string.Format("{0}Xml/{1}.xml", Resource.configFolder, cfgName);
            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            XmlNode root;
            // A missing file is created with an XML declaration and an empty GameConfig root.
            if (File.Exists(path))
            {
                xml.Load(path);
                root = xml.SelectSingleNode("GameConfig");
            }
            else
            {
                xml.AppendChild(xml.CreateXmlDeclaration("1.0", "utf-8", string.Empty));
                root = xml.CreateElement("GameConfig");
                xml.AppendChild(root);
            }
            Dictionary<System.Type, encoder> encoderMap = Data.encoders;
            System.Type type = data.GetType();
            // Every save appends a new element named cfgName and never replaces existing ones, so
            // saving the same data twice gives two rows.
            XmlElement element = xml.CreateElement(cfgName);
            foreach (FieldAttribute attribute in lstField)
            {
                FieldInfo field = type.GetField(attribute.name, Data.bindingFlags);
                encoder encoder;
                // A field whose type has no encoder is left out of the element.
                if (encoderMap.TryGetValue(field.FieldType, out encoder))
                {
                    object fieldvalue = field.GetValue(data);
                    string strfieldvalue = encoder(fieldvalue);
                    element.SetAttribute(attribute.name, strfieldvalue);
                }
            }
            root.AppendChild(element);
            xml.Save(path);
        }
    }
}
