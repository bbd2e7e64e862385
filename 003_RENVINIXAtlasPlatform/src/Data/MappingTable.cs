namespace RENVINIX.Atlas.Platform.Data
{
    using System;
    using System.Linq;
    using System.Threading;
    using Api.AxisMapping;
    using Api.Core.Data;
    using Api.Diagnostics;
    using Interfaces.Data;

    /// <summary>
    /// Maps a lap's time range onto x-axis timestamps and values, loaded lazily through
    /// UpdateMappingsIfNecessary and guarded by a recursive reader/writer lock.
    /// </summary>
    internal sealed class MappingTable : IMappingTable
    {
        /// <summary>
        ///     The empty keys used before the table receives data.
        /// </summary>
        private static readonly long[] EmptyKeys = new long[0];

        /// <summary>
        ///     The empty values used before the table receives data.
        /// </summary>
        private static readonly double[] EmptyValues = new double[0];

        /// <summary>
        ///     The <see cref="ILogger" /> for this class.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        ///     A <see cref="ReaderWriterLockSlim" /> object to lock whenever the table will be updated.
        /// </summary>
        private readonly ReaderWriterLockSlim tableUpdateLock =
            new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        /// <summary>
        ///     The last timestamp in the table
        /// </summary>
        private long endTime;

        /// <summary>
        ///     The first value of the first table at the same point in the X-Axis.
        /// </summary>
        private double firstAbsoluteValue;

        /// <summary>
        ///     The first value in this table.
        /// </summary>
        private double firstValue;

        /// <summary>
        ///     The keys for this table.
        /// </summary>
        private long[] keys = EmptyKeys;

        /// <summary>
        ///     The last value in the table
        /// </summary>
        private double lastValue;

        /// <summary>
        ///     Specifies where the lap ends.
        /// </summary>
        private long lapEndTime;

        /// <summary>
        ///     Specifies where the lap starts.
        /// </summary>
        private long lapStartTime;

        /// <summary>
        ///     The last value of the first table, corresponding to the same point in the X-Axis.
        /// </summary>
        private double lastAbsoluteValue;

        /// <summary>
        ///     The first timestamp of the next table, used for fill-between graphs.
        /// </summary>
        private long nextTableFirstTimestamp;

        /// <summary>
        ///     The first value of the next table, used for fill-between graphs.
        /// </summary>
        private double nextTableFirstValue;

        /// <summary>
        ///     The values for the <see cref="keys" /> in this table.
        /// </summary>
        private double[] values = EmptyValues;

        /// <summary>
        ///     The volatile value of whether the mapping table requires update.
        /// </summary>
        private volatile bool requiresUpdate;

        /// <summary>
        ///     The first timestamp of the data in the table
        /// </summary>
        private long startTime;

        /// <summary>
        ///     The <see cref="TimeRange" /> of the last request this table had.
        /// </summary>
        private TimeRange timeRangeOfPreviousRequest;

        /// <summary>
        ///     Initializes a new instance of the <see cref="MappingTable" /> class.
        /// </summary>
        /// <param name="lapStart">The lap start.</param>
        /// <param name="lapEnd">The lap end.</param>
        /// <param name="logger">The logger.</param>
        public MappingTable(long lapStart, long lapEnd, ILogger logger)
        {
            this.logger = logger;
            // Starts as an inverted range (start above end) so it can never equal a real lap
            // range.
            timeRangeOfPreviousRequest = new TimeRange(long.MaxValue, long.MinValue);
            lapStartTime = lapStart;
            // The lap end is clamped so it is never before the lap start; for example a start of
            // 500 and an end of 300 gives an end of 500.
            lapEndTime = Math.Max(lapStart, lapEnd);
            // A new table has no keys yet, so the first update request must fetch them.
            requiresUpdate = true;
        }

        #region IMappingTable Members

        public long EndTime
        {
            get
            {
                try
                {
                    tableUpdateLock.EnterReadLock();
                    return endTime;
                }
                finally
                {
                    tableUpdateLock.ExitReadLock();
                }
            }
        }

        /// <summary>
        /// Reads the array reference without the lock; a concurrent update swaps the whole array,
        /// so a reader sees either the old array or the new one.
        /// </summary>
        public bool HasData => keys.Length > 0;

        public long LapEndTime
        {
            get
            {
                try
                {
                    tableUpdateLock.EnterReadLock();
                    return lapEndTime;
                }
                finally
                {
                    tableUpdateLock.ExitReadLock();
                }
            }
        }

        public long LapStartTime
        {
            get
            {
                try
                {
                    tableUpdateLock.EnterReadLock();
                    return lapStartTime;
                }
                finally
                {
                    tableUpdateLock.ExitReadLock();
                }
            }
        }

        public long StartTime
        {
            get
            {
                try
                {
                    tableUpdateLock.EnterReadLock();
                    return startTime;
                }
                finally
                {
                    tableUpdateLock.ExitReadLock();
                }
            }
        }

        /// <summary>
        ///     Returns the immutable version of the MappingTable.
        /// </summary>
        /// <returns>
        ///     An instance of <see cref="ImmutableMappingTable" />.
        /// </returns>
        public ImmutableMappingTable AsImmutable()
        {
            try
            {
                tableUpdateLock.EnterReadLock();
                return new ImmutableMappingTable(keys,
                                                 values,
                                                 firstValue,
                                                 lastValue,
                                                 firstAbsoluteValue,
                                                 lastAbsoluteValue,
                                                 nextTableFirstValue,
                                                 nextTableFirstTimestamp);
            }
            finally
            {
                tableUpdateLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Written without taking the lock, so a concurrent AsImmutable can pair a new first value
        /// with an old last value.
        /// </summary>
        public void UpdateAbsoluteValues(double firstAbsolute, double lastAbsolute)
        {
            firstAbsoluteValue = firstAbsolute;
            lastAbsoluteValue = lastAbsolute;
        }

        /// <summary>
        ///     Updates the mappings if it is required to update.
        /// </summary>
        /// <param name="getXAxisMappingOutputOverRange">
        ///     The get X axis mapping output over a range with start and end.
        /// </param>
        /// <param name="isUpdated">Whether if the mapping was successfully updated or not.</param>
        /// <returns>True if the mapping was updated successfully, otherwise false.</returns>
        public bool UpdateMappingsIfNecessary(Func<long, long, XAxisMappingOutputResult> getXAxisMappingOutputOverRange,
                                              out bool isUpdated)
        {
            // The out flag is true only when fresh non-empty data was stored; a true return alone
            // can also mean nothing needed updating.
            isUpdated = false;

            // Early return, avoid getting lock if another request is not required.
            if (!requiresUpdate)
            {
                return true;
            }

            try
            {
                // Checked a second time under the write lock because another caller may have
                // finished the update while this one waited.
                tableUpdateLock.EnterWriteLock();

                // Update table only when it is really required as it was acquiring lock previously.
                if (!requiresUpdate)
                {
                    return true;
                }

                var result = getXAxisMappingOutputOverRange(lapStartTime, lapEndTime);
                if (result.Code != XAxisMappingOutputErrorCode.NoError)
                {
                    // On an error the flag stays set, so the next call retries the fetch with the
                    // same range.
                    return false;
                }

                keys = result.Output.Timestamps;
                values = result.Output.Values;

                if (result.Output.Timestamps.Length != 0)
                {
                    isUpdated = true;
                }

                // Both assignments read the new keys and values, so they must run after the arrays
                // are replaced.
                AssignStartTimeAndValue();
                AssignEndTimeAndValue();

                requiresUpdate = false;
                // Recording the fetched range lets later range updates tell whether the lap
                // actually moved.
                timeRangeOfPreviousRequest = new TimeRange(lapStartTime, lapEndTime);
            }
            finally
            {
                tableUpdateLock.ExitWriteLock();
            }

            return true;
        }

        public void UpdateNextTableInfo(double nextTabFirstValue, long nextTabFirstTimestamp)
        {
            nextTableFirstValue = nextTabFirstValue;
            nextTableFirstTimestamp = nextTabFirstTimestamp;
        }

        public void UpdateTimeRange(long newStartTime, long newEndTime)
        {
            try
            {
                tableUpdateLock.EnterWriteLock();
                // Start is updated before end so that the end is clamped against the new start.
                UpdateLapStartTime(newStartTime);
                UpdateLapEndTime(newEndTime);
            }
            finally
            {
                tableUpdateLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// The comparison uses the clamped new end value, so requiresUpdate is driven by this
        /// assignment.
        /// </summary>
        public void UpdateLapEndTime(long newEndTime)
        {
            if (Math.Max(lapStartTime, newEndTime) != timeRangeOfPreviousRequest.End)
            {
                requiresUpdate = true;
            }

            // Clamped so the end is never before the start; for example a start of 1000 and a new
            // end of 900 gives 1000.
            lapEndTime = Math.Max(lapStartTime, newEndTime);
        }

        public void UpdateLapStartTime(long newStartTime)
        {
            if (newStartTime != timeRangeOfPreviousRequest.Start)
            {
                requiresUpdate = true;
            }

            // Unlike the end, the start is not clamped, so a start later than the current end is
            // kept as given.
            lapStartTime = newStartTime;
        }

        #endregion

        /// <summary>
        ///     Assigns the end time and related values.
        /// </summary>
        private void AssignEndTimeAndValue()
        {
            endTime = lapEndTime;
            lastValue = values.LastOrDefault();

            // Note: Not able to use IndexOf here to improve the speed as the length of the array could be too big.
            var count = keys.Length;
            // Scans backwards for the last key not after the lap end; for example keys 10, 20, 30
            // with a lap end of 25 give endTime 20.
            for (var i = count - 1; i >= 0; i--)
            {
                var key = keys[i];
                if (key > lapEndTime)
                {
                    continue;
                }

                endTime = key;
                lastValue = values[i];

                return;
            }
        }

        /// <summary>
        ///     Assigns the start time and related values.
        /// </summary>
        private void AssignStartTimeAndValue()
        {
            startTime = lapStartTime;
            firstValue = values.FirstOrDefault();

            // Note: Not able to use IndexOf here to improve the speed as the length of the array could be too big.
            var count = keys.Length;
            // Scans forwards for the first key not before the lap start; for example keys 10, 20,
            // 30 with a lap start of 15 give startTime 20.
            for (var i = 0; i < count; i++)
            {
                var key = keys[i];
                if (key < lapStartTime)
                {
                    continue;
                }

                startTime = key;
                firstValue = values[i];

                return;
            }
        }
    }
}
