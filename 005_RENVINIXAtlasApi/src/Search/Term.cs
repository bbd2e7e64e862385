using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Search
{
    /// <summary>
    /// Defines a search term for search against a specific grouping.
    /// </summary>
    public class Term
    {
        /// <summary>
        /// Different terms are combined with AND, while the values inside one term are combined
        /// with OR.
        /// </summary>
        public string? GroupName;

        /// <summary>
        /// Multiple values to be evaluated with logical OR
        /// </summary>
        public List<string>? Values;

        /// <summary>
        /// Create a new search term with no items.
        /// </summary>
        public Term()
        {
        }

        /// <summary>
        /// Create a term from a collection of items.
        /// </summary>
        /// <param name="groupName">FriendlyName or property name of the item being tested.</param>
        /// <param name="items">Unique collection of item values to be OR'd together.</param>
        public Term(string groupName, IEnumerable<string> items)
        {
            GroupName = groupName;
            // Copies the items so that later changes to the source collection do not affect the
            // term.
            Values = new List<string>(items);
        }
    }
}
