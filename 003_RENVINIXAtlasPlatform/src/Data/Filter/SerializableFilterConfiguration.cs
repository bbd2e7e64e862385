/*
 * Converts a map from display identifier to grouped-filter settings to and from XML. The root
 * element holds Display elements carrying DisplayIdentifier and SyncedToGlobal attributes; each
 * Display contains Group elements named by GroupName, and each Group lists FilterItem elements
 * carrying FilterName. FromSerializableInstance replaces Filters with the parsed content, and
 * ToSerializableInstance writes Filters back in the same shape.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace RENVINIX.Atlas.Platform.Data.Filter
{
    /// <summary>
    ///     "Dehydrated" view of <see cref="Interfaces.IFilterConfiguration"/> data for serialization purposes.
    /// </summary>
    internal class SerializableFilterConfiguration
    {
        private const string DisplayIdentifierAttribute = "DisplayIdentifier";
        private const string SyncedToGlobalAtttribute = "SyncedToGlobal";
        private const string FilterNameAttribute = "FilterName";
        private const string GroupNameAttribute = "GroupName";

        public Dictionary<string, GroupedFiltersConfigurationDto> Filters { get; set; }
        
        // Assumes parameter value from source controlled CriteriaSet.

        public void FromSerializableInstance(string serializedFilter)
        {
            // Filters is reset before the empty check, so null or empty input leaves an empty map
            // and drops the previous contents.
            Filters = new();

            if (string.IsNullOrEmpty(serializedFilter))
            {
                return;
            }

            // Malformed XML makes Parse throw; below, a missing attribute makes .Value throw
            // NullReferenceException, and a repeated display identifier or group name makes Add
            // throw ArgumentException.
            var filters = XElement.Parse(serializedFilter);

            foreach (var displayElement in filters.Elements())
            {
                // Only the exact text "True" counts as synced, which is what
                // ToSerializableInstance writes; "true" or any other value reads as false.
                var groupIdsToFilters = new GroupedFiltersConfigurationDto
                {
                    GroupIdsToFilters = new(),
                    SyncedToGlobal = displayElement.Attribute(SyncedToGlobalAtttribute).Value == "True"
                };

                if (displayElement.HasElements)
                {
                    foreach (var groupElement in displayElement.Elements())
                    {
                        var filterNames = new HashSet<string>();
                        if (groupElement.HasElements)
                        {
                            foreach (var filterElement in groupElement.Elements())
                            {
                                // A filter name repeated within one group collapses into a single
                                // HashSet entry.
                                filterNames.Add(filterElement.Attribute(FilterNameAttribute).Value);
                            }
                        }

                        groupIdsToFilters.GroupIdsToFilters.Add(
                            groupElement.Attribute(GroupNameAttribute).Value,
                            filterNames);
                    }
                }

                Filters.Add(displayElement.Attribute(DisplayIdentifierAttribute).Value, groupIdsToFilters);
            }
        }

        public string ToSerializableInstance()
        {
            var xml = new XElement("FilterConfiguration");

            // Filters must be assigned before this call, or the loop throws; a group with an empty
            // set still produces a Group element, which reads back as an empty set.
            foreach (var item in Filters)
            {
                var displayElement = new XElement("Display");
                displayElement.SetAttributeValue(DisplayIdentifierAttribute, item.Key);
                displayElement.SetAttributeValue(SyncedToGlobalAtttribute, item.Value.SyncedToGlobal ? "True" : "False");

                foreach (var element in item.Value.GroupIdsToFilters)
                {
                    var groupElement = new XElement("Group");
                    groupElement.SetAttributeValue(GroupNameAttribute, element.Key);

                    foreach (var filter in element.Value)
                    {
                        var filterElement = new XElement("FilterItem");
                        filterElement.SetAttributeValue(FilterNameAttribute, filter);
                        groupElement.Add(filterElement);
                    }

                    displayElement.Add(groupElement);
                }

                xml.Add(displayElement);
            }

            return xml.ToString();
        }
    }
}
