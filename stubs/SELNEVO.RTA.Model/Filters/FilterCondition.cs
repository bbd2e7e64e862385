// Stands in for the outside library SELNEVO.RTA.Model.Filters (FilterCondition): working replacement.
namespace SELNEVO.RTA.Model.Filters
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Newtonsoft.Json;

    /// <summary>A test on one property's value: it contains a text, or it is one of some values.</summary>
    public sealed class FilterCondition
    {
        public const string ContainsOperator = "contains";
        public const string InOperator = "in";

        [JsonConstructor]
        private FilterCondition(string @operator, IList<string> values)
        {
            this.Operator = @operator;
            this.Values = values ?? new List<string>();
        }

        public string Operator { get; }

        public IList<string> Values { get; }

        public static FilterCondition Contains(string text)
        {
            return new FilterCondition(ContainsOperator, new List<string> { text ?? throw new ArgumentNullException(nameof(text)) });
        }

        public static FilterCondition In(IEnumerable<string> values)
        {
            return new FilterCondition(InOperator, (values ?? throw new ArgumentNullException(nameof(values))).ToList());
        }
    }
}
