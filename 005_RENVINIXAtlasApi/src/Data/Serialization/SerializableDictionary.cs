/*
 * Makes a dictionary XML-serializable by writing each entry as its own "Item" element through an
 * XmlSerializer for SerializableKeyValuePair, and reading them back the same way. ReadXml loads
 * the whole element into an XDocument, deserializes every "Item" found in it and adds each pair to
 * the dictionary.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace RENVINIX.Atlas.Api.Data.Serialization
{
    /// <summary>
    /// Represents a serializable wrapper around the dictionay class.
    /// </summary>
    [XmlRoot("Dictionary")]
    public class SerializableDictionary<TKey, TValue>: Dictionary<TKey, TValue>, IXmlSerializable
    {
        public SerializableDictionary() { }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            // Loading the subtree first leaves the outer reader on this element's start or end
            // tag, so the step at the end of the method can move past it.
            XDocument xdoc = null;
            // Read in the entire subtree
            using (System.Xml.XmlReader subtreeReader = reader.ReadSubtree())
            {
                xdoc = XDocument.Load(subtreeReader);
            }

            var keyValueSerializer = new XmlSerializer(typeof(SerializableKeyValuePair<TKey, TValue>));
            // Descendants matches "Item" at any depth; a repeated key makes Add throw.
            foreach (XElement xItem in xdoc.Descendants(XName.Get("Item")))
            {
                using (System.Xml.XmlReader xItemReader = xItem.CreateReader())
                {
                    SerializableKeyValuePair<TKey, TValue> kvp = keyValueSerializer.Deserialize(xItemReader) as SerializableKeyValuePair<TKey, TValue>;
                    Add(kvp.Key, kvp.Value);
                }
            }
            // An empty element such as <Dictionary /> has no end tag, so Read moves past it;
            // otherwise ReadEndElement consumes the closing tag.
            if (reader.IsEmptyElement)
            {
                reader.Read();
            }
            else
            {
                reader.ReadEndElement();
            }
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            XmlSerializer keyValueSerializer = new XmlSerializer(typeof(SerializableKeyValuePair<TKey, TValue>));
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops the xsi and xsd declarations
            // from being written on every Item.
            ns.Add("", "");
            foreach (TKey key in Keys)
            {
                TValue value = this[key];
                SerializableKeyValuePair<TKey, TValue> kvp = new SerializableKeyValuePair<TKey, TValue>(key, value);
                keyValueSerializer.Serialize(writer, kvp, ns);
            }
        }
    }

    /// <summary>
    /// Represents our serializable wrapper around the KeyValuePair class.
    /// </summary>
    [XmlRoot("Item")]
    public class SerializableKeyValuePair<TKey, TValue>
    {
        /// <summary>
        /// XmlSerializer writes public fields, so Key and Value become the child elements of each
        /// Item.
        /// </summary>
        public TKey Key;

        public TValue Value;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to deserialize the type.
        /// </summary>
        public SerializableKeyValuePair() { }

        public SerializableKeyValuePair(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }
    }
}
