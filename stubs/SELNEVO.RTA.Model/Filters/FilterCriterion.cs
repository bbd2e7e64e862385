// Stands in for the outside library SELNEVO.RTA.Model.Filters (FilterCriterion): working replacement.
namespace SELNEVO.RTA.Model.Filters
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Newtonsoft.Json;

    /// <summary>
    /// A test on sessions: Where a property meets a condition, Match a property that has no
    /// value, Any of some criteria, or All of them. Property names are "identity", "identifier",
    /// "state", "timestamp", "startTimestamp", "endTimestamp", "type", "group", "version", or
    /// "details." and a detail's name.
    /// </summary>
    public sealed class FilterCriterion
    {
        public const string WhereKind = "where";
        public const string MatchKind = "match";
        public const string AnyKind = "any";
        public const string AllKind = "all";

        [JsonConstructor]
        private FilterCriterion(string kind, string property, FilterCondition condition, IList<FilterCriterion> criteria)
        {
            this.Kind = kind;
            this.Property = property;
            this.Condition = condition;
            this.Criteria = criteria ?? new List<FilterCriterion>();
        }

        public string Kind { get; }

        public string Property { get; }

        public FilterCondition Condition { get; }

        public IList<FilterCriterion> Criteria { get; }

        public static FilterCriterion Where(string property, FilterCondition condition)
        {
            return new FilterCriterion(WhereKind, property ?? throw new ArgumentNullException(nameof(property)),
                                       condition ?? throw new ArgumentNullException(nameof(condition)), null);
        }

        public static FilterCriterion Match(string property)
        {
            return new FilterCriterion(MatchKind, property ?? throw new ArgumentNullException(nameof(property)), null, null);
        }

        public static FilterCriterion Any(IEnumerable<FilterCriterion> criteria)
        {
            return new FilterCriterion(AnyKind, null, null, (criteria ?? throw new ArgumentNullException(nameof(criteria))).ToList());
        }

        public static FilterCriterion All(IEnumerable<FilterCriterion> criteria)
        {
            return new FilterCriterion(AllKind, null, null, (criteria ?? throw new ArgumentNullException(nameof(criteria))).ToList());
        }
    }
}
