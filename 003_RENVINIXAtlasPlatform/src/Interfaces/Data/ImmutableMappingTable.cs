/*
 * Maps timestamps to values and values back to timestamps within one lap's samples, and places
 * them on an absolute scale that runs across laps. The constructor fixes the absolute value at lap
 * start in one of three ways: the lap continues from the previous lap's values, the lap has a
 * position jump or is the first lap, or the values reset at lap start. From the last two samples
 * it also extrapolates the absolute value at lap end. Inside the sampled range, both indexers
 * defer to TimeSeriesDataInterpolator. Between lap start and the first sample, and between the
 * last sample and lap end, they interpolate toward the lap bounds. The helper methods convert
 * between the table's values, values relative to the lap and absolute values.
 */
using System;
using System.Linq;
using RENVINIX.Atlas.Api;

namespace RENVINIX.Atlas.Platform.Interfaces.Data
{
    internal class ImmutableMappingTable : IImmutableMappingTable
    {
        /// <summary>
        /// These are the sample timestamps, which the interpolator binary-searches, so they must
        /// ascend; FirstTimestamp and LastTimestamp read the ends of this array and are 0 when it
        /// is empty.
        /// </summary>
        private readonly long[] keys;
        /// <summary>
        /// Zero means there is no following table: then lookups past the last sample clamp to
        /// LastValue or LastTimestamp instead of extrapolating.
        /// </summary>
        private readonly long nextTableFirstTimestamp;
        /// <summary>
        /// This is used in the constructor's lap-start interpolation; in the lookups, zero means
        /// there is no previous table.
        /// </summary>
        private readonly long previousTableLastTimestamp;
        /// <summary>
        /// These run parallel to keys; the value-to-timestamp lookup binary-searches them, so they
        /// must ascend for that lookup to be meaningful.
        /// </summary>
        private readonly double[] values;

        public ImmutableMappingTable(
            long[] timestamps,
            double[] values,
            double firstValue,
            double lastValue,
            double firstAbsoluteValue,
            double lastAbsoluteValue,
            double lastRawValue,
            double previousTableLastAbsoluteValue,
            long previousTableLastTimestamp,
            long nextTableFirstTimestamp,
            long secondToLastTimestamp,
            double secondToLastValue,
            long lapStartTime,
            long lapEndTime,
            bool lapValuesHasNotReset,
            bool isLapWithPositionJump,
            bool isFirstLapInSession)
        {
            this.LapValuesHasNotReset = lapValuesHasNotReset;
            this.IsLapWithPositionJump = isLapWithPositionJump;
            this.IsFirstLapInSession = isFirstLapInSession;
            this.FirstAbsoluteValue = firstAbsoluteValue;
            this.LastAbsoluteValue = lastAbsoluteValue;
            this.LastRawValue = lastRawValue;
            this.SecondToLastTimestamp = secondToLastTimestamp;
            this.SecondToLastValue = secondToLastValue;
            this.LapEndTime = lapEndTime;

            this.values = values;
            this.previousTableLastTimestamp = previousTableLastTimestamp;
            this.nextTableFirstTimestamp = nextTableFirstTimestamp;
            this.LapStartTime = lapStartTime;
            // The keys must be set before the branch below, because FirstTimestamp reads them.
            this.keys = timestamps;
            // The values carried on from the previous lap, so the absolute value at LapStartTime
            // is interpolated between the previous table's last absolute value and this table's
            // first; e.g. 100 at tick 0 and 120 at tick 200, with the lap starting at tick 50,
            // gives 105.
            if (lapValuesHasNotReset)
            {
                // rebase lap start absolute value
                var lapStartAbsoluteValue = firstAbsoluteValue;
                // When both absolute values are equal, nothing needs interpolating and the first
                // absolute value stands as the lap start.
                if (!ExtendedMath.Is(firstAbsoluteValue, previousTableLastAbsoluteValue))
                {
                    lapStartAbsoluteValue = ExtendedMath.Lerp(
                        previousTableLastAbsoluteValue,
                        firstAbsoluteValue,
                        (double)(lapStartTime - previousTableLastTimestamp) /
                        (FirstTimestamp - previousTableLastTimestamp));
                }

                this.LapStartAbsoluteValue = lapStartAbsoluteValue;

                this.FirstValue = firstValue;
                this.LastValue = lastValue;
            }
            else if (IsLapWithPositionJump || IsFirstLapInSession)
            {
                // With a position jump, or on the first lap, the first absolute value is taken as
                // the lap start itself.
                this.LapStartAbsoluteValue = firstAbsoluteValue;
                this.FirstValue = firstValue;
                this.LastValue = lastValue;
            }
            else
            {
                // The values reset at lap start, so FirstValue is the distance into the lap; e.g.
                // a first absolute value of 1050 with a first value of 50 puts the lap start at
                // 1000.
                this.LapStartAbsoluteValue = firstAbsoluteValue - firstValue;
                this.FirstValue = firstValue;
                this.LastValue = lastValue;
            }

            // Extrapolates past the last sample using the slope of the final two samples. Example:
            // the last change is 10 over 100 ticks and the lap ends 50 ticks later, which adds 5.
            // Equal last two timestamps give no slope, so nothing is extrapolated.
            var lastChange = LastValue - SecondToLastValue;
            this.LapEndAbsoluteValue = FirstAbsoluteValue + TotalChange +
                                      (LastTimestamp == SecondToLastTimestamp ? 0 :
                                      ExtendedMath.Lerp(0, lastChange, (LapEndTime - LastTimestamp) /
                                                                       (double)(LastTimestamp - SecondToLastTimestamp)));
        }

        #region IImmutableMappingTable Members

        /// <summary>
        /// This spans from the lap start to the extrapolated lap end, so it can exceed the change
        /// between the first and last samples.
        /// </summary>
        public double AbsoluteTotalChange => LapEndAbsoluteValue - LapStartAbsoluteValue;

        public double FirstAbsoluteValue { get; }

        /// <summary>
        /// This is the raw first array element, or 0 when the array is empty, whereas FirstValue is
        /// supplied by the constructor's caller.
        /// </summary>
        public double FirstSampleValue => values.FirstOrDefault();

        public long FirstTimestamp => keys.FirstOrDefault();

        public double FirstValue { get; }

        public bool IsLapWithPositionJump { get; }

        public bool IsFirstLapInSession { get; }

        public double LapEndAbsoluteValue { get; }

        public long LapEndTime { get; }

        public double LapStartAbsoluteValue { get; }

        public long LapStartTime { get; }

        internal bool LapValuesHasNotReset { get; }

        public double LastAbsoluteValue { get; }

        public double LastRawValue { get; }

        public long LastTimestamp => keys.LastOrDefault();

        public double LastValue { get; }

        public long SecondToLastTimestamp { get; }

        public double SecondToLastValue { get; }

        public double TotalChange => LastValue - FirstValue;

        /// <summary>
        /// The checks go in order: empty table, after the last sample, before the first sample
        /// within the lap, before the lap start, and then interpolation between samples.
        /// </summary>
        public double this[long timestamp]
        {
            get
            {
                if (!keys.Any())
                {
                    return 0;
                }

                if (timestamp > LastTimestamp)
                {
                    if (nextTableFirstTimestamp == 0)
                    {
                        return LastValue;
                    }

                    // This interpolates on the absolute scale toward the lap end and then shifts
                    // back to this table's values; e.g. last absolute 900 at tick 100 and lap end
                    // 1000 at tick 200 give 950 at tick 150, minus the
                    // first-absolute-to-first-value offset.
                    var absoluteAtTimestamp = ExtendedMath.Lerp(LastAbsoluteValue, LapEndAbsoluteValue,
                        (double)(timestamp - LastTimestamp) / (LapEndTime - LastTimestamp));

                    var absoluteOffset = FirstAbsoluteValue - FirstValue;
                    return absoluteAtTimestamp - absoluteOffset;
                }

                // This ramps linearly from the value at lap start up to FirstValue at the first
                // sample.
                if (timestamp < FirstTimestamp && timestamp >= LapStartTime)
                {
                    var lapStartValue = IsLapWithPositionJump ? FirstValue : 0;
                    if (LapValuesHasNotReset && previousTableLastTimestamp > 0)
                    {
                        lapStartValue = LapStartAbsoluteValue;
                    }

                    // With a first timestamp of 0, no ramp is computed; the start value is
                    // returned directly.
                    if (FirstTimestamp == 0)
                    {
                        return LapValuesHasNotReset ? FirstValue : lapStartValue;
                    }

                    var endValue = FirstValue;
                    var laterLapStartValue = LapValuesHasNotReset ? FirstValue : lapStartValue;
                    if (LapValuesHasNotReset && previousTableLastTimestamp > 0)
                    {
                        laterLapStartValue = GetLapStartValue();
                    }

                    return ExtendedMath.Lerp(laterLapStartValue, endValue,
                        (double)(timestamp - LapStartTime) / (FirstTimestamp - LapStartTime));
                }

                // Any time before the lap clamps to FirstValue.
                if (timestamp < LapStartTime)
                {
                    return FirstValue;
                }

                return TimeSeriesDataInterpolator.InterpolateTimestampToValue(keys, values, keys.Length, timestamp);
            }
        }

        /// <summary>
        /// This is the inverse lookup, with the same branch structure as the timestamp indexer, and
        /// it returns rounded ticks.
        /// </summary>
        public long this[double value]
        {
            get
            {
                // An empty table answers with the next table's first timestamp, which is 0 when
                // there is no next table.
                if (!values.Any())
                {
                    return nextTableFirstTimestamp;
                }

                // The value is moved onto the absolute scale by adding FirstAbsoluteValue minus
                // FirstValue, then placed as a fraction of the span from the last absolute value
                // to the lap end.
                if (value > LastValue)
                {
                    if (nextTableFirstTimestamp == 0)
                    {
                        return LastTimestamp;
                    }

                    // Interpolate from Last Timestamp to Lap End Time
                    var timestampAtValue = (long)Math.Round(
                        ExtendedMath.Lerp(
                            LastTimestamp,
                            LapEndTime,
                            (FirstAbsoluteValue + value - FirstValue - LastAbsoluteValue) /
                            (LapEndAbsoluteValue - LastAbsoluteValue)));

                    return timestampAtValue;
                }

                if (value < FirstValue)
                {
                    if (LapValuesHasNotReset && previousTableLastTimestamp == 0)
                    {
                        // There's no previous lap to interpolate to, directly return LapStartTimestamp.
                        return LapStartTime;
                    }

                    var endValue = FirstValue;
                    var lapStartValue = LapValuesHasNotReset ? GetLapStartValue() : 0;
                    var nominator = endValue - lapStartValue; // Lap Total Change
                    // A zero or negative span would divide badly, so the lookup falls back to
                    // LapStartTime.
                    if (nominator > 0)
                    {
                        var timestampAtValue = (long)Math.Round(
                            ExtendedMath.Lerp(
                                LapStartTime,
                                FirstTimestamp,
                                (value - lapStartValue) / nominator));

                        return timestampAtValue;
                    }

                    return LapStartTime;
                }

                return TimeSeriesDataInterpolator.InterpolateValueToTimestamp(keys, values, keys.Length, value);
            }
        }

        /// <summary>
        /// This adds the lap-start absolute value to the indexed value, first removing whatever
        /// part of the value was already counted at lap start in each case.
        /// </summary>
        public double GetAbsoluteValueAtTimestamp(long timestamp)
        {
            if (LapValuesHasNotReset)
            {
                // No property jump, need subtract the beginning jump
                var lastLapStartValue = GetLapStartValue();
                return this[timestamp] + LapStartAbsoluteValue - lastLapStartValue;
            }

            if (IsFirstLapInSession)
            {
                // The first lap, LapStartAbsoluteValue = FirstValue
                return this[timestamp];
            }

            if (IsLapWithPositionJump)
            {
                // has position jump, this.FirstValue is the new Absolute Value
                return this[timestamp] + LapStartAbsoluteValue - FirstValue;
            }

            return this[timestamp] + LapStartAbsoluteValue;
        }

        /// <summary>
        /// This is FirstValue moved back by the gap between the first absolute value and the lap
        /// start; e.g. first value 50, first absolute 1050 and lap start 1020 give 20.
        /// </summary>
        public double GetLapStartValue()
        {
            var offset = FirstAbsoluteValue - LapStartAbsoluteValue;
            return FirstValue - offset;
        }

        /// <summary>
        /// This subtracts the table's value at lap start, so the result is 0 at lap start whenever
        /// the lookup at LapStartTime returns that start value.
        /// </summary>
        public double GetRelativeValueIntoLap(long timestamp)
        {
            if (IsLapWithPositionJump)
            {
                // The table.FirstValue now relates to the LapStartTime
                return this[timestamp] - FirstValue;
            }

            if (LapValuesHasNotReset)
            {
                var lapStartValue = GetLapStartValue();
                return this[timestamp] - lapStartValue;
            }

            return this[timestamp];
        }

        /// <summary>
        /// This is the inverse of GetAbsoluteValueAtTimestamp: it takes an absolute axis value back
        /// to this table's value scale.
        /// </summary>
        public double GetRelativeValueIntoLap(double axisAbsoluteValue)
        {
            if (IsLapWithPositionJump)
            {
                return axisAbsoluteValue - LapStartAbsoluteValue + FirstValue;
            }

            if (LapValuesHasNotReset)
            {
                double lapStartValue = GetLapStartValue();
                return axisAbsoluteValue - LapStartAbsoluteValue + lapStartValue;
            }

            if (IsFirstLapInSession)
            {
                // For the first lap start, LapStartAbsoluteValue = FirstValue
                return axisAbsoluteValue;
            }

            return axisAbsoluteValue - LapStartAbsoluteValue;
        }

        #endregion
    }
}
