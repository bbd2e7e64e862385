/*
 * Converts filter settings from an older workbook's XML into filter model properties for a newer
 * workbook document. Per-display filter properties must be registered through
 * AddDisplayModelProperty before GetFilters is enumerated, because the iterator reads that
 * dictionary only when each item is produced. Each yielded item wraps a FilterConfiguration
 * element that holds one global Display entry with no display identifier, followed by Display
 * entries for the newer workbook's displays. The global entry takes its Group children from the
 * old workbook's global filter element. The per-display entries take their groups from the
 * registered properties. The configuration is then serialized to text and stored in a
 * ModelProperty whose current and original values are both typed xsd:string.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Workbooks.Import
{
    /// <summary>
    /// Holds the two workbooks and the registered display properties for one conversion, so one
    /// instance serves both the event and the error filter output.
    /// </summary>
    public class A9ToA10FilterDecoder
    {
        private const string GlobalEventFilters = "GlobalEventFilters";
        private const string GlobalErrorFilters = "GlobalErrorFilters";
        private const string FilterConfiguration = "FilterConfiguration";
        private const string EventFilters = "EventFilters";
        private const string ErrorFilters = "ErrorFilters";
        private const string Display = "Display";
        private const string SyncedToGlobal = "SyncedToGlobal";
        /// <summary>
        /// Written as the SyncedToGlobal attribute on every Display entry built here, global and
        /// per-display alike.
        /// </summary>
        private const string False = "False";
        private const string DisplayIdentifier = "DisplayIdentifier";
        private const string EmptyString = "";
        private const string Group = "Group";
        private const string Identity = "Identity";

        private readonly XElement a9Workbook;
        private readonly XDocument a10Workbook;

        /// <summary>
        /// Maps a display identity to every ModelProperty registered for it; GetLocalFilters reads
        /// each entry's PropertyName and CurrentValue children.
        /// </summary>
        private readonly Dictionary<string, List<XElement>> displayModelProperties;

        public A9ToA10FilterDecoder(XElement a9Workbook, XDocument a10Workbook)
        {
            this.a9Workbook = a9Workbook;
            this.a10Workbook = a10Workbook;

            this.displayModelProperties = new Dictionary<string, List<XElement>>();
        }

        /// <summary>
        /// Registering the same display twice appends to its list rather than replacing it, and
        /// duplicate properties are kept.
        /// </summary>
        public void AddDisplayModelProperty(string displayId, XElement modelProperty )
        {
            if (!this.displayModelProperties.ContainsKey(displayId))
            {
                this.displayModelProperties.Add(displayId, new List<XElement>());
            }

            this.displayModelProperties[displayId].Add( modelProperty );
        }

        /// <summary>
        /// Returns a FilterConfiguration that always holds exactly one Display entry; when the old
        /// workbook has no element of the given name, that entry is simply empty.
        /// </summary>
        private XElement GetGlobalFilters( string globalFilterType )
        {
            var filterConfiguration = new XElement(FilterConfiguration);
            // Descendants searches the whole old workbook, and only the first match is used.
            var globalFilter = this.a9Workbook.Descendants(globalFilterType).FirstOrDefault();
            var globalXml = new XElement(Display,
                                         new XAttribute(SyncedToGlobal, False),
                                         new XAttribute(DisplayIdentifier, EmptyString));


            if (globalFilter != null)
            {
                globalFilter.Elements(Group).ToList().ForEach(group => globalXml.Add(group));
            }

            filterConfiguration.Add(globalXml);
            return filterConfiguration;
        }

        /// <summary>
        /// Deferred iterator: event filters come first, then error filters, and each enumeration
        /// rebuilds both from the current state.
        /// </summary>
        public IEnumerable<XElement>GetFilters()
        {
            yield return this.GetFilters(GlobalEventFilters, EventFilters, "EventDisplay");
            yield return this.GetFilters(GlobalErrorFilters, ErrorFilters, "ErrorDisplay");
        }

        /// <summary>
        /// Appends the per-display entries after the global one, then serializes the whole
        /// configuration, because the model property stores it as text.
        /// </summary>
        private XElement GetFilters( string globalFilterKey, string filterType, string displayType )
        {
            var filterConfiguration = this.GetGlobalFilters(globalFilterKey);

            this.GetLocalFilters(filterType, displayType).ToList().ForEach(localFilter => filterConfiguration.Add(localFilter));

            return CreateFiltersModelProperty(filterConfiguration.ToString(), filterType);
        }

        /// <summary>
        /// Displays are found by an absolute path from the document root, and each one must have
        /// Identity and DisplayType children, or reading .Value throws a NullReferenceException.
        /// </summary>
        private IEnumerable<XElement> GetLocalFilters( string filterType, string localDisplayType )
        {
            List<XElement> displays = this.a10Workbook.XPathSelectElements("Workbook/Pages/Page/Displays/Display").ToList();

            foreach (var display in displays)
            {
                string displayId = display.XPathSelectElement( Identity ).Value;
                string displayType = display.XPathSelectElement("DisplayType").Value;

                XElement displayElement = new XElement(Display,
                                         new XAttribute(SyncedToGlobal, False),
                                         new XAttribute(DisplayIdentifier, displayId));


                // Once a display has registered properties, its display type is not checked: it is
                // yielded once for each property whose PropertyName equals filterType. The same
                // element gathers groups across those matches, and it yields nothing if none
                // match.
                if (this.displayModelProperties.ContainsKey(displayId))
                {
                    var eventFilters = this.displayModelProperties[displayId];

                    foreach (var eventFilter in eventFilters.Where(eventFilter => eventFilter.Element("PropertyName").Value == filterType))
                    {
                        // CurrentValue holds XML text, so XElement.Parse throws if it is not well
                        // formed.
                        XElement filterGroups = XElement.Parse(eventFilter.Element("CurrentValue").Value);

                        filterGroups.Elements(Group).ToList().ForEach(g =>displayElement.Add( g ));

                        yield return displayElement;
                    }
                }
                else
                {
                    // A display with no registered properties still gets an empty entry when its
                    // type matches, for example "EventDisplay" when building event filters.
                    if (displayType == localDisplayType)
                    {
                        yield return displayElement;
                    }
                }
            }
        }

        /// <summary>
        /// The same filter text fills both CurrentValueByType and OriginalValueByType, and
        /// IsApplied and IsEdited start as false.
        /// </summary>
        private static XElement CreateFiltersModelProperty( string filterString, string propertyName )
        {
            XNamespace xsi = XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance");

            var modelProperty = new XElement("ModelProperty");
            modelProperty.Add(new XElement("CurrentValue", filterString));

            var valueByType = new XElement("CurrentValueByType", filterString);
            valueByType.SetAttributeValue(xsi + "type", "xsd:string");
            modelProperty.Add(valueByType);

            modelProperty.Add(new XElement("IsApplied", false));
            modelProperty.Add(new XElement("IsEdited", false));

            valueByType = new XElement("OriginalValueByType", filterString);
            valueByType.SetAttributeValue(xsi + "type", "xsd:string");
            modelProperty.Add(valueByType);

            modelProperty.Add(new XElement("PropertyName", propertyName));

            return modelProperty;
        }
    }
}
