/*
 * Base of the data tables. GetXmlFromPath reads the table's XML file through Resources (the file
 * Resources/Xml/<name>.xml) and hands each record under the root element to DataToMyClass; each
 * field of a record is a child element.
 */
using System.Xml;
using UnityEngine;

namespace UnityFramework
{
    public abstract class DataBasicXml
    {
        protected DataBasicXml()
        {
        }

        protected void GetXmlFromPath(string path)
        {
            TextAsset asset = Resources.Load<TextAsset>("Xml/" + path);
            if (asset == null)
            {
                Debug.LogError("DataBasicXml: table " + path + " not found");
                return;
            }
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(asset.text);
            foreach (XmlNode childxml in doc.DocumentElement.ChildNodes)
            {
                if (childxml.NodeType == XmlNodeType.Element)
                {
                    DataToMyClass(childxml);
                }
            }
        }

        protected virtual void DataToMyClass(XmlNode childxml)
        {
        }
    }
}
