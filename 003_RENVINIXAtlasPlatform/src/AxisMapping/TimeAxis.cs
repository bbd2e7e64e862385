/*
 * Maps time values, in the units produced by the ToNanoseconds extension, onto a chart axis. It
 * turns a fraction of the axis width into a time, picks a tick spacing from a fixed ladder of grid
 * sizes, and formats axis, grid and cursor labels. Callers set AxisRangeStart and AxisRangeEnd
 * first, because FractionOfWidthToValue and the label format chosen by ValueFormat both read the
 * current range length. The label-format table comes from the provider's XAxisTimeFormatValues and
 * is read once, in the constructor.
 */
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace RENVINIX.Atlas.Platform.AxisMapping
{
    internal class TimeAxis : IAxis
    {
        private const long MinTimeRangeAllowed = 5000;
        private readonly ITimeFormatProvider timeFormatProvider;
        /// <summary>
        /// Candidate tick spacings, ordered from largest to smallest; ClampToNearestGridSize relies
        /// on this descending order to return the largest one below the requested spacing.
        /// </summary>
        private readonly List<long> gridSizes;

        public double AxisRangeEnd { get; set; }

        public double AxisRangeLength => AxisRangeEnd - AxisRangeStart;

        public double AxisRangeStart { get; set; }

        public double CustomGridSize { get; set; }

        /// <summary>
        /// CustomGridSize is in seconds, so the default of 1 set in the constructor becomes one
        /// second in axis units.
        /// </summary>
        public double CustomGridSizeInAxisUnits => TimeSpan.FromSeconds(CustomGridSize).ToNanoseconds();

        public ValueFormat ValueFormat => GetTimeFormat();

        private readonly ReadOnlyDictionary<long, ValueFormat> axisTextFormatValues;

        public TimeAxis(ITimeFormatProvider timeFormatProvider)
        {
            this.timeFormatProvider = timeFormatProvider;
            axisTextFormatValues = timeFormatProvider.XAxisTimeFormatValues;

            gridSizes = new List<long> {
                TimeSpan.FromMinutes(5).ToNanoseconds(),
                TimeSpan.FromMinutes(2).ToNanoseconds(),
                TimeSpan.FromMinutes(1).ToNanoseconds(),
                TimeSpan.FromSeconds(30).ToNanoseconds(),
                TimeSpan.FromSeconds(20).ToNanoseconds(),
                TimeSpan.FromSeconds(10).ToNanoseconds(),
                TimeSpan.FromSeconds(5).ToNanoseconds(),
                TimeSpan.FromSeconds(2).ToNanoseconds(),
                TimeSpan.FromSeconds(1).ToNanoseconds(),
                TimeSpan.FromMilliseconds(500).ToNanoseconds(),
                TimeSpan.FromMilliseconds(200).ToNanoseconds(),
                TimeSpan.FromMilliseconds(100).ToNanoseconds(),
                TimeSpan.FromMilliseconds(50).ToNanoseconds(),
                TimeSpan.FromMilliseconds(20).ToNanoseconds(),
                TimeSpan.FromMilliseconds(10).ToNanoseconds(),
                TimeSpan.FromMilliseconds(5).ToNanoseconds()
            };

            this.CustomGridSize = 1;
        }

        /// <summary>
        /// Returns the largest grid size strictly smaller than the request, or the smallest entry
        /// (5 ms) when none is smaller. For a spacing worth 1.5 s, the minute and multi-second
        /// entries are skipped and 1 s is returned; an exact 1 s request returns 500 ms, because
        /// the comparison is strict.
        /// </summary>
        public double ClampToNearestGridSize(double nanosecondsPerTick)
        {
            long chosenGridSize = this.gridSizes.Last();


            foreach (long timeSpan in this.gridSizes.Where(timeSpan => timeSpan < nanosecondsPerTick))
            {
                chosenGridSize = timeSpan;
                break;
            }

            return chosenGridSize;
        }

        public double ConvertValueToAppropriateViewingUnits(double value)
        {
            // Dividing by one billion turns axis units into seconds.
            return value / 1000000000;
        }

        public string FormatAxisValue(double value)
        {
            // The number of fractional digits follows ValueFormat, so it changes with the current
            // range length.
            return ((long)value).ToTimeString((short)this.ValueFormat.MillisecondsFraction);
        }

        public string FormatGridValue(double value)
        {
            // Values of at least one second are written in seconds and shorter ones in
            // milliseconds, in invariant culture. GetUnitOfMeasure uses the same threshold, so the
            // number and its unit label agree; a 500 ms grid gives 500 with ms.
            return ((value / 1000000000) >= 1) ? ((long)value).ToTimeSpan().TotalSeconds.ToString(CultureInfo.InvariantCulture) : ((long)value).ToTimeSpan().TotalMilliseconds.ToString(CultureInfo.InvariantCulture);
        }

        public double FractionOfWidthToValue(double fractionOfWidth)
        {
            // Linear interpolation over the current range: with a range from 0 to 10 s, a fraction
            // of 0.25 gives 2.5 s, and fractions outside 0 to 1 extrapolate past the ends.
            return (this.AxisRangeLength * fractionOfWidth) + this.AxisRangeStart;
        }

        public string GetUnitOfMeasure(double value)
        {
            return ((value / 1000000000) >= 1) ? "s" : "ms";
        }
        public long GetMinRangeAllowed()
        {
            return MinTimeRangeAllowed;
        }
        public string GetValueCursorFormatString()
        {
            return String.Empty;
        }

        public string GetValueCursorPosition(double value, long timestamp, long rangeStart, short millisecondsFraction)
        {
            // Only the value is formatted; timestamp and rangeStart do not affect the result.
            return ((long)value).ToTimeString(millisecondsFraction);
        }

        /// <summary>
        /// Returns the first entry, in the dictionary's enumeration order, whose threshold the
        /// range length reaches, so larger thresholds must be enumerated first. With
        /// TimeFormatProvider's table, a 750 ms range skips the 1000 ms entry and gets
        /// HH:mm:ss.fff. A range shorter than every threshold falls back to the last entry, and an
        /// empty table makes Last() throw.
        /// </summary>
        private ValueFormat GetTimeFormat()
        {
            double AxisRangeLengthInNanoseconds = this.AxisRangeLength;
            foreach (var axisTextFormatValue in this.axisTextFormatValues)
            {
                if (AxisRangeLengthInNanoseconds >= axisTextFormatValue.Key)
                {
                    return axisTextFormatValue.Value;
                }
            }
            return this.axisTextFormatValues.Last().Value;
        }
    }
}
