/*
 * Represents one selectable value within a filter group. A blank or whitespace name is replaced by
 * Resources.FilterUnspecifiedItemValue, both at construction and when comparing. As a result,
 * blank attribute values match the placeholder item. DisplayName is computed from the normalised
 * name only once, in the constructor.
 */
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Properties;

namespace RENVINIX.Atlas.Api.Filter
{
    public class FilterItem
    {
        public FilterItem(string name, string groupName)
        {
            GroupName = groupName;
            Name = KeyComparisonValue(name);
            DisplayName = Name.EscapeUnderscores();
        }
        #region Properties
        public string DisplayName { get; set; }

        public string GroupName { get; }

        public string Name { get; set; }

        public bool Selected { get; set; }
        #endregion

        #region Methods
        public bool MatchWith(string value)
        {
            // An exact, case-sensitive comparison after normalisation. For example, "" and "  "
            // both become the placeholder, so they match.
            return KeyComparisonValue(Name) == KeyComparisonValue(value);
        }

        public void Select()
        {
            Selected = true;
        }

        public void Unselect()
        {
            Selected = false;
        }
        #endregion

        #region Private Methods
        private static string KeyComparisonValue(string s)
        {
            return string.IsNullOrWhiteSpace(s) ? Resources.FilterUnspecifiedItemValue : s;
        }
        #endregion
    }
}
