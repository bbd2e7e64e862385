/*
 * Keeps, for each composite session, an array of lap-based mapping tables that convert between
 * timestamps and x-axis values. Each lap gets one table, and time after the last lap may get a
 * tail table. A session with no laps gets a single table covering the whole session. The store is
 * keyed by session instance identifier and guarded by one reader-writer lock: queries take the
 * read lock to fetch tables, call EnsureUpToDate and pick the tables covering a range, while
 * rebuilds, backfill checks and cache drops take the write lock. Session load, parameter change,
 * removal and axis configuration events add, rebuild or drop entries. While any session is live, a
 * 100 ms timer reruns the rebuild and a 10 s timer flags tables whose data edges drift from their
 * lap bounds.
 */
namespace RENVINIX.Atlas.Platform.Data.AxisMapping
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    using SELNEVO.Core;

    using Api;
    using Api.AxisMapping;
    using Api.Core.Diagnostics;
    using Api.Core.Sessions;
    using Api.Core.System;
    using Api.Data;
    using Api.Data.Sessions;
    using Api.Extensions;
    using Api.Timers;
    using ITimer = Api.Timers.ITimer;

    using Interfaces.Data;
    using OutputOverRange;

    internal sealed class LapBasedMappingTables : DisposableBase, IMappingTables
    {
        /// <summary>
        /// Ten ticks a second: 1.0 / 10 gives 0.1 s, so the update timer created in the constructor
        /// fires every 100 ms while it is enabled.
        /// </summary>
        private const long TimerIntervalHz = 10; // 10Hz, a timer tick every 100msec
        /// <summary>
        /// Both timer handlers match this prefix with an ordinal comparison against
        /// InvalidOperationException messages. Only exceptions whose message starts with it are
        /// logged and swallowed; every other InvalidOperationException is rethrown.
        /// </summary>
        private const string RemoteLiveSessionExceptionSignature = "Remote repository:";

        /// <summary>
        /// Ten-second timer that looks for backfill drift in stored tables. Its Enabled value is
        /// also passed as the third argument to EnsureUpToDate by the query methods, so those
        /// checks see whether the live-session timers are running.
        /// </summary>
        private readonly ITimer backfillUpdateTimer;
        private readonly ICompositeSessionContainerController compositeSessionContainerController;
        private readonly ILogger logger;
        /// <summary>
        /// Maps a composite session instance identifier to MappingTableInfo, whose Tables array
        /// holds the tables in lap order. Entries start as an empty array via TryAdd, are replaced
        /// whole by TryUpdate after a rebuild, and are removed by DropCache.
        /// </summary>
        private readonly ILapBasedMappingTablesInfoStore mappingTablesStore;
        /// <summary>
        /// Created with the default constructor, so recursion is not allowed: code holding this
        /// lock must not call a public method here that enters it again. Read sections fetch tables
        /// and call EnsureUpToDate. Write sections rebuild, force refreshes or remove entries.
        /// </summary>
        private readonly ReaderWriterLockSlim mappingTablesLock = new ReaderWriterLockSlim();
        private readonly ITimestampService timestampService;
        /// <summary>
        /// Drives UpdateMappingTables for every session on each tick; it is switched on and off
        /// together with the backfill timer.
        /// </summary>
        private readonly ITimer updateTimer;
        private readonly IXAxisMappingAdapter xAxisMapping;
        private readonly AxisMappingOutputOverRangeFuncService axisMappingOutputOverRangeFuncService;
        /// <summary>
        /// The update service is built over the same store and the output-over-range service, and
        /// every query asks it whether a session's tables are current before using them.
        /// </summary>
        private readonly LapBaseMappingTableUpdateService mappingTableUpdateService;

        public LapBasedMappingTables(IXAxisMappingAdapter xAxisMapping,
                                     ICompositeSessionContainerController compositeSessionContainerController,
                                     ITimestampService timestampService,
                                     ITimerFactory timerfactory,
                                     ILogger logger, 
                                     ILapBasedMappingTablesInfoStoreFactory mappingTablesStoreFactory,
                                     IAxisMappingOutputOverRangeFuncFactory funcFactory,
                                     IAxisMappingOutputOverRangeFuncStore funcStore)
        {
            this.timestampService = timestampService;
            this.logger = logger;
            this.xAxisMapping = xAxisMapping;
            this.compositeSessionContainerController = compositeSessionContainerController;

            // Each instance gets its own store from the factory, so sessions set up here are
            // invisible to other instances.
            this.mappingTablesStore = mappingTablesStoreFactory.Create();
            axisMappingOutputOverRangeFuncService = new AxisMappingOutputOverRangeFuncService(compositeSessionContainerController, xAxisMapping, funcFactory, funcStore, logger);
            mappingTableUpdateService = new LapBaseMappingTableUpdateService(axisMappingOutputOverRangeFuncService, mappingTablesStore);

            // Periods are given in nanoseconds through ToNanoseconds. Neither timer's Enabled flag
            // is set here; SetupForAllSessions sets both at the end of the constructor, depending
            // on whether any session is live.
            updateTimer = timerfactory.Create(TimeSpan.FromSeconds(1.0 / TimerIntervalHz).ToNanoseconds(), false);
            backfillUpdateTimer = timerfactory.Create(TimeSpan.FromSeconds(10).ToNanoseconds(), false);

            // Handlers are attached before SetupForAllSessions runs, so sessions loaded afterwards
            // are picked up through HandleCompositeSessionLoaded. The same handlers are detached
            // in OnDisposeManagedResources.
            this.xAxisMapping.ConfigurationChanged += OnXAxisMappingConfigurationChanged;

            this.compositeSessionContainerController.ParametersChanged += HandleCompositeSessionParametersChanged;
            this.compositeSessionContainerController.CompositeSessionRemoving += HandleCompositeSessionRemoving;
            this.compositeSessionContainerController.CompositeSessionLoaded += HandleCompositeSessionLoaded;

            updateTimer.Elapsed += OnTimerElapsed;
            backfillUpdateTimer.Elapsed += OnBackfillUpdateTimerElapsed;

            // Seeds an empty entry for each session already present, hooks their state changes,
            // sets both timers and builds the first tables.
            SetupForAllSessions();
        }

        #region events

        /// <inheritdoc/>
        public event EventHandler MappingSetupComplete;

        #endregion

        #region public methods

        /// <inheritdoc />
        public IGenericDataRange CalculateGenericRange(ICompositeSessionController compositeSession,
                                                       long rangeStart,
                                                       long rangeEnd)
        {
            // An invalid range returns an empty 0..0 range before the lock is taken.
            // TryValidateTimeRange also yields the range used by all later lookups in place of the
            // raw arguments.
            if (!compositeSession.TryValidateTimeRange(rangeStart, rangeEnd, out var range))
            {
                return new GenericDataRange(0, 0);
            }

            IMappingTable[] mappingTables;
            try
            {
                mappingTablesLock.EnterReadLock();

                // A session that has no entry, because it is not set up yet or was already
                // removed, gives the empty range.
                if (!this.mappingTablesStore.TryGetValue(compositeSession.InstanceIdentifier, out var info))
                {
                    return new GenericDataRange(0, 0);
                }

                var allTables = info.Tables;
                // Empty tables or a failed EnsureUpToDate both give 0..0, so callers never see a
                // range built from stale tables.
                if (info.Length == 0 || !this.mappingTableUpdateService.EnsureUpToDate(info, compositeSession, backfillUpdateTimer.Enabled))
                {
                    return new GenericDataRange(0, 0);
                }

                // Only the tables covering the validated range are kept, chosen with the session's
                // current state. The generic range is then computed from that subset after the
                // read lock is released.
                mappingTables = allTables.GetMappingTablesCoveringTimeRange(range.Start, range.End, compositeSession.State);
            }
            finally
            {
                mappingTablesLock.ExitReadLock();
            }

            return mappingTables.CalculateGenericRange(range.Start, range.End);
        }

        /// <inheritdoc />
        public IGenericDataRange CalculateGenericRange(long rangeStart, 
                                                       long rangeEnd)
        {
            // Uses the primary composite session. When there is none, the result is the same empty
            // 0..0 range as for a missing entry.
            var compositeSession = compositeSessionContainerController.PrimaryCompositeSession;

            if (compositeSession != null)
            {
                return CalculateGenericRange(compositeSession, rangeStart, rangeEnd);
            }

            return new GenericDataRange(0, 0);
        }

        /// <inheritdoc />
        public long CalculateTimeFromValue(ICompositeSessionController compositeSession, 
                                           long lastStartTime, 
                                           PanningDirection direction,
                                           double relativeMovement)
        {
            // Converts a pan into a timestamp. The absolute axis value at lastStartTime is found,
            // relativeMovement is added or subtracted according to direction, and the shifted
            // value is mapped back to a time. Any failure along the way returns 0.
            int curTable;
            IMappingTable[] mappingTables;
            double axisAbsoluteValue;

            try
            {
                mappingTablesLock.EnterReadLock();

                if (!this.mappingTablesStore.TryGetValue(compositeSession.InstanceIdentifier, out var info))
                {
                    return 0;
                }

                mappingTables = info.Tables;

                if (!this.mappingTableUpdateService.EnsureUpToDate(info, compositeSession, backfillUpdateTimer.Enabled))
                {
                    return 0;
                }

                // This index serves only the bounds check below. The later value lookup searches
                // the tables again from index 0.
                curTable = mappingTables.GetIndexOfMappingTableContainingTimestampUsingLapTimes(lastStartTime, 0);
            }
            finally
            {
                mappingTablesLock.ExitReadLock();
            }

            // For example, -1 when no table's lap times contain lastStartTime, or any index past
            // the end, returns 0 before any value is computed.
            if (StartingTableIsNegativeOrAtLeastTheSameAsMappingTablesLength(curTable, mappingTables))
            {
                return 0;
            }

            // curTable should be set to the index of the table into which the current center timestamp falls.
            var currentAbsoluteValue = InternalGetAbsoluteAxisValueIntoSessionAtTimestamp(mappingTables, lastStartTime);

            // Worked example: a current absolute value of 500 with a movement of 30 gives 470 for
            // Left and 530 for Right. Any other enum value throws here, after the read lock has
            // already been released.
            switch (direction)
            {
                case PanningDirection.Left:
                    {
                        // Panning left corresponds to a decrease in absolute value.
                        // We want to calculate the time from the new absolute value.
                        axisAbsoluteValue = currentAbsoluteValue - relativeMovement;

                        break;
                    }

                case PanningDirection.Right:
                    {
                        // Panning right corresponds to an increase in absolute value.
                        // We want to calculate the time from the new absolute value.
                        axisAbsoluteValue = currentAbsoluteValue + relativeMovement;

                        break;
                    }

                default:
                    {
                        throw new ArgumentOutOfRangeException(nameof(direction), direction, null);
                    }
            }

            // The shifted value may fall before the first lap or after the last one;
            // InternalGetTimeFromAbsoluteValue handles both ends.
            return InternalGetTimeFromAbsoluteValue(mappingTables, axisAbsoluteValue);
        }

        /// <inheritdoc />
        public long CalculateTimeFromValue(long lastStartTime,
                                           PanningDirection direction,
                                           double actualPosition)
        {
            var compositeSession = compositeSessionContainerController.PrimaryCompositeSession;

            if (compositeSession != null)
            {
                // The value passed as actualPosition becomes the relativeMovement argument of the
                // session overload.
                return CalculateTimeFromValue(compositeSession, lastStartTime, direction, actualPosition);
            }

            return 0;
        }

        /// <inheritdoc />
        public double GetAbsoluteAxisValueIntoSessionAtTimestamp(long timestamp)
        {
            // The primary session may be null; the overload checks for that itself and returns 0.
            return GetAbsoluteAxisValueIntoSessionAtTimestamp(compositeSessionContainerController.PrimaryCompositeSession, timestamp);
        }

        /// <inheritdoc />
        public double GetAbsoluteAxisValueIntoSessionAtTimestamp(ICompositeSessionController compositeSession, long timestamp)
        {
            try
            {
                mappingTablesLock.EnterReadLock();

                // The null check sits inside the try, after the read lock has been entered, so the
                // finally block's ExitReadLock always matches an entry.
                if (compositeSession == null || !this.mappingTablesStore.TryGetValue(compositeSession.InstanceIdentifier, out var info))
                {
                    return 0d;
                }

                var mappingTables = info.Tables;
                if (!this.mappingTableUpdateService.EnsureUpToDate(info, compositeSession, backfillUpdateTimer.Enabled))
                {
                    return 0d;
                }

                // Unlike most queries here, the value is computed while the read lock is still
                // held.
                return InternalGetAbsoluteAxisValueIntoSessionAtTimestamp(mappingTables, timestamp);
            }
            finally
            {
                mappingTablesLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Searches from index 0 for the table whose lap times contain the timestamp. A -1 result
        /// gives 0, so timestamps outside every lap read as axis value 0. Otherwise the value comes
        /// from that table's immutable view.
        /// </summary>
        private static double InternalGetAbsoluteAxisValueIntoSessionAtTimestamp(IMappingTable[] mappingTables, long timestamp)
        {
            var containingTable = mappingTables.GetIndexOfMappingTableContainingTimestampUsingLapTimes(timestamp, 0);
            if (containingTable == -1)
            {
                return 0;
            }

            return mappingTables[containingTable].AsImmutable().GetAbsoluteValueAtTimestamp(timestamp);
        }

        /// <inheritdoc />
        public IGenericDataRange[] GetGenericRangesForLapsInRange(ICompositeSessionController compositeSession,
                                                                  long rangeStart, 
                                                                  long rangeEnd)
        {
            // Returns one range per table covering the validated range. Every failure returns a
            // one-element array holding 0..0 rather than an empty array, so callers always receive
            // at least one entry.
            if (!compositeSession.TryValidateTimeRange(rangeStart, rangeEnd, out var range))
            {
                return new IGenericDataRange[] { new GenericDataRange(0, 0) };
            }

            IMappingTable[] mappingTables;
            try
            {
                mappingTablesLock.EnterReadLock();

                if (!mappingTablesStore.TryGetValue(compositeSession.InstanceIdentifier, out var info))
                {
                    return new IGenericDataRange[] { new GenericDataRange(0, 0) };
                }

                var allTables = info.Tables;

                if (allTables.Length == 0 || !mappingTableUpdateService.EnsureUpToDate(info, compositeSession, backfillUpdateTimer.Enabled))
                {
                    return new IGenericDataRange[] { new GenericDataRange(0, 0) };
                }

                mappingTables = allTables.GetMappingTablesCoveringTimeRange(range.Start, range.End, compositeSession.State);
            }
            finally
            {
                mappingTablesLock.ExitReadLock();
            }

            if (mappingTables.Length == 0)
            {
                return new IGenericDataRange[] { new GenericDataRange(0, 0) };
            }

            // Each range runs from the table's FirstValue to its LastValue. The start is clamped
            // at 0, so a table whose first value is -5 yields a range starting at 0.
            return mappingTables.Select(mappingTable =>
            {
                var immutableMappingTable = mappingTable.AsImmutable();

                return (IGenericDataRange)new GenericDataRange(Math.Max(0, immutableMappingTable.FirstValue), immutableMappingTable.LastValue);
            }).ToArray();
        }

        /// <inheritdoc />
        public IGenericDataRange[] GetGenericRangesForLapsInRange(long rangeStart, 
                                                                  long rangeEnd)
        {
            var compositeSession = compositeSessionContainerController.PrimaryCompositeSession;

            if (compositeSession == null)
            {
                return new IGenericDataRange[] { new GenericDataRange(0, 0) };
            }

            return GetGenericRangesForLapsInRange(compositeSession, rangeStart, rangeEnd);
        }

        /// <inheritdoc />
        public double GetLapLength(ICompositeSessionController compositeSession, long timestamp)
        {
            // Returns the AbsoluteTotalChange of the lap containing the timestamp. A missing
            // entry, a failed EnsureUpToDate or no containing table each give 0.
            int index;
            IMappingTable[] mappingTables;
            try
            {
                mappingTablesLock.EnterReadLock();

                if (!this.mappingTablesStore.TryGetValue(compositeSession.InstanceIdentifier, out var info))
                {
                    return 0;
                }

                mappingTables = info.Tables;
                if (!this.mappingTableUpdateService.EnsureUpToDate(info, compositeSession, backfillUpdateTimer.Enabled))
                {
                    return 0;
                }

                index = mappingTables.GetIndexOfMappingTableContainingTimestampUsingLapTimes(timestamp, 0);
            }
            finally
            {
                mappingTablesLock.ExitReadLock();
            }

            if (index >= 0)
            {
                return mappingTables[index].AsImmutable().AbsoluteTotalChange;
            }

            return 0;
        }

        /// <inheritdoc />
        public long GetLapStartValue(ICompositeSessionController compositeSession, 
                                     long timestamp)
        {
            int index;
            IMappingTable[] mappingTables;
            try
            {
                mappingTablesLock.EnterReadLock();

                if (!this.mappingTablesStore.TryGetValue(compositeSession.InstanceIdentifier, out var info))
                {
                    return 0;
                }

                mappingTables = info.Tables;

                if (!this.mappingTableUpdateService.EnsureUpToDate(info, compositeSession, backfillUpdateTimer.Enabled))
                {
                    return 0;
                }

                // Unlike the other lookups, this one uses
                // GetIndexOfMappingTableContainingTimestamp instead of the lap-times variant. The
                // result is the table's LapStartTime, a timestamp, not an axis value.
                index = mappingTables.GetIndexOfMappingTableContainingTimestamp(timestamp, 0);
            }
            finally
            {
                mappingTablesLock.ExitReadLock();
            }

            if (index >= 0)
            {
                return mappingTables[index].LapStartTime;
            }
            return 0;
        }

        /// <inheritdoc />
        public long GetLapStartValue(long timestamp)
        {
            var compositeSession = compositeSessionContainerController.PrimaryCompositeSession;

            if (compositeSession != null)
            {
                return GetLapStartValue(compositeSession, timestamp);
            }

            return 0;
        }

        /// <inheritdoc />
        public double GetLapXAxisStart(ICompositeSessionController compositeSession, 
                                       int lapIndex)
        {
            // Picks the table directly by lapIndex and returns its lap start value. Unlike the
            // other queries, it reads the stored tables without calling EnsureUpToDate.
            var value = 0d;
            try
            {
                mappingTablesLock.EnterReadLock();

                if (!this.mappingTablesStore.TryGetValue(compositeSession.InstanceIdentifier, out var info))
                {
                    return 0;
                }

                var mappingTables = info.Tables;
                // Indexes at or past the table count return 0.
                if (lapIndex >= mappingTables.Length)
                {
                    return 0;
                }

                value = mappingTables[lapIndex].AsImmutable().GetLapStartValue();
            }
            finally
            {
                mappingTablesLock.ExitReadLock();
            }

            return value;
        }

        /// <inheritdoc />
        public void GetMappedTimestampsAndValuesInRange(ICompositeSessionController compositeSession, 
                                                      long rangeStart, 
                                                      long rangeEnd, 
                                                      int numberOfSamples, 
                                                      double desiredValuesInterval, 
                                                      bool calculateLeftToRight, 
                                                      TimestampValuesBase mappedTimestamps)
        {
            // The "AndValues" overloads pass populateActualValues = true, so TimestampValues
            // receives the computed axis values. The plain overloads pass false and store the
            // requested interval instead.
            GetMappedTimestampsInRange(compositeSession, rangeStart, rangeEnd, numberOfSamples, desiredValuesInterval,
                                       mappedTimestamps, true, calculateLeftToRight);
        }

        /// <inheritdoc />
        public void GetMappedTimestampsAndValuesInRange(long rangeStart, 
                                                      long rangeEnd, 
                                                      int numberOfSamples, 
                                                      double desiredValuesInterval, 
                                                      bool calculateLeftToRight, 
                                                      TimestampValuesBase mappedTimestamps)
        {
            var compositeSession = compositeSessionContainerController.PrimaryCompositeSession;

            if (compositeSession == null)
            {
                // With no primary session, the output is filled with evenly spaced timestamps
                // across the range.
                timestampService.GenerateLinearTimestamps(rangeStart, rangeEnd, numberOfSamples, mappedTimestamps);
                return;
            }

            GetMappedTimestampsInRange(compositeSession, rangeStart, rangeEnd, numberOfSamples, desiredValuesInterval,
                                       mappedTimestamps, true, calculateLeftToRight);
        }

        /// <inheritdoc />
        public void GetMappedTimestampsInRange(ICompositeSessionController compositeSession, 
                                             long rangeStart, 
                                             long rangeEnd, 
                                             int numberOfSamples, 
                                             double desiredValuesInterval, 
                                             bool calculateLeftToRight, 
                                             TimestampValuesBase mappedTimestamps)
        {
            GetMappedTimestampsInRange(compositeSession, rangeStart, rangeEnd, numberOfSamples, desiredValuesInterval,
                                       mappedTimestamps, false, calculateLeftToRight);
        }

        /// <inheritdoc />
        public void GetMappedTimestampsInRange(long rangeStart, 
                                             long rangeEnd, 
                                             int numberOfSamples, 
                                             double desiredValuesInterval, 
                                             bool calculateLeftToRight, 
                                             TimestampValuesBase mappedTimestamps)
        {
            var compositeSession = compositeSessionContainerController.PrimaryCompositeSession;

            if (compositeSession == null)
            {
                // Same linear fallback as the values overload when no primary session exists.
                timestampService.GenerateLinearTimestamps(rangeStart, rangeEnd, numberOfSamples, mappedTimestamps);
                return;
            }

            GetMappedTimestampsInRange(compositeSession, rangeStart, rangeEnd, numberOfSamples, desiredValuesInterval,
                                       mappedTimestamps, false, calculateLeftToRight);
        }

        /// <inheritdoc />
        public IMappingTable[] GetMappingTableSlice(ICompositeSessionController compositeSession, long rangeStart, long rangeEnd)
        {
            // Unlike the other range queries, which fall back to zeros, this one throws for an
            // invalid range, a missing entry, empty tables or tables that are not up to date.
            if (!compositeSession.TryValidateTimeRange(rangeStart, rangeEnd, out var range))
            {
                throw new InvalidOperationException("The time range is invalid.");
            }

            IMappingTable[] mappingTables;
            try
            {
                mappingTablesLock.EnterReadLock();

                if (!this.mappingTablesStore.TryGetValue(compositeSession.InstanceIdentifier, out var info))
                {
                    throw new KeyNotFoundException($"Could not retrieve mapping tables with the provided instance identifier '{compositeSession.InstanceIdentifier}'.");
                }

                var allTables = info.Tables;

                if (allTables.Length == 0 || !mappingTableUpdateService.EnsureUpToDate(info, compositeSession, backfillUpdateTimer.Enabled))
                {
                    throw new InvalidOperationException("The mapping tables are either empty or not up to date.");
                }

                mappingTables = allTables.GetMappingTablesCoveringTimeRange(range.Start, range.End, compositeSession.State);
            }
            finally
            {
                mappingTablesLock.ExitReadLock();
            }

            // Returns the covering subset produced under the lock; the tables in it are the stored
            // table objects selected by GetMappingTablesCoveringTimeRange.
            return mappingTables;
        }

        /// <inheritdoc />
        public double GetSessionStartingAbsoluteValue(ICompositeSessionController session)
        {
            // Returns the FirstAbsoluteValue of the first table, in lap order, that has data.
            // Leading tables without data are skipped, and if no table has data the result is 0.
            try
            {
                mappingTablesLock.EnterReadLock();

                IMappingTable[] mappingTables;

                if (!this.mappingTablesStore.TryGetValue(session.InstanceIdentifier, out var info))
                {
                    return 0;
                }

                mappingTables = info.Tables;
                if (!this.mappingTableUpdateService.EnsureUpToDate(info, session, backfillUpdateTimer.Enabled))
                {
                    return 0;
                }

                for (var i = 0; i < mappingTables.Length; ++i)
                {
                    if (mappingTables[i].HasData)
                    {
                        return mappingTables[i].AsImmutable().FirstAbsoluteValue;
                    }
                }
            }
            finally
            {
                mappingTablesLock.ExitReadLock();
            }

            return 0;
        }

        /// <inheritdoc />
        public long GetTimeFromAbsoluteValue(ICompositeSessionController session, double axisAbsoluteValue)
        {
            // Any exception raised while the lock is held, including one from the table search, is
            // logged and turned into 0. The finally block still releases the read lock.
            try
            {
                mappingTablesLock.EnterReadLock();

                if (!this.mappingTablesStore.TryGetValue(session.InstanceIdentifier, out var info))
                {
                    return 0;
                }

                var mappingTables = info.Tables;
                if (!this.mappingTableUpdateService.EnsureUpToDate(info, session, backfillUpdateTimer.Enabled))
                {
                    return 0;
                }

                return InternalGetTimeFromAbsoluteValue(mappingTables, axisAbsoluteValue);
            }
            catch (Exception ex)
            {
                logger.Error("Exception within GetTimeFromAbsoluteValue", ex);
            }
            finally
            {
                mappingTablesLock.ExitReadLock();
            }

            return 0;
        }

        /// <summary>
        /// Resolves an absolute axis value to a timestamp in three stages. Values before the first
        /// valid table's lap start use that table, and values past the last valid table's last
        /// value use that table. Anything else is found by scanning the tables for the lap whose
        /// absolute span contains it.
        /// </summary>
        private static long InternalGetTimeFromAbsoluteValue(IMappingTable[] mappingTables, 
                                                             double axisAbsoluteValue)
        {
            var tables = mappingTables;
            // The length is zero, so exit early, as we have no data.
            if (tables.Length == 0)
            {
                return 0;
            }

            // Find the first valid mapping table and get the index of it
            var firstValidMappingTable = tables.GetFirstValidMappingTable(0, out var firstValidMappingTableIndex);
            // Below the first lap's start, the absolute value itself is passed to the table's
            // indexer, with no conversion to a value relative to the lap.
            if (firstValidMappingTable != null)
            {
                var immutableFirstMappingTable = firstValidMappingTable.AsImmutable();

                // Compare the graph value against the start of the first present lap so we can check to see if the graph value is before the start of a lap
                if (axisAbsoluteValue < immutableFirstMappingTable.LapStartAbsoluteValue)
                {
                    return immutableFirstMappingTable[axisAbsoluteValue];
                }
            }

            // Find the last valid mapping table and get the index of it
            var lastValidMappingTable = tables.GetLastValidMappingTable(out var lastValidMappingTableIndex);
            // Beyond the last table's LastAbsoluteValue, the last valid table's indexer is
            // likewise given the absolute value directly.
            if (lastValidMappingTable != null)
            {
                var immutableLastMappingTable = lastValidMappingTable.AsImmutable();

                // Compare the graph value against the end of the last present lap so we can check to see if the graph value is after the end of a lap
                if (axisAbsoluteValue > immutableLastMappingTable.LastAbsoluteValue)
                {
                    return immutableLastMappingTable[axisAbsoluteValue];
                }
            }

            // Look over all the mapping tables
            for (var i = 0; i < tables.Length; i++)
            {
                var mappingTable = tables[i];

                // Only continue if the mapping table has data
                if (mappingTable.HasData)
                {
                    double lapStartAbsoluteValue;
                    double lastAbsoluteValue;

                    var immutableMappingTable = mappingTable.AsImmutable();

                    // See if the mapping table is the last table.
                    // We need to handle this differently because it covers 2 sections as we have a section AFTER the last lap
                    if (i == lastValidMappingTableIndex)
                    {
                        lapStartAbsoluteValue = immutableMappingTable.LapStartAbsoluteValue;
                        lastAbsoluteValue = immutableMappingTable.LastAbsoluteValue;
                        if (lapStartAbsoluteValue <= axisAbsoluteValue && axisAbsoluteValue <= lastAbsoluteValue)
                        {
                            var relativeValueIntoLap = immutableMappingTable.GetRelativeValueIntoLap(axisAbsoluteValue);
                            return immutableMappingTable[relativeValueIntoLap];
                        }
                    }
                    else
                    {
                        // Other tables use a half-open span ending at the next table's lap start,
                        // so a value exactly on a boundary belongs to the later lap.
                        var immutableNextMappingTable = tables[i + 1].AsImmutable();

                        var currentLapStart = immutableMappingTable.LapStartAbsoluteValue;
                        var nextLapStart = immutableNextMappingTable.LapStartAbsoluteValue;

                        lapStartAbsoluteValue = currentLapStart;
                        var nextLapStartAbsoluteValue = nextLapStart;

                        if (lapStartAbsoluteValue <= axisAbsoluteValue && axisAbsoluteValue < nextLapStartAbsoluteValue)
                        {
                            var relativeValueIntoLap = immutableMappingTable.GetRelativeValueIntoLap(axisAbsoluteValue);
                            return immutableMappingTable[relativeValueIntoLap];
                        }
                    }
                }
            }

            // Reached when no table with data claims the value, for instance when every table
            // lacks data.
            return 0;
        }

        /// <inheritdoc />
        public double GetValueFromRelativeMovement(ICompositeSessionController compositeSession, long startTimestamp, long elapsedTime)
        {
            // First convert each of the times into a position range
            var startRange = GetAbsoluteAxisValueIntoSessionAtTimestamp(compositeSession, startTimestamp);
            var endRange = GetAbsoluteAxisValueIntoSessionAtTimestamp(compositeSession, startTimestamp + elapsedTime);

            // Now the offset is just the difference between the times
            return endRange - startRange;
        }

        /// <inheritdoc />
        double IMappingTables.GetValueIntoLapOf(long timestamp)
        {
            // The explicit interface member uses the primary session. A null session returns 0
            // from the public overload.
            return GetValueIntoLapOf(compositeSessionContainerController.PrimaryCompositeSession, timestamp);
        }

        public double GetValueIntoLapOf(ICompositeSessionController compositeSession,long timestamp)
        {
            if (compositeSession == null)
            {
                return 0;
            }

            IMappingTable[] mappingTables;
            ImmutableMappingTable mappingTable;

            try
            {
                mappingTablesLock.EnterReadLock();

                if (!this.mappingTablesStore.TryGetValue(compositeSession.InstanceIdentifier, out var info))
                {
                    return 0;
                }

                mappingTables = info.Tables;

                if (!this.mappingTableUpdateService.EnsureUpToDate(info, compositeSession, backfillUpdateTimer.Enabled))
                {
                    return 0;
                }

                // The lap-times search starts at index 0; -1 means no lap contains the timestamp.
                var index = mappingTables.GetIndexOfMappingTableContainingTimestampUsingLapTimes(timestamp, 0);
                if (index == -1)
                {
                    return 0;
                }

                // The immutable view is taken under the lock, and the relative value is then
                // computed from it after the lock is released.
                mappingTable = mappingTables[index].AsImmutable();
            }
            finally
            {
                mappingTablesLock.ExitReadLock();
            }

            return mappingTable.GetRelativeValueIntoLap(timestamp);
        }

        /// <inheritdoc />
        public bool HasData(ICompositeSessionController compositeSessionController)
        {
            // True when any stored table has data. A missing entry is false, and so is the empty
            // array that set-up seeds before the first rebuild.
            if (!this.mappingTablesStore.TryGetValue(compositeSessionController.InstanceIdentifier, out var info))
            {
                return false;
            }

            return info.Tables.Any(x => x.HasData);
        }

        /// <inheritdoc />
        public long TimeFromFractionOfRange(ICompositeSessionController compositeSession, long rangeStart, long rangeEnd, double fractionOfRange)
        {
            // The range is validated here and the validated bounds are passed on, where the helper
            // validates them again. The Key half of the pair is the timestamp.
            if (!compositeSession.TryValidateTimeRange(rangeStart, rangeEnd, out var range))
            {
                return 0;
            }

            return GetTimestampValuePairFromFractionOfRange(compositeSession, range.Start, range.End, fractionOfRange).Key;
        }

        /// <inheritdoc />
        public long TimeFromFractionOfRange(long rangeStart, 
                                            long rangeEnd, 
                                            double fractionOfRange)
        {
            var compositeSession = compositeSessionContainerController.PrimaryCompositeSession;
            if (compositeSession != null)
            {
                return TimeFromFractionOfRange(compositeSession, rangeStart, rangeEnd, fractionOfRange);
            }
            return 0;
        }

        /// <inheritdoc />
        public double ValueFromFractionOfRange(ICompositeSessionController compositeSession, long rangeStart, long rangeEnd, double fractionOfRange)
        {
            // An invalid range or a missing primary session gives NaN. Failures inside the helper
            // give its default value of 0 instead.
            if (!compositeSession.TryValidateTimeRange(rangeStart, rangeEnd, out var range))
            {
                return double.NaN;
            }

            return GetTimestampValuePairFromFractionOfRange(compositeSession, range.Start, range.End, fractionOfRange).Value;
        }

        /// <inheritdoc />
        public double ValueFromFractionOfRange(long rangeStart, 
                                             long rangeEnd, 
                                             double fractionOfRange)
        {
            var compositeSession = compositeSessionContainerController.PrimaryCompositeSession;
            if (compositeSession != null)
            {
                return ValueFromFractionOfRange(compositeSession, rangeStart, rangeEnd, fractionOfRange);
            }
            return double.NaN;
        }

        /// <summary>
        /// Detaches every handler attached in the constructor and disables both timers, so later
        /// ticks and session events no longer reach this instance.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            this.xAxisMapping.ConfigurationChanged -= this.OnXAxisMappingConfigurationChanged;

            updateTimer.Elapsed -= OnTimerElapsed;
            updateTimer.Enabled = false;
            backfillUpdateTimer.Elapsed -= OnBackfillUpdateTimerElapsed;
            backfillUpdateTimer.Enabled = false;

            this.compositeSessionContainerController.ParametersChanged -= this.HandleCompositeSessionParametersChanged;
            this.compositeSessionContainerController.CompositeSessionRemoving -= this.HandleCompositeSessionRemoving;
            this.compositeSessionContainerController.CompositeSessionLoaded -= this.HandleCompositeSessionLoaded;
        }

        #endregion
        #region internal methods
        /// <summary>
        /// Returns the stored array itself, with no EnsureUpToDate, and throws KeyNotFoundException
        /// when the session has no entry.
        /// </summary>
        internal IMappingTable[] GetAllMappingTables(ICompositeSessionController compositeSession)
        {
            if (!this.mappingTablesStore.TryGetValue(compositeSession.InstanceIdentifier, out var info))
            {
                throw new KeyNotFoundException($"Could not retrieve mapping tables with the provided instance identifier '{compositeSession.InstanceIdentifier}'.");
            }

            return info.Tables;
        }

        /// <summary>
        /// True when the index cannot address the array. For example, with 3 tables, -1 and 3 both
        /// return true, while 0 to 2 return false.
        /// </summary>
        internal static bool StartingTableIsNegativeOrAtLeastTheSameAsMappingTablesLength(int startingTable,
                                                                                          IMappingTable[] mappingTables)
        {
            return startingTable < 0 || startingTable >= mappingTables.Length;
        }

        #endregion
        #region private methods

        /// <summary>
        /// Removes the entry of each current session one at a time, each removal under its own
        /// write lock.
        /// </summary>
        private void DropCache()
        {
            foreach (var compositeSession in compositeSessionContainerController.CompositeSessions)
            {
                DropCache(compositeSession.InstanceIdentifier);
            }
        }

        /// <summary>
        /// TryRemove discards the removed value, and an identifier with no entry is simply ignored.
        /// </summary>
        private void DropCache(CompositeSessionIdentifier identifier)
        {
            try
            {
                mappingTablesLock.EnterWriteLock();
                this.mappingTablesStore.TryRemove(identifier, out _);
            }
            finally
            {
                mappingTablesLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Fills mappedTimestamps with numberOfSamples points, stepping through the covering tables
        /// by desiredValuesInterval in axis-value space, either from range start forwards or from
        /// range end backwards. Each step's value is turned into a timestamp by the current table's
        /// indexer.
        /// </summary>
        private void GetMappedTimestampsInRange(ICompositeSessionController compositeSession, 
                                              long rangeStart, 
                                              long rangeEnd, 
                                              int numberOfSamples, 
                                              double desiredValuesInterval, 
                                              TimestampValuesBase mappedTimestamps, 
                                              Boolean populateActualValues, 
                                              Boolean calculateLeftToRight)
        {
            if (!compositeSession.TryValidateTimeRange(rangeStart, rangeEnd, out var range))
            {
                // An invalid range, empty or stale tables, or no covering table all fall back to
                // evenly spaced timestamps.
                timestampService.GenerateLinearTimestamps(rangeStart, rangeEnd, numberOfSamples, mappedTimestamps);
                return;
            }

            IMappingTable[] mappingTables;
            MappingTableInfo info;
            IMappingTable[] allTables;
            try
            {
                mappingTablesLock.EnterReadLock();

                // A session without an entry returns here without writing anything to
                // mappedTimestamps.
                if (!this.mappingTablesStore.TryGetValue(compositeSession.InstanceIdentifier, out info))
                {
                    return;
                }

                allTables = info.Tables;
                if (allTables.Length == 0 || !mappingTableUpdateService.EnsureUpToDate(info, compositeSession, backfillUpdateTimer.Enabled))
                {
                    timestampService.GenerateLinearTimestamps(rangeStart, rangeEnd, numberOfSamples, mappedTimestamps);
                    return;
                }

                mappingTables = allTables.GetMappingTablesCoveringTimeRange(range.Start, range.End, compositeSession.State);
            }
            finally
            {
                mappingTablesLock.ExitReadLock();
            }

            if (mappingTables.Length == 0)
            {
                timestampService.GenerateLinearTimestamps(rangeStart, rangeEnd, numberOfSamples, mappedTimestamps);
                return;
            }
            
            if (calculateLeftToRight)
            {

                double currentAbsolutePosition;
                double lastPosition;
                int currentTable;
                double desiredSampleRate;
                ImmutableMappingTable currentMappingTable;
                double lastPositionOfCurrentTable;

                // Walking forwards starts at the absolute value of range.Start, in the first
                // covering table.
                currentAbsolutePosition = InternalGetAbsoluteAxisValueIntoSessionAtTimestamp(mappingTables, range.Start);
                lastPosition = 0;
                desiredSampleRate = desiredValuesInterval;
                currentTable = 0;
                currentMappingTable = mappingTables[currentTable].AsImmutable();
                lastPositionOfCurrentTable = currentMappingTable.LastAbsoluteValue;

                for (var i = 0; i < numberOfSamples; ++i)
                {
                    // Converts the running absolute position into the current table's value space.
                    // For example, FirstValue 0, FirstAbsoluteValue 1000 and a position of 1025
                    // give 25.
                    var currentValue = currentMappingTable.FirstValue + (currentAbsolutePosition - currentMappingTable.FirstAbsoluteValue);

                    if (populateActualValues)
                    {
                        mappedTimestamps.TimestampValues[i] = currentValue;
                    }
                    else
                    {
                        mappedTimestamps.TimestampValues[i] = desiredSampleRate;
                    }

                    // Rounding the value to 6 decimal places before indexing keeps accumulated
                    // floating-point noise from reaching the table lookup.
                    mappedTimestamps.Timestamp[i] = currentMappingTable[Math.Round(currentValue, 6)];

                    // The step is the interval minus the previous rounding error. The next line
                    // computes the error left by adding delta to currentValue, and that error is
                    // subtracted from the following step, in the style of compensated summation.
                    var delta = desiredSampleRate - lastPosition;
                    lastPosition = (currentValue + delta) - currentValue - delta;
                    currentAbsolutePosition += delta;
                    // Moves to the next table once the position passes the current table's
                    // LastAbsoluteValue. On the final table, the position keeps growing past its
                    // end and values are taken from that table.
                    if (currentAbsolutePosition > lastPositionOfCurrentTable && currentTable + 1 < mappingTables.Length)
                    {
                        currentMappingTable = mappingTables[++currentTable].AsImmutable();
                        lastPositionOfCurrentTable = currentMappingTable.LastAbsoluteValue;
                    }
                }
            }
            else
            {
                // Walking backwards starts at the absolute value of range.End in the last covering
                // table and fills the output from its last slot down.
                var currentAbsolutePosition = InternalGetAbsoluteAxisValueIntoSessionAtTimestamp(mappingTables, range.End);
                double lastPosition = 0;
                double desiredSampleRate = desiredValuesInterval;
                var currentTable = mappingTables.Length - 1;
                var currentMappingTable = mappingTables[currentTable].AsImmutable();
                var firstPositionOfCurrentTable = currentMappingTable.FirstAbsoluteValue;

                for (var i = numberOfSamples - 1; i >= 0; --i)
                {
                    var currentValue = currentMappingTable.FirstValue + (currentAbsolutePosition - currentMappingTable.FirstAbsoluteValue);

                    if (populateActualValues)
                    {
                        mappedTimestamps.TimestampValues[i] = currentValue;
                    }
                    else
                    {
                        mappedTimestamps.TimestampValues[i] = desiredSampleRate;
                    }

                    var pt = currentMappingTable[Math.Round(currentValue, 6)];
                    // Writes this timestamp into slot i and into any later slots that still hold
                    // 0, stopping at the first non-zero slot. Slots already filled on earlier
                    // iterations are kept.
                    for (var j = i; j < mappedTimestamps.Timestamp.Length && mappedTimestamps.Timestamp[j] == 0; ++j)
                    {
                        mappedTimestamps.Timestamp[j] = pt;
                    }

                    var delta = desiredSampleRate - lastPosition;
                    lastPosition = (currentValue + delta) - currentValue - delta;
                    currentAbsolutePosition -= delta;
                    // Steps back to the previous table once the position drops below the current
                    // table's FirstAbsoluteValue, but never before table 0.
                    if (currentAbsolutePosition < firstPositionOfCurrentTable && currentTable > 0)
                    {
                        currentMappingTable = mappingTables[--currentTable].AsImmutable();
                        firstPositionOfCurrentTable = currentMappingTable.FirstAbsoluteValue;
                    }
                }
            }
        }

        /// <summary>
        /// Tuple of calculated timestamp value (the key) and value, ie graph value (the value).
        /// Non-null, default value is [0, 0].
        /// </summary>
        private KeyValuePair<Int64, Double> GetTimestampValuePairFromFractionOfRange(Int64 rangeStart, 
                                                                                     Int64 rangeEnd, 
                                                                                     Double fractionOfRange)
        {
            // Delegates with the primary session, which may be null and then yields the default
            // [0, 0] pair.
            return GetTimestampValuePairFromFractionOfRange(compositeSessionContainerController.PrimaryCompositeSession, rangeStart, rangeEnd, fractionOfRange);
        }

        /// <summary>
        /// Turns a fraction of the range into a graph value, then finds the lap holding that value.
        /// The first table is tested, then each middle table that has data, then the last one, and
        /// the value is shifted down by each passed lap's extent. The pair holds the table's
        /// timestamp for the value and the value itself.
        /// </summary>
        private KeyValuePair<Int64, Double> GetTimestampValuePairFromFractionOfRange(ICompositeSessionController compositeSession,
                                                                                     Int64 rangeStart, 
                                                                                     Int64 rangeEnd, 
                                                                                     Double fractionOfRange)
        {
            // The session passed by the caller supplies the tables used below.
            if (compositeSession == null)
            {
                return new KeyValuePair<long, double>(0, 0);
            }

            if (!compositeSession.TryValidateTimeRange(rangeStart, rangeEnd, out var range))
            {
                return new KeyValuePair<long, double>(0, 0);
            }

            IMappingTable[] mappingTables;
            IGenericDataRange genericRange;
            Double normalizedGraphValue;
            ImmutableMappingTable firstCurrentMappingTable;

            try
            {
                mappingTablesLock.EnterReadLock();

                if (!this.mappingTablesStore.TryGetValue(compositeSession.InstanceIdentifier, out var info))
                {
                    return new KeyValuePair<long, double>(0, 0);
                }

                var allMappingTables = info.Tables;

                if (allMappingTables.Length == 0 || !this.mappingTableUpdateService.EnsureUpToDate(info, compositeSession, backfillUpdateTimer.Enabled))
                {
                    return new KeyValuePair<long, double>(0, 0);
                }

                mappingTables = allMappingTables.GetMappingTablesCoveringTimeRange(range.Start, range.End, compositeSession.State);
            }
            finally
            {
                mappingTablesLock.ExitReadLock();
            }
            
            if (mappingTables.Length == 0)
            {
                return new KeyValuePair<long, double>(0, 0);
            }

            genericRange = mappingTables.CalculateGenericRange(range.Start, range.End);
            // Worked example: a generic range starting at 10 with length 200 and a fraction of
            // 0.25 gives 10 + 0.25 × 200 = 60.
            normalizedGraphValue = genericRange.Start + (fractionOfRange*genericRange.Length);
            firstCurrentMappingTable = mappingTables[0].AsImmutable();

            // The offset is the part of the first lap past its last data point, measured in
            // absolute units. Adding it to LastValue gives the lap's end expressed in value terms.
            var currentLapEndAbsoluteValueOffset = firstCurrentMappingTable.LapEndAbsoluteValue - firstCurrentMappingTable.LastAbsoluteValue;
            var currentLapEndValue = firstCurrentMappingTable.LastValue + currentLapEndAbsoluteValueOffset;

            // Deal with the first mapping table
            var firstNormalizedCheckNumber = normalizedGraphValue;
            // Values from the range start up to, but not including, the first lap's end are
            // resolved by the first table.
            if (firstNormalizedCheckNumber >= genericRange.Start && firstNormalizedCheckNumber < currentLapEndValue)
            {
                return new KeyValuePair<long, double>(firstCurrentMappingTable[firstNormalizedCheckNumber], normalizedGraphValue);
            }

            // Subtracting the first table's lap end absolute value rebases the remainder onto the
            // following laps before the middle tables are tested.
            normalizedGraphValue -= firstCurrentMappingTable.LapEndAbsoluteValue;

            // Now check the rest of the mapping tables 
            for (var i = 1; i < mappingTables.Length - 1; i++)
            {
                if (mappingTables[i].HasData)
                {
                    var normTable = mappingTables[i].AsImmutable();

                    var currentMapAbsoluteLapEndOffset = normTable.LapEndAbsoluteValue - normTable.LastAbsoluteValue;
                    var currentMapAbsoluteLapStartOffset = normTable.FirstAbsoluteValue - normTable.LapStartAbsoluteValue;

                    var currentLapEndValue2 = normTable.LastValue + currentMapAbsoluteLapEndOffset;

                    // A middle lap accepts values from its FirstValue minus the gap before its
                    // first data point up to, but not including, LastValue plus the gap after its
                    // last one.
                    if (normalizedGraphValue >= normTable.FirstValue - currentMapAbsoluteLapStartOffset
                        && normalizedGraphValue < currentLapEndValue2)
                    {
                        return new KeyValuePair<long, double>(normTable[normalizedGraphValue], normalizedGraphValue);
                    }
                    // A value past this lap is reduced by the lap's whole AbsoluteTotalChange
                    // before the next table is tested.
                    normalizedGraphValue -= normTable.AbsoluteTotalChange;
                }
            }

            // We now deal with the last mapping table
            var lastMapLapStartValue = mappingTables.Last().AsImmutable();

            var currentMapAbsoluteLapStartOffset2 = lastMapLapStartValue.FirstAbsoluteValue - lastMapLapStartValue.LapStartAbsoluteValue;

            // Check if the value is within the start threshold (i.e. the boundary between the last table and the extra section)
            if (normalizedGraphValue >= lastMapLapStartValue.FirstValue - currentMapAbsoluteLapStartOffset2)
            {
                var lastMapping = mappingTables[mappingTables.Length - 1].AsImmutable();
                var gvalue = lastMapping[normalizedGraphValue];
                return new KeyValuePair<long, double>(gvalue, normalizedGraphValue);
            }

            // The graph value is no longer in range, so we return zero.
            return new KeyValuePair<long, double>(0, 0);
        }

        private void HandleCompositeSessionLoaded(object sender, CompositeSessionControllerEventArgs e)
        {
            // A newly loaded session gets an entry and tables built without forcing a refresh.
            SetUpForCompositeSession(e.CompositeSessionController);
        }

        /// <summary>
        /// Sets up the requested composite session to be mapped whenever its state changes, and to add it to the store of mapped sessions.
        /// </summary>
        private void HandleCompositeSessionParametersChanged(object sender, CompositeSessionControllerEventArgs e)
        {
            // A parameter change rebuilds the session and forces every one of its tables to
            // refresh.
            SetUpForCompositeSession(e.CompositeSessionController, forceUpdateAllTables: true);
        }

        /// <summary>
        /// Tear down the composite session with the provided identifier and key, removed it from the store of mapped composite sessions and stop listening to its state changed event.
        /// </summary>
        private void HandleCompositeSessionRemoving(object sender, CompositeSessionRemovedEventArgs e)
        {
            // Removal is keyed by instance identifier for the store and by session key for the
            // output-over-range function.
            TeardownForCompositeSession(e.CompositeSessionInstanceIdentifier, e.CompositeSessionKey);
        }

        /// <summary>
        /// Handles an individual composite session's state change, making sure to update our timer appropriately.
        /// </summary>
        private void HandleCompositeSessionStateChanged(object sender, SessionStateChangedEventArgs e)
        {
            // Any state change of any session recomputes liveness across all sessions, so both
            // timers run exactly while at least one session is Live.
            if (sender is ICompositeSessionController)
            {
                var anyLive = compositeSessionContainerController.CompositeSessions.Any(compositeSessionController => compositeSessionController.State == SessionState.Live);

                this.updateTimer.Enabled = anyLive;
                this.backfillUpdateTimer.Enabled = anyLive;
            }
        }

        private void OnBackfillUpdateTimerElapsed(object sender, TimerEventArgs e)
        {
            try
            {
                // Errors whose message starts with the remote-repository prefix are logged; other
                // InvalidOperationExceptions propagate out of the timer callback.
                RefreshMappingTablesAffectedByBackfill();
            }
            catch (InvalidOperationException ex)
            {
                if (ex.Message.StartsWith(RemoteLiveSessionExceptionSignature, StringComparison.Ordinal))
                {
                    // Remote live sessions are not refreshed here.
                    // It is okay to catch this and log as error instead of terminating the service here.

                    this.logger.Error($"Error updating mapping tables affected by backfill in a remote live session.", ex);
                }
                else
                {
                    throw;
                }
            }
        }

        private void OnTimerElapsed(object sender, TimerEventArgs e)
        {
            try
            {
                // Reruns the rebuild for every session on each 100 ms tick.
                UpdateMappingTables();
            }
            catch (InvalidOperationException ex)
            {
                if (ex.Message.StartsWith(RemoteLiveSessionExceptionSignature, StringComparison.Ordinal))
                {
                    // In some cases, a remote live session's database may not yet exist.
                    // We do not want to terminate the service here, so the error is logged instead.
                    this.logger.Error($"Error updating mapping tables in a remote live session.", ex);
                }
                else
                {
                    throw;
                }
            }
        }

        private void OnXAxisMappingConfigurationChanged(object sender, EventArgs eventArgs)
        {
            // All entries are removed first, so the setup that follows rebuilds every session's
            // tables from fresh empty arrays.
            DropCache();
            this.SetupForAllSessions();
        }

        /// <summary>
        /// Refreshes the lap bounds for mapping tables that are known to be affected by backfill.
        /// </summary>
        private void RefreshMappingTablesAffectedByBackfill()
        {
            foreach (var compositeSession in this.compositeSessionContainerController.CompositeSessions)
            {
                try
                {
                    // The write lock is taken and released once per session, so queries can run
                    // between sessions.
                    this.mappingTablesLock.EnterWriteLock();

                    if (!mappingTablesStore.TryGetValue(compositeSession.InstanceIdentifier, out var info))
                    {
                        return;
                    }

                    foreach (var t in info.Tables)
                    {
                        var mappingTable = t.AsImmutable();

                        // Worked example: a lap from 100 to 200 lasts 100. A first data timestamp
                        // of 115 gives 15 / 100 = 0.15, which exceeds 0.1 and triggers a refresh.
                        // Because the division is done in double, a zero-length lap gives infinity
                        // when there is any offset, which triggers a refresh, and NaN when there
                        // is none, which does not.
                        double lapDuration = t.LapEndTime - t.LapStartTime;

                        // Detect backfill affecting the start/end of mapping tables:
                        // - If the mapping table's first timestamp does not within 10% match the start,
                        // - If the mapping table's last timestamp does not within 10% match the end.

                        var deltaStart = Math.Abs(mappingTable.FirstTimestamp - t.LapStartTime) / lapDuration;
                        var deltaEnd = Math.Abs(t.LapEndTime - mappingTable.LastTimestamp) / lapDuration;

                        if (deltaStart > 0.1 || deltaEnd > 0.1)
                        {
                            // Passing false here, where a parameter-change rebuild passes true,
                            // marks the table for refresh from backfill.
                            t.ForceRefresh(false);
                        }
                    }
                }
                finally
                {
                    this.mappingTablesLock.ExitWriteLock();
                }
            }
        }

        private void SetupForAllSessions()
        {
            // Liveness is gathered over all current sessions, and both timers are set from it,
            // switching them off when no session is Live.
            var anySessionAreLive = false;

            foreach (var compositeSession in compositeSessionContainerController.CompositeSessions)
            {
                // leaves an existing entry untouched
                this.mappingTablesStore.TryAdd(compositeSession.InstanceIdentifier, Array.Empty<IMappingTable>());

                // Each session's state changes are routed to HandleCompositeSessionStateChanged so
                // the timers follow later transitions.
                compositeSession.StateChanged += HandleCompositeSessionStateChanged;

                if (compositeSession.State == SessionState.Live)
                {
                    anySessionAreLive = true;
                }
            }

            this.updateTimer.Enabled = anySessionAreLive;
            this.backfillUpdateTimer.Enabled = anySessionAreLive;

            // MappingSetupComplete is raised only when at least one session's tables actually
            // changed.
            if (UpdateMappingTables())
            {
                this.MappingSetupComplete?.Invoke(this, EventArgs.Empty);
            }
        }

        private void SetUpForCompositeSession(ICompositeSessionController compositeSessionController, bool forceUpdateAllTables = false)
        {
            // Seeds an empty entry only if none exists, so a parameter change on a known session
            // keeps its current tables for the rebuild to update.
            this.mappingTablesStore.TryAdd(compositeSessionController.InstanceIdentifier, Array.Empty<IMappingTable>());

            compositeSessionController.StateChanged += HandleCompositeSessionStateChanged;
            // This path only switches the timers on for a live session; switching them off is left
            // to the state-change handler.
            if (compositeSessionController.State == SessionState.Live)
            {
                this.updateTimer.Enabled = true;
                this.backfillUpdateTimer.Enabled = true;
            }

            // Update just this composite session that has changed, optionally forcing all its mapping tables to update.
            if (UpdateMappingTables(compositeSessionController, forceUpdateAllTables))
            {
                MappingSetupComplete?.Invoke(this, EventArgs.Empty);
            }
        }

        private void TeardownForCompositeSession(CompositeSessionIdentifier identifier, CompositeSessionKey key)
        {
            // The session is looked up among the current sessions by instance identifier. If it is
            // not found, a warning is logged and nothing is detached or dropped.
            var session = compositeSessionContainerController.CompositeSessions.FirstOrDefault(x => x.InstanceIdentifier == identifier);
            if (session == null)
            {
                logger.Warning("LapBasedMappingTables failed to find composite session with identifier: {0} when tearing down during removal.", identifier);
                return;
            }

            session.StateChanged -= HandleCompositeSessionStateChanged;
            // Detaches the state handler, removes the session's output-over-range function by key,
            // then drops its tables under the write lock.
            this.axisMappingOutputOverRangeFuncService.TryRemove(key);

            DropCache(identifier);
        }

        /// <summary>
        /// Rebuilds one session's tables under the write lock and returns whether anything changed.
        /// Laps are matched to existing tables by position: each lap either updates the table at
        /// its index or adds a new one, and tables past the last examined position are cut off.
        /// </summary>
        private bool UpdateMappingTables(ICompositeSessionController compositeSessionController, bool forceUpdateAllTables = false)
        {
            try
            {
                mappingTablesLock.EnterWriteLock();

                if (!this.mappingTablesStore.TryGetValue(compositeSessionController.InstanceIdentifier, out var info))
                {
                    return false;
                }

                var mappingTables = info.Tables;

                // Laps are copied to a list once, so the loop and the laps.Last() test see the
                // same sequence.
                var laps = compositeSessionController.Laps.ToList();
                var sessionStartTime = compositeSessionController.StartTime;
                var sessionEndTime = compositeSessionController.EndTime;

                // With no laps, a single table spans StartTime to EndTime. If the entry already
                // has tables, the first one has its time range updated in place, and the result of
                // that update is returned.
                if (laps.Count == 0)
                {
                    // No laps, just cover them whole timerange
                    if (mappingTables.Length >= 1)
                    {
                        return mappingTables[0].UpdateTimeRange(sessionStartTime, sessionEndTime);
                    }
                    
                    IMappingTable[] wholeSessionTables = { new MappingTable(sessionStartTime, sessionEndTime, logger) };
                    return mappingTablesStore.TryUpdate(compositeSessionController.InstanceIdentifier, wholeSessionTables);
                }

                int numCurrentLapsExamined = 0;
                var currentLapTableLength = mappingTables.Length;
                var newLapTables = new List<IMappingTable>();
                var lastLapEndTime = sessionStartTime;
                var updated = false;

                foreach (var lap in laps)
                {
                    // An open lap with no EndTime runs to the session's EndTime.
                    var lapEndTime = lap.EndTime ?? compositeSessionController.EndTime;
                    if (lap == laps.Last())
                    {
                        // Always set the end time to the end of the composite session

                        // During a live session the last lap (and all laps up to there) are sometimes
                        // not matching up and causing issues on future processing.
                        // In general the last lap is changing while the session is live.

                        lapEndTime = compositeSessionController.EndTime;
                    }

                    // Passes the current position and the existing table count, so positions below
                    // that count update an existing table and later ones add to newLapTables; the
                    // placement code below relies on this.
                    updated |= MappingTablesCollectionExtensions.UpdateExistingMappingTableOrCreateNew(mappingTables, numCurrentLapsExamined, currentLapTableLength, lap.StartTime, lapEndTime, newLapTables, logger);
                    numCurrentLapsExamined++;

                    lastLapEndTime = lapEndTime;
                }

                // when the last lap end time is less than session end time, we need to manage the extra time range, and add a time mapping table to cover the tail end
                if (lastLapEndTime < sessionEndTime)
                {
                    updated |= MappingTablesCollectionExtensions.UpdateExistingMappingTableOrCreateNew(mappingTables, numCurrentLapsExamined, currentLapTableLength, lastLapEndTime, sessionEndTime, newLapTables, logger);
                    numCurrentLapsExamined++;
                }

                var numNewLaps = newLapTables.Count;
                // With no new tables, any existing tables past the positions examined belong to
                // laps that no longer exist.
                if (numNewLaps == 0)
                {
                    if (numCurrentLapsExamined != currentLapTableLength)
                    {
                        // Some laps got skipped at the end, indicating that some laps were deleted. Throw them away
                        Array.Resize(ref mappingTables, numCurrentLapsExamined);
                        this.mappingTablesStore.TryUpdate(compositeSessionController.InstanceIdentifier, mappingTables);
                    }

                    return updated;
                }

                // The array is sized to the number of positions examined, which trims removed laps
                // and adds room for new ones.
                var newLapTablesArrayLength = numCurrentLapsExamined;

                Array.Resize(ref mappingTables, newLapTablesArrayLength);
                for (var i = 0; i < numNewLaps; i++)
                {
                    // New tables fill the tail. For example, with 5 positions examined and 2 new
                    // tables, they go to indices 3 and 4, after the 3 tables kept from the old
                    // array.
                    var tableIndex = (numCurrentLapsExamined - numNewLaps) + i;
                    mappingTables[tableIndex] = newLapTables[i];
                }

                // A forced rebuild reports a change even if no table changed, and flags every
                // table with ForceRefresh(true).
                if (forceUpdateAllTables)
                {
                    updated = true;

                    // perform the force refresh of all mapping tables when the new laps array is constructed. This is to ensure that those tables are marked accordingly so that we can respond to it.
                    foreach (var lapTable in mappingTables)
                    {
                        lapTable.ForceRefresh(true);
                    }
                }

                // The store gets the resized array so readers see the new set.
                this.mappingTablesStore.TryUpdate(compositeSessionController.InstanceIdentifier, mappingTables);

                return updated;
            }
            finally
            {
                mappingTablesLock.ExitWriteLock();
            }
        }

        private bool UpdateMappingTables()
        {
            var updated = false;

            foreach (var compositeSession in compositeSessionContainerController.CompositeSessions)
            {
                // Using |= means every session is rebuilt even after an earlier one reports a
                // change; each call takes and releases the write lock on its own.
                updated |= UpdateMappingTables(compositeSession);
            }

            return updated;
        }

        #endregion
    }
}
