/*
 * Wraps XmlSerializer to write an object to a file, optionally with comments, and to read it back.
 * Both writers pass an empty namespace map so the default xsi and xsd declarations are left out.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Ralsanex.Fip.Api.Fip.Simulator
{
    internal static class XmlUtil
    {
        static public void Serialize(object obj, string filename, IDictionary<string, string> dict)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(obj.GetType());
            XDocument doc = new XDocument();
            using (XmlWriter writer = doc.CreateWriter())
            {
                XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                //Add an empty namespace and empty value
                namespaces.Add("", "");
                xmlSerializer.Serialize(writer, obj, namespaces);
            }
            // Each key names a direct child of the root, whose element is replaced by a comment of
            // key plus text followed by the same element, so the comment lands just before it;
            // keys with no such element are skipped.
            foreach (KeyValuePair<string, string> kvp in dict)
            {
                XElement element = doc.Root.Element(kvp.Key);
                if (element != null)
                    element.ReplaceWith(new XComment(kvp.Key + kvp.Value), element);
            }
            doc.Save(filename);
        }

        static public void Serialize(object obj, string filename)
        {
            // The StreamWriter overwrites any existing file.
            using (StreamWriter writer = new StreamWriter(filename))
            {
                XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                //Add an empty namespace and empty value
                namespaces.Add("", "");
                XmlSerializer xmlSerializer = new XmlSerializer(obj.GetType());
                xmlSerializer.Serialize(writer, obj, namespaces);
                writer.Flush();
            }
        }

        static public T DeSerialize<T>(string filename) where T: class
        {
            using (FileStream fileStream = File.OpenRead(filename))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof (T));
                // Missing files and malformed XML throw; SimulationResults.Load relies on that to
                // rebuild its file.
                return xmlSerializer.Deserialize(fileStream) as T;
            }
        }
    }
}
