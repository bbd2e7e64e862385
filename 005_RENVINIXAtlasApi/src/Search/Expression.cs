using Enumerable = System.Linq.Enumerable;

using System.Collections.Generic;
using System.ComponentModel;

namespace RENVINIX.Atlas.Api.Search
{
    /// <summary>
    /// Defines the search criteria from the UI.
    /// </summary>
    public class Expression
    {
        /// <summary>
        /// A reusable empty search expression.
        /// </summary>
        public static Expression Empty { get; } = new Expression();

        /// <summary>
        /// Creates a new instance of the Expression class.
        /// </summary>
        public Expression()
        {
        }

        /// <summary>
        /// Creates a new instance of the Expression class.
        /// </summary>
        /// <param name="terms"></param>
        public Expression(IEnumerable<Term> terms)
        {
            // Replaces the default empty sequence; a null argument would leave Terms null.
            Terms = terms;
        }

        /// <summary>
        /// This represents text in the search box.  It can be an empty string, a keyword, or a string
        /// with boolean AND/OR/NOT.
        /// </summary>
        public string? Keywords { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="Term"/> collection that use logical AND to find matching sessions.
        /// </summary>
        public IEnumerable<Term> Terms { get; set; } = Enumerable.Empty<Term>();

        /// <summary>
        /// Sort Direction.
        /// </summary>
        public ListSortDirection SortDirection { get; set; }

        /// <summary>
        /// Sort field.  Can be message identifier, or a field.
        /// </summary>
        public string? SortField { get; set; }
    }
}
