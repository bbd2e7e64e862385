/*
 * Turns a timestamp range into a generic-axis range through an IXAxisMappingInstance and keeps the
 * wrapped IAxis in step with it. UpdateRange must run first: it stores the timestamp range, asks
 * the mapping for the matching generic range, writes AxisRangeStart and AxisRangeEnd (which also
 * push to the IAxis) and raises one of two range events. The fraction, value and timestamp
 * conversions all read that stored state. GetAxisTicks builds ticks either lap by lap (mapped) or
 * at fixed intervals (unmapped). The unmapped path remembers its last ticks so that a new tick
 * near an old one keeps the old timestamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Sessions;
using SELNEVO.RTA.Model;

namespace RENVINIX.Atlas.Platform.AxisMapping
{
    internal class GenericAxisAdapter : IGenericAxisAdapter, IRangeConsumer
    {
        /// <summary>
        /// Upper bound on the unmapped tick count; a larger request yields no ticks at all.
        /// </summary>
        private const int MaxAxisTicks = 10000;
        private readonly IAxis genericAxis;
        private readonly IXAxisMappingInstance xAxisMappingInstance;
        private double axisRangeEnd;
        private double axisRangeStart;
        /// <summary>
        /// Ticks from the previous unmapped generation, replaced on each call; the mapped path
        /// neither reads nor updates them.
        /// </summary>
        private List<IAxisTick> oldAxisTickLocations;

        public GenericAxisAdapter(IAxis genericAxis, IXAxisMappingInstance xAxisMappingInstance)
        {
            this.genericAxis = genericAxis;
            this.xAxisMappingInstance = xAxisMappingInstance;

            oldAxisTickLocations = new List<IAxisTick>();
        }

        public event EventHandler PointChanged;

        public event EventHandler RangeAndLengthChanged;

        public event EventHandler RangeChanged;

        public double AxisRangeEnd
        {
            get => axisRangeEnd;

            // Writes through to genericAxis so that its range end always matches this adapter's.
            private set
            {
                axisRangeEnd = value;
                genericAxis.AxisRangeEnd = AxisRangeEnd;
            }
        }

        /// <summary>
        /// In generic axis units, and zero until UpdateRange sets a range, so the divisions that
        /// use it need a range in place first.
        /// </summary>
        public double AxisRangeLength => AxisRangeEnd - AxisRangeStart;

        public double AxisRangeStart
        {
            get => axisRangeStart;

            // Writes through to genericAxis in the same way as AxisRangeEnd.
            private set
            {
                axisRangeStart = value;
                genericAxis.AxisRangeStart = AxisRangeStart;
            }
        }

        public double CustomGridSize { get => genericAxis.CustomGridSize; set => genericAxis.CustomGridSize = value; }

        public double CustomGridSizeInAxisUnits => genericAxis.CustomGridSizeInAxisUnits;

        public long Point { get; private set; }

        public long RangeEnd { get; private set; }

        public long RangeLength => RangeEnd - RangeStart;

        public long RangeStart { get; private set; }

        public double ClampToNearestGridSize(double unitsPerGridCell)
        {
            return genericAxis.ClampToNearestGridSize(unitsPerGridCell);
        }

        public IQuantifiedValue ConvertValueToAppropriateViewingUnits(double value)
        {
            return new Api.Data.QuantifiedValue(genericAxis.ConvertValueToAppropriateViewingUnits(value), genericAxis.GetUnitOfMeasure(value));
        }

        public string FormatGridValue(double interval)
        {
            return genericAxis.FormatGridValue(interval);
        }

        /// <summary>
        /// Interprets the fraction against the timestamp range stored by the last UpdateRange.
        /// </summary>
        public long FractionOfAxisWidthToTimestamp(double fractionOfWidth)
        {
            return xAxisMappingInstance.TimeFromFractionOfRange(RangeStart, RangeEnd, fractionOfWidth);
        }

        public double FractionOfAxisWidthToValue(double fractionOfWidth)
        {
            return xAxisMappingInstance.ValueFromFractionOfRange(RangeStart, RangeEnd, fractionOfWidth);
        }

        public string GetAppropriateUnitOfMeasure(double value)
        {
            return genericAxis.GetUnitOfMeasure(value);
        }

        /// <summary>
        /// A zero or negative interval returns an empty array; no tick loop runs.
        /// </summary>
        public IAxisTick[] GetAxisTicks(double interval, double offset, int additionalOffscreenTicks)
        {
            if (interval <= 0)
            {
                return new IAxisTick[] { };
            }

            var result = xAxisMappingInstance.HasParameterInputs
                ? CreateMappedAxisTicks(interval, offset, additionalOffscreenTicks)
                : CreateUnmappedAxisTicks(interval, offset, additionalOffscreenTicks);
            return result.ToArray();
        }

        public long GetMinRangeAllowed()
        {
            return genericAxis.GetMinRangeAllowed();
        }

        public string GetValueCursorFormatString()
        {
            return genericAxis.GetValueCursorFormatString();
        }

        public string GetValueCursorPosition(long timestamp, short millisecondsFraction)
        {
            // Passes the value into the lap, the raw timestamp and the lap's start value together
            // to the axis formatter.
            return genericAxis.GetValueCursorPosition(GetValueIntoLapOf(timestamp), timestamp, xAxisMappingInstance.GetLapStartValue(timestamp), millisecondsFraction);
        }

        public double GetValueFromRelativeMovement(ICompositeSessionController compositeSession, long startTimestamp, long elapsedTime)
        {
            return xAxisMappingInstance.GetValueFromRelativeMovement(compositeSession, startTimestamp, elapsedTime);
        }

        public double GetValueIntoLapOf(long timestamp)
        {
            return xAxisMappingInstance.GetValueIntoLapOf(timestamp);
        }

        /// <summary>
        /// Measures the generic length from RangeStart to the timestamp and divides it by the axis
        /// length. Example: a length of 50 on an axis 200 long gives 0.25.
        /// </summary>
        public double TimestampToFractionOfAxisWidth(long timestamp)
        {
            var rangeStartToValue = xAxisMappingInstance.CalculateGenericRange(RangeStart, timestamp);
            return rangeStartToValue.Length / AxisRangeLength;
        }

        /// <summary>
        /// Example: AxisRangeStart 100, AxisRangeLength 200 and a fraction of 0.25 give 150.
        /// </summary>
        public double TimestampToValue(long timestamp)
        {
            var fractionOfRange = TimestampToFractionOfAxisWidth(timestamp);
            return AxisRangeStart + fractionOfRange * AxisRangeLength;
        }

        public void UpdatePoint(long dataPoint)
        {
            Point = dataPoint;
            OnPointChanged();
        }

        public void UpdateRange(long start, long end)
        {
            RangeStart = start;
            RangeEnd = end;

            var genericRange = xAxisMappingInstance.CalculateGenericRange(RangeStart, RangeEnd);

            // Reads the old axis length before the properties below overwrite it. A change of 0.01
            // or more counts as a length change: old 200, new 200.005 is not a length change, old
            // 200, new 210 is.
            var rangeChanged = Math.Abs(AxisRangeLength - (genericRange.End - genericRange.Start)) < 0.01 == false;
            AxisRangeStart = genericRange.Start;
            AxisRangeEnd = genericRange.End;
            
            // Exactly one event fires per update: RangeAndLengthChanged when the length moved,
            // otherwise RangeChanged.
            EventHandler eventHandler = rangeChanged ? RangeAndLengthChanged : RangeChanged;  
            eventHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Walks the lap ranges in order, each continuing from the axis position where the previous
        /// one ended. Algebraically mappedAxisUnitsPerPixel is 1/AxisRangeLength, and the start
        /// position is (offset − AxisRangeStart)/AxisRangeLength. Example: start 100, length 200
        /// and offset 0 give a start position of −0.5.
        /// </summary>
        private List<IAxisTick> CreateMappedAxisTicks(double interval, double offset, int additionalOffscreenTicks)
        {
            var genericRanges = xAxisMappingInstance.GetGenericRangesForLapsInRange(RangeStart, RangeEnd);

            var unmappedTimestampRange = genericRanges.Sum(range => range.Length);
            var mappedAxisUnitsPerUnmappedTimestampUnit = unmappedTimestampRange / AxisRangeLength;
            var mappedAxisUnitsPerPixel = mappedAxisUnitsPerUnmappedTimestampUnit / unmappedTimestampRange;
            var unmappedAxisUnitOffsetToPixels = offset * mappedAxisUnitsPerPixel;

            var axisPosition = -mappedAxisUnitsPerUnmappedTimestampUnit * (AxisRangeStart / unmappedTimestampRange) + unmappedAxisUnitOffsetToPixels;
            var axisTicks = new List<IAxisTick>();

            var numGenericRanges = genericRanges.Count();
            // Stops early once the running position reaches 1, past the right edge of the axis.
            for (int i = 0; i < numGenericRanges && axisPosition < 1; i++)
            {
                axisPosition = GenerateAxisTicksForGenericDataRange(genericRanges[i], axisPosition, interval, mappedAxisUnitsPerPixel, axisTicks, additionalOffscreenTicks);
            }

            return axisTicks;
        }

        private List<IAxisTick> CreateUnmappedAxisTicks(double interval, double offset, int additionalOffscreenTicks)
        {
            // One tick per interval across the range plus offscreen ticks on both sides. Example:
            // length 100, interval 10 and 2 offscreen ticks give (int)11 + 4 = 15.
            int tickCount = (int)(AxisRangeLength / interval + 1) + additionalOffscreenTicks * 2;
            if(tickCount <= 0 || tickCount > MaxAxisTicks)
            {
                return new List<IAxisTick>();
            }

            // Snaps the start to the nearest multiple of interval, using Math.Round's
            // round-half-to-even default, then adds offset and steps back by the offscreen ticks.
            // Example: start 23, interval 10, offset 0 and 2 offscreen ticks give 20, then 0.
            double value = Math.Round(AxisRangeStart / interval) * interval + offset;
            value -= interval * additionalOffscreenTicks;

            // Values outside these widened bounds are skipped, but value still advances, so later
            // ticks keep their spacing.
            double minValue = AxisRangeStart - interval * additionalOffscreenTicks;
            double maxValue = AxisRangeEnd + interval * additionalOffscreenTicks;

            var axisTicks = new List<IAxisTick>(tickCount);
            for (int i = 0; i < tickCount; i++)
            {
                if (value >= minValue && value <= maxValue)
                {
                    // 0 at AxisRangeStart and 1 at AxisRangeEnd; offscreen ticks fall below 0 or
                    // above 1.
                    double relativePosition = (value - AxisRangeStart) / AxisRangeLength;
                    // A nearby old tick supplies both the timestamp and the label text, so that
                    // tick keeps the same label between calls.
                    var oldTickLocation = GetOldAxisTickLocationIfCloseTo(value);
                    double tickTimestamp = oldTickLocation == null 
                        ? value 
                        : oldTickLocation.Timestamp;

                    axisTicks.Add(new AxisTick(relativePosition, tickTimestamp, genericAxis.FormatAxisValue(tickTimestamp)));
                }

                value += interval;
            }

            // Saved for the next call's proximity lookup.
            oldAxisTickLocations = axisTicks;
            return axisTicks;
        }

        /// <summary>
        /// Steps time from range.Start by interval and the axis position by interval ×
        /// rangeUnitsToAxisUnits. A tick is added only while the position lies within the widened
        /// window [−offscreen, 1 + offscreen], and the loop breaks once the position passes its
        /// right side. The returned position is where the next range begins.
        /// </summary>
        private double GenerateAxisTicksForGenericDataRange(IGenericDataRange range, double axisPosition, double interval, double rangeUnitsToAxisUnits, ICollection<IAxisTick> axisTicks, int additionalOffscreenTicks)
        {
            var time = range.Start;
            var unmappedTimestampOffset = interval * rangeUnitsToAxisUnits;
            var end = range.End + unmappedTimestampOffset * additionalOffscreenTicks;
            var offscreenOffset = unmappedTimestampOffset * additionalOffscreenTicks;
            var minAxisPosition = 0 - offscreenOffset;
            var maxAxisPosition = 1 + offscreenOffset;
            for(; time < end; time += interval)
            {
                if(axisPosition >= minAxisPosition)
                {
                    if(axisPosition > maxAxisPosition)
                    {
                       break;
                    }

                    var labelValue = genericAxis.FormatAxisValue(time);
                    axisTicks.Add(new AxisTick(axisPosition, time, labelValue));
                }
                axisPosition += unmappedTimestampOffset;
            }

            // When the loop ran to completion, time is at or past range.End, so this adds zero or
            // a negative amount. That pulls the position back to the range's true end before the
            // next range continues from it.
            if (axisPosition <= 1)
            {
                axisPosition += (range.End - time) * rangeUnitsToAxisUnits;
            }

            return axisPosition;
        }


        /// <summary>
        /// Returns the first old tick within GetMinRangeAllowed() of the value, or null if there is
        /// none.
        /// </summary>
        private IAxisTick GetOldAxisTickLocationIfCloseTo(double value)
        {
            return oldAxisTickLocations.FirstOrDefault(x => Math.Abs(x.Timestamp - value) < genericAxis.GetMinRangeAllowed());
        }

        private void OnPointChanged()
        {
            PointChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
