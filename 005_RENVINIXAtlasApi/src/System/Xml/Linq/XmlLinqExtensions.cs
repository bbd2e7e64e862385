namespace System.Xml.Linq
{
    using System.Linq;

    /// <summary>
    /// Extensions that add operations to the XML LINQ API.
    /// </summary>
    public static class XmlLinqExtensions
    {
        /// <summary>
        /// Gets the attribute value for this element or the specified default value when no attribute is found.
        /// </summary>
        /// <param name="element">The xml element.</param>
        /// <param name="attributeName">The name of the attribute to search.</param>
        /// <param name="defaultValue">The value to return when no attribute is found.</param>
        /// <returns>The value of the attribute if found; otherwise the specified default value.</returns>
        public static string GetAttributeValue(this XElement element, string attributeName, string defaultValue)
        {
            // The string converts to an XName with no namespace, so namespaced attributes are not
            // matched. An element holds at most one attribute per name, so this finds that
            // attribute or null.
            var attribute = element.Attributes(attributeName).FirstOrDefault();
            // An attribute that exists with an empty value returns empty, not defaultValue.
            return attribute?.Value ?? defaultValue;
        }

        /// <summary>
        /// Gets the attribute value for this element or empty when no attribute is found.
        /// </summary>
        /// <param name="element">The xml element.</param>
        /// <param name="attributeName">The name of the attribute to search.</param>
        /// <returns>The value of the attribute if found; otherwise an empty string.</returns>
        public static string GetAttributeValue(this XElement element, string attributeName)
        {
            return GetAttributeValue(element, attributeName, string.Empty);
        }
    }
}
