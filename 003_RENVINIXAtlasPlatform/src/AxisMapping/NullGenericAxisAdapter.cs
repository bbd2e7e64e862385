/*
 * Stands in for a generic axis adapter and does no work. Every property and conversion returns
 * zero or an empty string, the unit conversion returns 0 with an empty unit, and both update
 * methods discard their input. Point and the ranges therefore stay at zero, and nothing here
 * raises the declared events. Two members differ: GetMinRangeAllowed returns 1 and GetAxisTicks
 * returns one tick.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Platform.AxisMapping
{
    [ExcludeFromCodeCoverage]
    internal class NullGenericAxisAdapter : IGenericAxisAdapter, IRangeConsumer
    {
        public double AxisRangeEnd => 0;

        public double AxisRangeLength => 0;

        public double AxisRangeStart => 0;

        /// <summary>
        /// The setter discards the value, so reads stay 0.
        /// </summary>
        public double CustomGridSize { get => 0; set { } }

        public double CustomGridSizeInAxisUnits => 0;

        public long Point => 0;

        public long RangeEnd => 0;

        public long RangeLength => 0;

        public long RangeStart => 0;

        public double ClampToNearestGridSize(double unitsPerGridCell)
        {
            return 0;
        }

        public IQuantifiedValue ConvertValueToAppropriateViewingUnits(double value)
        {
            return new Api.Data.QuantifiedValue(0.0d, string.Empty);
        }

        public string FormatGridValue(double interval)
        {
            return string.Empty;
        }

        public long FractionOfAxisWidthToTimestamp(double fractionOfWidth)
        {
            return 0;
        }

        public double FractionOfAxisWidthToValue(double fractionOfWidth)
        {
            return 0;
        }

        public string GetAppropriateUnitOfMeasure(double value)
        {
            return string.Empty;
        }

        public IAxisTick[] GetAxisTicks(double interval, double offset, int additionalOffscreenTicks)
        {
            // Returns a single tick at position 0 with timestamp 0 and an empty label, not an
            // empty array.
            return new IAxisTick[] { new AxisTick(0, 0, string.Empty) };
        }

        public long GetMinRangeAllowed()
        {
            // The only member that returns a nonzero number.
            return 1;
        }

        public string GetValueCursorFormatString()
        {
            return string.Empty;
        }

        public string GetValueCursorPosition(long point, short millisecondsFraction)
        {
            return string.Empty;
        }

        public double GetValueFromRelativeMovement(ICompositeSessionController compositeSession, long startTimestamp, long elapsedTime)
        {
            return 0;
        }

        public double GetValueIntoLapOf(long timestamp)
        {
            return 0;
        }

        public double TimestampToFractionOfAxisWidth(long timestamp)
        {
            return 0;
        }

        public double TimestampToValue(long timestamp)
        {
            return 0;
        }

        public void UpdatePoint(long dataPoint)
        { }

        /// <summary>
        /// Ignores the range, so no range event fires and every range property stays 0.
        /// </summary>
        public void UpdateRange(long start, long end)
        { }

        /// <summary>
        /// Declared to satisfy the interfaces; nothing in this class raises either event.
        /// </summary>
        public event EventHandler RangeAndLengthChanged;

        public event EventHandler RangeChanged;
    }
}
