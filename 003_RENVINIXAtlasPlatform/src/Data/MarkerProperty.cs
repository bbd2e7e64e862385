using RENVINIX.Atlas.Api.Data;

namespace RENVINIX.Atlas.Platform.Data
{
    /// <summary>
    /// Plain data holder for a marker property; every value is kept as a string, including Value,
    /// whose Format and Unit travel alongside it.
    /// </summary>
    internal class MarkerProperty : IMarkerProperty
    {
        /// <summary>
        /// The property name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The property label.
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// The property value.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// The property format.
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// The property description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The property unit.
        /// </summary>
        public string Unit { get; set; }
    }
}
