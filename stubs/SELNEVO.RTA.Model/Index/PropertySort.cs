// Stands in for the outside library SELNEVO.RTA.Model.Index (PropertySort): working replacement.
namespace SELNEVO.RTA.Model.Index
{
    using System;

    /// <summary>Orders sessions by one property (names as in FilterCriterion).</summary>
    public sealed class PropertySort
    {
        private PropertySort(string property, bool descending)
        {
            this.Property = property ?? throw new ArgumentNullException(nameof(property));
            this.Descending = descending;
        }

        public string Property { get; }

        public bool Descending { get; }

        public static PropertySort Asc(string property) => new PropertySort(property, false);

        public static PropertySort Desc(string property) => new PropertySort(property, true);

        /// <summary>The sort as sent to the service: the property name, with a leading '-' when descending.</summary>
        public override string ToString() => this.Descending ? "-" + this.Property : this.Property;

        public static PropertySort Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                throw new ArgumentException("A sort needs a property name.", nameof(text));
            }

            return text[0] == '-' ? Desc(text.Substring(1)) : Asc(text);
        }
    }
}
