namespace RENVINIX.Atlas.Api.Data
{
    /// <remarks>
    /// A simple object containing a value and the units used for that value.
    /// </remarks>
    public class QuantifiedValue : IQuantifiedValue
    {
        /// <summary>
        /// Immutable once constructed; units is free text and may be null.
        /// </summary>
        private readonly string units;
        private readonly double value;

        public QuantifiedValue(double value, string units)
        {
            this.value = value;
            this.units = units;
        }

        public string Units
        {
            get { return this.units; }
        }

        public double Value
        {
            get { return this.value; }
        }
    }
}
