using System.Collections.Generic;
using System.Xml.Serialization;

namespace RENVINIX.Atlas.Platform.Aliasing
{
    /// <summary>
    /// Represents parameter aliase.
    /// </summary>
    public class Alias  
    {
        /// <summary>
        /// The XML serializer needs a public parameterless constructor; the list starts empty so a
        /// missing element gives no names.
        /// </summary>
        public Alias() // Used for Serialization of Preference Data
        {
            OriginalNames = new List<string>();
        }

        /// <summary>
        /// Gets or sets the aliasing mode.
        /// </summary>
        [XmlAttribute(AttributeName = "mode")]
        public AliasingMethod Mode { get; set; }

        /// <summary>
        /// Gets or sets the new name of alias.
        /// </summary>
        public string NewName { get; set; }

        /// <summary>
        /// Gets or sets the original names of aliased parameters.
        /// </summary>
        [XmlArrayItem(ElementName = "Name")]
        public List<string> OriginalNames { get; set; }
    }
}
