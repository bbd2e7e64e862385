/*
 * Holds one axis tick: its Value, the Timestamp it was derived from and its display Label, all set
 * in the constructor and read-only afterwards.
 */
using RENVINIX.Atlas.Api.AxisMapping;

namespace RENVINIX.Atlas.Platform.AxisMapping
{
    internal class AxisTick : IAxisTick
    {
        public AxisTick(double value, double timestamp, string label)
        {
            this.Value = value;
            Label = label;
            Timestamp = timestamp;
        }

        public string Label { get; private set; }
        public double Timestamp { get; private set; }
        public double Value { get; private set; }
    }
}
