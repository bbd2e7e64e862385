namespace RENVINIX.Atlas.Platform
{
    using System.Xml.Serialization;
    using System.IO;

    /// <summary>
    /// A wrapper around .NET XML serialization.
    /// </summary>
    /// <typeparam name="T">The type to serialize from or deserialize to.</typeparam>
    public class XmlSerializer<T>
        where T : class
    {
        /// <summary>
        /// The framework serializer is built once per wrapper instance and reused for every call,
        /// because constructing one for a type is costly.
        /// </summary>
        private readonly XmlSerializer serializer;

        public XmlSerializer()
        {
            this.serializer = new XmlSerializer(typeof(T));
        }

        /// <summary>
        /// Deserialize from a string.
        /// </summary>
        /// <param name="s">The XML string.</param>
        public T Deserialize(string s)
        {
            var sr = new StringReader(s);
            // Uses "as", so a root element that deserializes to another type returns null instead
            // of throwing. Malformed XML still throws.
            return this.serializer.Deserialize(sr) as T;
        }

        /// <summary>
        /// Serialize to a string.
        /// </summary>
        /// <param name="obj">Object to serialize.</param>
        public string Serialize(T obj)
        {
            var sw = new StringWriter();
            this.serializer.Serialize(sw, obj);
            return sw.ToString();
        }
    }
}
