/*
 * Maps one page element of the old workbook XML for XmlSerializer. Only the Title attribute is
 * bound by name; any other child element and any other attribute is kept as raw XmlElement and
 * XmlAttribute arrays for the import to read later.
 */
namespace RENVINIX.Atlas.Platform.Workbooks.Import {
    using System.Xml.Serialization;

    /// <summary>
    /// One page of an old-format workbook, as the Atlas9Workbook schema gives it: a title and
    /// display elements that the import reads as XML.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class Atlas9WorkbookPage {
        
        private System.Xml.XmlElement[] anyField;
        
        private string titleField;
        
        private System.Xml.XmlAttribute[] anyAttrField;
        
        /// <summary>
        /// Takes each child element of the page, whatever its name.
        /// </summary>
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any {
            get {
                return this.anyField;
            }
            set {
                this.anyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        /// <summary>
        /// Takes attributes other than Title, so they are still there when the page is written
        /// back.
        /// </summary>
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr {
            get {
                return this.anyAttrField;
            }
            set {
                this.anyAttrField = value;
            }
        }
    }
}
