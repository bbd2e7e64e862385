/*
 * Keeps, for every composite session, an array of per-lap mapping tables that translate between
 * timestamps and x-axis values, and answers range, position and sampling queries against them.
 * Tables are built from the session's laps, or as one table for the whole session when it has no
 * laps. They are rebuilt on construction, on mapping configuration or session parameter changes,
 * and every 0.1 s while any session is live. Each query looks up the session's array, then calls
 * MappingTablesAreUpToDate, which under the write lock lets each table refresh its mappings
 * through a cached per-session delegate and, if any changed, re-chains the absolute values across
 * laps; the query then searches the tables under the read lock. Most queries return zero, NaN or a
 * linear timestamp fill when the session has no tables or they cannot be brought up to date, and
 * overloads without a session argument forward to the container's primary composite session.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Timers;
using SELNEVO.Core;
using RENVINIX.Atlas.Platform.Interfaces.Data;

namespace RENVINIX.Atlas.Platform.Data
{
   /// <summary>
   /// Maps between time and a lap-based x axis for each composite session. The ConcurrentDictionary
   /// holds the per-session arrays, while mappingTablesLock guards work on the table contents and
   /// the replacement of an array, so dictionary lookups happen outside the lock and table searches
   /// inside it.
   /// </summary>
   internal sealed class LapBasedMappingTables : DisposableBase, IMappingTables
   {
      #region Constants

      /// <summary>
      /// Refresh rate of the update timer; the constructor turns it into a period of 1/10 s, so
      /// tables are rebuilt ten times a second while a session is live.
      /// </summary>
      private const long TimerIntervalHz = 10;

      /// <summary>
      /// Used by UpdateAbsoluteValues when a lap's first x value is below the previous lap's last
      /// one: a first value up to 1000 is kept as an offset into the new lap, while a larger one is
      /// dropped and the lap starts right at the running absolute total.
      /// </summary>
      private const double MaximumLapResetIncrement = 1000d;

      #endregion

      #region Fields

      private readonly ICompositeSessionContainerController compositeSessionContainerController;

      /// <summary>
      /// One delegate per CompositeSessionKey, created on first use and then reused, that fetches
      /// mapping output for a time range and raises MappingFailed on a range mapping failure. It is
      /// keyed by Key, while the tables are keyed by InstanceIdentifier.
      /// </summary>
      private readonly ConcurrentDictionary<CompositeSessionKey, Func<Int64, Int64, XAxisMappingOutputResult>> funcToGetXAxisMappingOutputOverRangeByKey;

      private readonly ILogger logger;

      /// <summary>
      /// Per-session arrays of mapping tables, one per lap in lap order, plus an optional trailing
      /// table. When tables are added the array is replaced rather than grown in place, so a caller
      /// that fetched an array earlier keeps reading the old one.
      /// </summary>
      private readonly ConcurrentDictionary<CompositeSessionIdentifier, IMappingTable[]> mappingTablesByIdentifier;
      /// <summary>
      /// Created with the default recursion policy, so a thread that holds the read lock cannot
      /// enter the write lock. Every query therefore calls MappingTablesAreUpToDate, which takes
      /// the write lock, before entering the read lock, and no read-locked block calls another
      /// query.
      /// </summary>
      private readonly ReaderWriterLockSlim mappingTablesLock = new ReaderWriterLockSlim();
      private readonly ITimestampService timestampService;
      /// <summary>
      /// Enabled only while at least one composite session is live; each tick runs
      /// UpdateMappingTables for all sessions.
      /// </summary>
      private readonly ITimer updateTimer;

      private readonly IXAxisMappingAdapter xAxisMapping;
      /// <summary>
      /// Set by Dispose so that the handlers are unhooked only once.
      /// </summary>
      private bool disposed;
      #endregion

      #region Constructors

      /// <summary>
      /// Subscribes to configuration, parameter and removal events before the first setup;
      /// SetupForAllSessions then builds tables for the sessions already present and decides
      /// whether the timer runs.
      /// </summary>
      public LapBasedMappingTables(IXAxisMappingAdapter xAxisMapping,
                                   ICompositeSessionContainerController compositeSessionContainerController,
                                   ITimestampService timestampService,
                                   ITimerFactory timerfactory,
                                   ILogger logger)
      {
         this.mappingTablesByIdentifier = new ConcurrentDictionary<CompositeSessionIdentifier, IMappingTable[]>();
         this.funcToGetXAxisMappingOutputOverRangeByKey = new ConcurrentDictionary<CompositeSessionKey, Func<Int64, Int64, XAxisMappingOutputResult>>();
         this.xAxisMapping = xAxisMapping;
         this.compositeSessionContainerController = compositeSessionContainerController;
         this.timestampService = timestampService;
         this.logger = logger;
         // Created with autoStart false, so nothing ticks until a live session enables it.
         this.updateTimer = timerfactory.Create(TimeSpan.FromSeconds(1.0 / TimerIntervalHz).ToNanoseconds(), autoStart:false);
         this.xAxisMapping.ConfigurationChanged += this.OnXAxisMappingConfigurationChanged;
         this.compositeSessionContainerController.ParametersChanged += HandleCompositeSessionParametersChanged;
         this.compositeSessionContainerController.CompositeSessionRemoving += HandleCompositeSessionRemoving;

         this.updateTimer.Elapsed += this.OnTimerElapsed;
         this.SetupForAllSessions();
      }

      #endregion

      #region IMappingTables Members

      public event EventHandler MappingFailed;
      public event EventHandler MappingSetupComplete;

      /// <summary>
      /// Returns the x-axis range covered by the lap tables that overlap the validated time range,
      /// or (0,0) when the range is invalid, the session has no entry, or its tables are empty or
      /// cannot be refreshed.
      /// </summary>
      public IGenericDataRange CalculateGenericRange(ICompositeSessionController compositeSession, Int64 rangeStart, Int64 rangeEnd)
      {
         if (!compositeSession.TryValidateTimeRange(rangeStart, rangeEnd, out IDataRange timeRange))
         {
            return new GenericDataRange(0, 0);
         }

         // A session has no entry until it is set up, and has none again after DropCache.
         if (!this.mappingTablesByIdentifier.TryGetValue(compositeSession.InstanceIdentifier, out IMappingTable[] mappingTablesSlice))
         {
            return new GenericDataRange(0, 0);
         }

         // Refreshes the tables and their absolute values before the read lock is taken. An empty
         // array means the session is registered but its tables have not been built yet, for
         // example between registration and the first UpdateMappingTables.
         if (mappingTablesSlice.Length == 0 || !this.MappingTablesAreUpToDate(mappingTablesSlice, compositeSession))
         {
            return new GenericDataRange(0, 0);
         }

         try
         {
            this.mappingTablesLock.EnterReadLock();
            // Narrows the array to the tables that overlap the validated start and end; the
            // session state is passed to the search as well.
            mappingTablesSlice = mappingTablesSlice.GetMappingTablesCoveringTimeRange(timeRange.Start, timeRange.End, compositeSession.State);
         }
         finally
         {
            this.mappingTablesLock.ExitReadLock();
         }

         // Computed outside the lock on the narrowed array.
         return mappingTablesSlice.CalculateGenericRange(timeRange.Start, timeRange.End);
      }

      /// <summary>
      /// Overloads without a session use the primary composite session and return the same (0,0)
      /// result when there is none.
      /// </summary>
      public IGenericDataRange CalculateGenericRange(Int64 rangeStart, Int64 rangeEnd)
      {
         if (this.compositeSessionContainerController.PrimaryCompositeSession is ICompositeSessionController primaryCompositeSession)
         {
            return this.CalculateGenericRange(primaryCompositeSession, rangeStart, rangeEnd);
         }

         return new GenericDataRange(0, 0);
      }

      /// <summary>
      /// Pans from lastStartTime by relativeMovement along the x axis and returns the timestamp
      /// reached. Example: if lastStartTime lies at absolute value 6200 and the direction is Right
      /// with a movement of 300, the target is 6500, which GetTimeFromAbsoluteValue turns back into
      /// a timestamp; Left would give 5900. Returns 0 when the session has no usable tables or
      /// lastStartTime is in no lap.
      /// </summary>
      public Int64 CalculateTimeFromValue(ICompositeSessionController compositeSession,
                                          Int64 lastStartTime,
                                          PanningDirection direction,
                                          Double relativeMovement)
      {
         if (!this.mappingTablesByIdentifier.TryGetValue(compositeSession.InstanceIdentifier, out IMappingTable[] mappingTableSlice))
         {
            return 0;
         }

         if (!this.MappingTablesAreUpToDate(mappingTableSlice, compositeSession))
         {
            return 0;
         }

         Int32 currentLapIndex;
         try
         {
            this.mappingTablesLock.EnterReadLock();
            // Uses the lap-time based search; a result outside 0 to Length - 1 means no lap
            // contains lastStartTime.
            currentLapIndex = mappingTableSlice.GetIndexOfMappingTableContainingTimestampUsingLapTimes(lastStartTime);
         }
         finally
         {
            this.mappingTablesLock.ExitReadLock();
         }

         if (currentLapIndex < 0 || currentLapIndex >= mappingTableSlice.Length)
         {
            return 0;
         }

         // Called only after the read lock is released, because this method takes the write lock
         // through MappingTablesAreUpToDate.
         var absoluteAxisValue = this.GetAbsoluteAxisValueIntoSessionAtTimestamp(compositeSession, lastStartTime);
         switch (direction)
         {
            case PanningDirection.Right:
               absoluteAxisValue += relativeMovement;
               break;
            case PanningDirection.Left:
               absoluteAxisValue -= relativeMovement;
               break;
            default:
               // Any direction other than Left or Right is rejected with an exception.
               throw new ArgumentOutOfRangeException(nameof(direction), direction, null);
         }

         // The result is passed as the absolute value into the session.
         return this.GetTimeFromAbsoluteValue(compositeSession, absoluteAxisValue);
      }

      /// <summary>
      /// actualPosition is forwarded as the relative movement of the session overload.
      /// </summary>
      public Int64 CalculateTimeFromValue(Int64 lastStartTime, PanningDirection direction, Double actualPosition)
      {
         if (!(this.compositeSessionContainerController.PrimaryCompositeSession is ICompositeSessionController primaryCompositeSession))
         {
            return 0;
         }

         return this.CalculateTimeFromValue(primaryCompositeSession, lastStartTime, direction, actualPosition);
      }

      /// <summary>
      /// Returns 0 when there is no primary composite session.
      /// </summary>
      public Double GetAbsoluteAxisValueIntoSessionAtTimestamp(Int64 timestamp)
      {
         var primaryCompositeSessionController = this.compositeSessionContainerController.PrimaryCompositeSession;
         if (primaryCompositeSessionController == null)
         {
            return 0.0;
         }

         return this.GetAbsoluteAxisValueIntoSessionAtTimestamp(primaryCompositeSessionController, timestamp);
      }

      /// <summary>
      /// Converts a timestamp to its absolute x-axis position across the whole session. The lap
      /// table maps the timestamp to a lap value, subtracting the lap's FirstValue gives the
      /// distance into the lap, and adding FirstAbsoluteValue places it in the session. Example: a
      /// lap with FirstValue 0 and FirstAbsoluteValue 5000 that maps the timestamp to 1200 yields
      /// 6200.
      /// </summary>
      public Double GetAbsoluteAxisValueIntoSessionAtTimestamp(ICompositeSessionController compositeSession, Int64 timestamp)
      {
         if (!this.mappingTablesByIdentifier.TryGetValue(compositeSession.InstanceIdentifier, out IMappingTable[] mappingTables))
         {
            return 0.0;
         }

         if (!this.MappingTablesAreUpToDate(mappingTables, compositeSession))
         {
            return 0.0;
         }

         Int32 index;

         try
         {
            this.mappingTablesLock.EnterReadLock();
            index = mappingTables.GetIndexOfMappingTableContainingTimestampUsingLapTimes(timestamp);
         }
         finally
         {
            // The exit is guarded so the finally block only releases a lock this thread actually
            // holds.
            if (this.mappingTablesLock.IsReadLockHeld)
            {
               this.mappingTablesLock.ExitReadLock();
            }
         }

         // Index validity is checked here, as in GetLapLength.
         if (index < 0)
         {
            return 0.0;
         }

         var immutableMappingTable = mappingTables[index].AsImmutable();
         return immutableMappingTable[timestamp] - immutableMappingTable.FirstValue + immutableMappingTable.FirstAbsoluteValue;
      }

      /// <summary>
      /// Returns one x-axis range per lap table that overlaps the validated time range, running
      /// from the table's FirstValue (raised to 0 if negative) to its LastValue. Every failure case
      /// returns a single (0,0) range rather than an empty array.
      /// </summary>
      public IGenericDataRange[] GetGenericRangesForLapsInRange(ICompositeSessionController compositeSession, Int64 rangeStart, Int64 rangeEnd)
      {
         if (!compositeSession.TryValidateTimeRange(rangeStart, rangeEnd, out IDataRange timeRange))
         {
            return new[] { new GenericDataRange(0, 0) };
         }

         if (!this.mappingTablesByIdentifier.TryGetValue(compositeSession.InstanceIdentifier, out IMappingTable[] mappingTablesSlice))
         {
            return new[] { new GenericDataRange(0, 0) };
         }

         if (mappingTablesSlice.Length == 0 || !this.MappingTablesAreUpToDate(mappingTablesSlice, compositeSession))
         {
            return new[] { new GenericDataRange(0, 0) };
         }

         try
         {
            this.mappingTablesLock.EnterReadLock();
            mappingTablesSlice = mappingTablesSlice.GetMappingTablesCoveringTimeRange(timeRange.Start, timeRange.End, compositeSession.State);
         }
         finally
         {
            this.mappingTablesLock.ExitReadLock();
         }

         if (mappingTablesSlice.Length == 0)
         {
            return new[] { new GenericDataRange(0, 0) };
         }

         return mappingTablesSlice.Select(mappingTable =>
                                          {
                                             var immutableMappingTable = mappingTable.AsImmutable();
                                             // Math.Max clips a negative first value, so a lap
                                             // whose table starts at -15 reports a range starting
                                             // at 0.
                                             return new GenericDataRange(Math.Max(0, immutableMappingTable.FirstValue), immutableMappingTable.LastValue);
                                          })
                                  .ToArray();
      }

      public IGenericDataRange[] GetGenericRangesForLapsInRange(Int64 rangeStart, Int64 rangeEnd)
      {
         if (!(this.compositeSessionContainerController.PrimaryCompositeSession is ICompositeSessionController primaryCompositeSession))
         {
            return new[] { new GenericDataRange(0, 0) };
         }

         return this.GetGenericRangesForLapsInRange(primaryCompositeSession, rangeStart, rangeEnd);
      }

      /// <summary>
      /// Returns the total x-axis change of the lap containing the timestamp, found by lap times,
      /// or 0 when no lap contains it or the tables are unavailable.
      /// </summary>
      public Double GetLapLength(ICompositeSessionController compositeSession, Int64 timestamp)
      {
         if (!this.mappingTablesByIdentifier.TryGetValue(compositeSession.InstanceIdentifier, out IMappingTable[] mappingTables))
         {
            return 0.0;
         }

         if (!this.MappingTablesAreUpToDate(mappingTables, compositeSession))
         {
            return 0.0;
         }

         Int32 index;

         try
         {
            this.mappingTablesLock.EnterReadLock();
            index = mappingTables.GetIndexOfMappingTableContainingTimestampUsingLapTimes(timestamp);
         }
         finally
         {
            if (this.mappingTablesLock.IsReadLockHeld)
            {
               this.mappingTablesLock.ExitReadLock();
            }
         }

         if (index < 0)
         {
            return 0.0;
         }

         var mappingTable = mappingTables[index];
         return mappingTable.AsImmutable().TotalChange;
      }

      /// <summary>
      /// Returns the StartTime of the table containing the timestamp. Unlike the other timestamp
      /// lookups, this one uses GetIndexOfMappingTableContainingTimestamp rather than the lap-time
      /// based search.
      /// </summary>
      public Int64 GetLapStartTime(ICompositeSessionController compositeSession, Int64 timestamp)
      {
         if (!this.mappingTablesByIdentifier.TryGetValue(compositeSession.InstanceIdentifier, out IMappingTable[] mappingTables))
         {
            return 0L;
         }

         if (!this.MappingTablesAreUpToDate(mappingTables, compositeSession))
         {
            return 0L;
         }

         Int32 index;

         try
         {
            this.mappingTablesLock.EnterReadLock();
            index = mappingTables.GetIndexOfMappingTableContainingTimestamp(timestamp);
         }
         finally
         {
            this.mappingTablesLock.ExitReadLock();
         }

         if (index < 0)
         {
            return 0L;
         }

         var mappingTable = mappingTables[index];
         return mappingTable.StartTime;
      }

      public Int64 GetLapStartTime(Int64 timestamp)
      {
         if (!(this.compositeSessionContainerController.PrimaryCompositeSession is ICompositeSessionController primaryCompositeSession))
         {
            return 0L;
         }

         return this.GetLapStartTime(primaryCompositeSession, timestamp);
      }

      /// <summary>
      /// Returns how far the current lap's table, evaluated at the next lap's LapStartTime, lies
      /// beyond the current lap's LastValue, but only when there is a positive gap before the next
      /// lap. The gap is the rise from this lap's LastValue to the next lap's FirstValue, or the
      /// next FirstValue alone when that is lower, meaning the axis restarted. Unlike most queries,
      /// this reads the cached tables as they stand without calling MappingTablesAreUpToDate.
      /// </summary>
      public Double GetLapXAxisEndOffset(ICompositeSessionController compositeSession, Int32 lapIndex)
      {
         Double lapXAxisEndOffset = 0;

         if (!this.mappingTablesByIdentifier.TryGetValue(compositeSession.InstanceIdentifier, out IMappingTable[] mappingTables))
         {
            return 0.0;
         }

         // The last lap has no following lap, so it and any index past it give 0. An empty array
         // also returns here, because Length - 1 is -1.
         if (lapIndex >= mappingTables.Length - 1)
         {
            return 0.0;
         }

         try
         {
            this.mappingTablesLock.EnterReadLock();
            var currentLapMappingTable = mappingTables[lapIndex].AsImmutable();
            var nextLapMappingTable = mappingTables[lapIndex + 1].AsImmutable();
            var lapXAxisLastValue = currentLapMappingTable.LastValue;
            var nextLapXAxisFirstValue = nextLapMappingTable.FirstValue;
            var intervalBetweenLaps = 0.0;
            // Example: a LastValue of 3000 and a next FirstValue of 3050 give a gap of 50; a next
            // FirstValue of 10 gives a gap of 10.
            if (nextLapXAxisFirstValue >= lapXAxisLastValue)
            {
               intervalBetweenLaps = nextLapXAxisFirstValue - lapXAxisLastValue;
            }
            else
            {
               intervalBetweenLaps = nextLapXAxisFirstValue;
            }

            if (intervalBetweenLaps > 0)
            {
               // Example: if the current table maps the next lap's start time to 3020 and
               // LastValue is 3000, the offset is 3020 - 3000 = 20.
               var nextLapXAxisStartValue = currentLapMappingTable[mappingTables[lapIndex + 1].LapStartTime];
               lapXAxisEndOffset = nextLapXAxisStartValue - lapXAxisLastValue;
            }
         }
         finally
         {
            this.mappingTablesLock.ExitReadLock();
         }

         return lapXAxisEndOffset;
      }

      /// <summary>
      /// Returns the FirstValue of the lap table at lapIndex, or 0 when the session has no entry or
      /// the index is past the end. The table is not refreshed first.
      /// </summary>
      public Double GetLapXAxisStart(ICompositeSessionController compositeSession, Int32 lapIndex)
      {
         Double lapXAxisStart = 0;
         if (!this.mappingTablesByIdentifier.TryGetValue(compositeSession.InstanceIdentifier, out IMappingTable[] mappingTables))
         {
            return 0.0;
         }

         if (lapIndex >= mappingTables.Length)
         {
            return 0.0;
         }

         try
         {
            this.mappingTablesLock.EnterReadLock();
            lapXAxisStart = mappingTables[lapIndex].AsImmutable().FirstValue;
         }
         finally
         {
            this.mappingTablesLock.ExitReadLock();
         }

         return lapXAxisStart;
      }

      /// <summary>
      /// Mirrors GetLapXAxisEndOffset from the other side. It takes the gap between the previous
      /// lap's LastValue and this lap's FirstValue, less the part of it the previous lap's table
      /// already covers up to this lap's LapStartTime.
      /// </summary>
      public Double GetLapXAxisStartOffset(ICompositeSessionController compositeSession, Int32 lapIndex)
      {
         Double lapXAxisStartOffset = 0;

         if (!this.mappingTablesByIdentifier.TryGetValue(compositeSession.InstanceIdentifier, out IMappingTable[] mappingTables))
         {
            return 0.0;
         }

         // The first lap has no predecessor, so index 0 gives 0, as does any index past the end.
         if (lapIndex >= mappingTables.Length || lapIndex == 0)
         {
            return 0.0;
         }

         try
         {
            this.mappingTablesLock.EnterReadLock();
            var currentLapMappingTable = mappingTables[lapIndex].AsImmutable();
            var previousLapMappingTable = mappingTables[lapIndex - 1].AsImmutable();
            var lapXAxisFirstValue = currentLapMappingTable.FirstValue;
            var previousLapXAxisLastValue = previousLapMappingTable.LastValue;
            var intervalBetweenLaps = 0.0;
            if (lapXAxisFirstValue >= previousLapXAxisLastValue)
            {
               intervalBetweenLaps = lapXAxisFirstValue - previousLapXAxisLastValue;
            }
            else
            {
               intervalBetweenLaps = lapXAxisFirstValue;
            }

            if (intervalBetweenLaps > 0)
            {
               var previousLapXAxisStartValue = previousLapMappingTable[mappingTables[lapIndex].LapStartTime];
               // Example: a previous LastValue of 3000 and this FirstValue of 3050 give a gap of
               // 50; if the previous table maps this lap's start time to 3020, the offset is 50 -
               // (3020 - 3000) = 30.
               lapXAxisStartOffset = intervalBetweenLaps - (previousLapXAxisStartValue - previousLapXAxisLastValue);
            }
         }
         finally
         {
            this.mappingTablesLock.ExitReadLock();
         }

         return lapXAxisStartOffset;
      }

      /// <summary>
      /// Fills mappedTimestamps with samples spaced evenly along the x axis and stores each
      /// sample's x value; the GetMappedTimestampsInRange overloads store the spacing instead.
      /// </summary>
      public void GetMappedTimestampsAndValuesInRange(ICompositeSessionController compositeSession,
                                                      Int64 rangeStart,
                                                      Int64 rangeEnd,
                                                      Int32 numberOfSamples,
                                                      Double desiredValuesInterval,
                                                      TimestampValuesBase mappedTimestamps)
      {
         this.GetMappedTimestampsInRange(compositeSession, rangeStart, rangeEnd, numberOfSamples, desiredValuesInterval, mappedTimestamps, true);
      }

      public void GetMappedTimestampsAndValuesInRange(Int64 rangeStart,
                                                      Int64 rangeEnd,
                                                      Int32 numberOfSamples,
                                                      Double desiredValuesInterval,
                                                      TimestampValuesBase mappedTimestamps)
      {
         // Without a primary session the buffer is filled with evenly spaced timestamps instead.
         if (!(this.compositeSessionContainerController.PrimaryCompositeSession is ICompositeSessionController primaryCompositeSession))
         {
            this.timestampService.GenerateLinearTimestamps(rangeStart, rangeEnd, numberOfSamples, mappedTimestamps);
            return;
         }

         this.GetMappedTimestampsInRange(primaryCompositeSession, rangeStart, rangeEnd, numberOfSamples, desiredValuesInterval, mappedTimestamps, true);
      }

      public void GetMappedTimestampsInRange(ICompositeSessionController compositeSession,
                                             Int64 rangeStart,
                                             Int64 rangeEnd,
                                             Int32 numberOfSamples,
                                             Double desiredValuesInterval,
                                             TimestampValuesBase mappedTimestamps)
      {
         this.GetMappedTimestampsInRange(compositeSession, rangeStart, rangeEnd, numberOfSamples, desiredValuesInterval, mappedTimestamps, false);
      }

      public void GetMappedTimestampsInRange(Int64 rangeStart,
                                             Int64 rangeEnd,
                                             Int32 numberOfSamples,
                                             Double desiredValuesInterval,
                                             TimestampValuesBase mappedTimestamps)
      {
         if (!(this.compositeSessionContainerController.PrimaryCompositeSession is ICompositeSessionController primaryCompositeSession))
         {
            this.timestampService.GenerateLinearTimestamps(rangeStart, rangeEnd, numberOfSamples, mappedTimestamps);
            return;
         }

         this.GetMappedTimestampsInRange(primaryCompositeSession, rangeStart, rangeEnd, numberOfSamples, desiredValuesInterval, mappedTimestamps, false);
      }

      /// <summary>
      /// Returns the lap tables that cover the validated range. Unlike the other queries, every
      /// failure case throws instead of returning a default.
      /// </summary>
      public IMappingTable[] GetMappingTableSlice(ICompositeSessionController compositeSession, Int64 rangeStart, Int64 rangeEnd)
      {
         if (!compositeSession.TryValidateTimeRange(rangeStart, rangeEnd, out IDataRange timeRange))
         {
            throw new ArgumentOutOfRangeException();
         }

         if (!this.mappingTablesByIdentifier.TryGetValue(compositeSession.InstanceIdentifier, out IMappingTable[] mappingTablesSlice))
         {
            throw new ArgumentException();
         }

         if (mappingTablesSlice.Length == 0 || !this.MappingTablesAreUpToDate(mappingTablesSlice, compositeSession))
         {
            throw new ArgumentException();
         }

         try
         {
            this.mappingTablesLock.EnterReadLock();
            return mappingTablesSlice.GetMappingTablesCoveringTimeRange(timeRange.Start, timeRange.End, compositeSession.State);
         }
         finally
         {
            this.mappingTablesLock.ExitReadLock();
         }
      }

      /// <summary>
      /// Returns the FirstAbsoluteValue of the first table that has data, skipping leading empty
      /// tables. Returns 0 when no table has data or the tables are unavailable.
      /// </summary>
      public Double GetSessionStartingAbsoluteValue(ICompositeSessionController session)
      {
         if (!this.mappingTablesByIdentifier.TryGetValue(session.InstanceIdentifier, out IMappingTable[] mappingTables))
         {
            return 0.0;
         }

         if (!this.MappingTablesAreUpToDate(mappingTables, session))
         {
            return 0.0;
         }

         for (var tableIndex = 0; tableIndex < mappingTables.Length; tableIndex++)
         {
            if (mappingTables[tableIndex].HasData)
            {
               return mappingTables[tableIndex].AsImmutable().FirstAbsoluteValue;
            }
         }

         return 0.0;
      }

      /// <summary>
      /// Inverse of GetAbsoluteAxisValueIntoSessionAtTimestamp: it finds the table whose absolute
      /// range holds the value, turns the value into that table's lap value and maps it to a
      /// timestamp. Every table except the last owns the half-open range from its
      /// FirstAbsoluteValue up to the next table's; the last table owns its own closed range.
      /// </summary>
      public Int64 GetTimeFromAbsoluteValue(ICompositeSessionController session, Double axisAbsoluteValue)
      {
         if (!this.mappingTablesByIdentifier.TryGetValue(session.InstanceIdentifier, out IMappingTable[] mappingTables))
         {
            return 0;
         }

         // A list copy of the array; the tables in it are the same objects that the refresh below
         // updates.
         var mappingTableList = new List<IMappingTable>(mappingTables);
         if (!this.MappingTablesAreUpToDate(mappingTables, session))
         {
            return 0L;
         }

         // Values before the session's first absolute value are raised to it. A NaN input stays
         // NaN, matches none of the ranges below and ends at the error log.
         axisAbsoluteValue = Math.Max(this.GetSessionStartingAbsoluteValue(session), axisAbsoluteValue);

         if (mappingTableList.Count > 0)
         {
            var firstMappingTable = mappingTableList[0].AsImmutable();
            // Values outside the tables' overall absolute span are handed straight to the first or
            // last table's value-to-time indexer.
            if (axisAbsoluteValue < firstMappingTable.FirstAbsoluteValue)
            {
               return firstMappingTable[axisAbsoluteValue];
            }

            var lastMappingTable = mappingTableList[mappingTableList.Count - 1].AsImmutable();
            if (axisAbsoluteValue > lastMappingTable.LastAbsoluteValue)
            {
               return lastMappingTable[axisAbsoluteValue];
            }
         }

         for (var tableIndex = 0; tableIndex < mappingTableList.Count; tableIndex++)
         {
            var mappingTable = mappingTableList[tableIndex];
            //For the last one only
            if (tableIndex == mappingTableList.Count - 1)
            {
               var localMappingTable = mappingTable.AsImmutable();
               double minAsoluteValue = localMappingTable.FirstAbsoluteValue;
               double maxAsoluteValue = localMappingTable.LastAbsoluteValue;

               // The upper bound is inclusive here, so the session's final absolute value still
               // maps to a time.
               if (axisAbsoluteValue >= minAsoluteValue && axisAbsoluteValue <= maxAsoluteValue)
               {
                  var valueIntoPreviousLap = axisAbsoluteValue - localMappingTable.FirstAbsoluteValue;
                  return localMappingTable[localMappingTable.FirstValue + valueIntoPreviousLap];
               }
            }
            else
            {
               var localMappingTable = mappingTable.AsImmutable();
               var nextMappingTable = mappingTableList[tableIndex + 1].AsImmutable();
               double minAsoluteValue = localMappingTable.FirstAbsoluteValue;
               double maxAsoluteValue = nextMappingTable.FirstAbsoluteValue;
               // The upper bound is exclusive, so a value equal to the next table's
               // FirstAbsoluteValue belongs to the next table.
               if (axisAbsoluteValue >= minAsoluteValue && axisAbsoluteValue < maxAsoluteValue)
               {
                  // Example: with FirstValue 0 and FirstAbsoluteValue 5000, a target of 6200 gives
                  // a lap value of 1200 to look up.
                  var valueIntoPreviousLap = axisAbsoluteValue - localMappingTable.FirstAbsoluteValue;
                  return localMappingTable[localMappingTable.FirstValue + valueIntoPreviousLap];
               }
            }
         }

         // Reached only when no table range holds the value; the caller then receives 0.
         this.logger.Error($"LapBasedMappingTables.GetTimeFromAbsoluteValue Impossible to convert the value {axisAbsoluteValue}");

         return 0L;
      }

      /// <summary>
      /// Explicit interface member. The primary session may be null, which the session overload
      /// turns into 0.
      /// </summary>
      Double IMappingTables.GetValueIntoLapOf(Int64 timestamp)
      {
         return this.GetValueIntoLapOf(this.compositeSessionContainerController.PrimaryCompositeSession, timestamp);
      }

      /// <summary>
      /// Returns the lap-relative x value at the timestamp, without the absolute offset that
      /// GetAbsoluteAxisValueIntoSessionAtTimestamp adds.
      /// </summary>
      public Double GetValueIntoLapOf(ICompositeSessionController compositeSession, Int64 timestamp)
      {
         if(compositeSession == null)
         {
            return 0;
         }
         if (!this.mappingTablesByIdentifier.TryGetValue(compositeSession.InstanceIdentifier, out IMappingTable[] mappingTables))
         {
            return 0.0;
         }

         if (!this.MappingTablesAreUpToDate(mappingTables, compositeSession))
         {
            return 0.0;
         }

         Int32 index;
         try
         {
            this.mappingTablesLock.EnterReadLock();
            index = mappingTables.GetIndexOfMappingTableContainingTimestampUsingLapTimes(timestamp);
         }
         finally
         {
            if (this.mappingTablesLock.IsReadLockHeld)
            {
               this.mappingTablesLock.ExitReadLock();
            }
         }

         if (index < 0)
         {
            return 0.0;
         }

         var mappingTable = mappingTables[index];
         return mappingTable.AsImmutable()[timestamp];
      }

      /// <summary>
      /// Returns the timestamp at a fraction of the x-axis span of the validated range, or 0 on
      /// failure.
      /// </summary>
      public Int64 TimeFromFractionOfRange(ICompositeSessionController compositeSession,
                                           long rangeStart,
                                           long rangeEnd,
                                           Double fractionOfRange)
      {
         if (!compositeSession.TryValidateTimeRange(rangeStart, rangeEnd, out IDataRange timeRange))
         {
            return 0;
         }

         return this.GetTimestampValuePairFromFractionOfRange(compositeSession, timeRange.Start, timeRange.End, fractionOfRange)
                    .Key;
      }

      public Int64 TimeFromFractionOfRange(long rangeStart, long rangeEnd, Double fractionOfRange)
      {
         if (!(this.compositeSessionContainerController.PrimaryCompositeSession is ICompositeSessionController primaryCompositeSession))
         {
            return 0;
         }

         return this.TimeFromFractionOfRange(primaryCompositeSession, rangeStart, rangeEnd, fractionOfRange);
      }

      /// <summary>
      /// Same lookup, returning the x value instead. An invalid range gives NaN, while failures
      /// inside the pair lookup still give 0.
      /// </summary>
      public Double ValueFromFractionOfRange(ICompositeSessionController compositeSession,
                                             long rangeStart,
                                             long rangeEnd,
                                             Double fractionOfRange)
      {
         if (!compositeSession.TryValidateTimeRange(rangeStart, rangeEnd, out IDataRange timeRange))
         {
            return double.NaN;
         }

         return this.GetTimestampValuePairFromFractionOfRange(compositeSession, timeRange.Start, timeRange.End, fractionOfRange)
                    .Value;
      }

      public Double ValueFromFractionOfRange(long rangeStart, long rangeEnd, Double fractionOfRange)
      {
         if (!(this.compositeSessionContainerController.PrimaryCompositeSession is ICompositeSessionController primaryCompositeSession))
         {
            return double.NaN;
         }

         return this.ValueFromFractionOfRange(primaryCompositeSession, rangeStart, rangeEnd, fractionOfRange);
      }

      #endregion

      #region Methods
      /// <summary>
      /// Only unhooks the event handlers and stops the timer; any later call returns at once
      /// through the disposed flag.
      /// </summary>
      protected override void Dispose(Boolean disposing)
      {
         if (this.disposed || !disposing)
         {
            return;
         }

         this.xAxisMapping.ConfigurationChanged -= this.OnXAxisMappingConfigurationChanged;
         this.updateTimer.Elapsed -= this.OnTimerElapsed;
         this.updateTimer.Enabled = false;
         this.compositeSessionContainerController.ParametersChanged -= HandleCompositeSessionParametersChanged;
         this.compositeSessionContainerController.CompositeSessionRemoving -= HandleCompositeSessionRemoving;

         this.disposed = true;
      }

      /// <summary>
      /// Builds the delegate for a session key and caches it. The delegate queries the x-axis
      /// mapped data source over the time range and raises MappingFailed each time the result code
      /// is CouldNotMapXToV_Range, while still returning the result to the table.
      /// </summary>
      private Func<long, long, XAxisMappingOutputResult> CreateFuncToGetXAxisMappingOutputOverRangeFor(CompositeSessionKey compositeSessionKey)
      {
         if(!this.funcToGetXAxisMappingOutputOverRangeByKey.TryGetValue(compositeSessionKey, out Func<Int64, Int64, XAxisMappingOutputResult> retVal))
         {
            retVal = (startTime, endTime) =>
                     {
                        var result = this.xAxisMapping.XAxisMappedDataSource.GetXAxisMappingOutputOverRange(compositeSessionKey, startTime, endTime);
                        if (result.Code == XAxisMappingOutputResultCode.CouldNotMapXToV_Range)
                        {
                           MappingFailed?.Invoke(this, EventArgs.Empty);
                        }

                        return result;
                     };
            this.funcToGetXAxisMappingOutputOverRangeByKey[compositeSessionKey] = retVal;
         }

         return retVal;
      }

      /// <summary>
      /// Removes the table array of every current session; queries then return their defaults until
      /// setup adds the sessions again.
      /// </summary>
      private void DropCache()
      {
         foreach (var session in this.compositeSessionContainerController.CompositeSessions)
         {
            this.DropCache(session.InstanceIdentifier);
         }
      }

      private void DropCache(CompositeSessionIdentifier identifier)
      {
         try
         {
            this.mappingTablesLock.EnterWriteLock();
            // Taken under the write lock, so the removal waits for any table search already in
            // progress.
            this.mappingTablesByIdentifier.TryRemove(identifier, out IMappingTable[] _);
         }
         finally
         {
            this.mappingTablesLock.ExitWriteLock();
         }
      }

      /// <summary>
      /// Returns the cached delegate, or creates and caches one.
      /// </summary>
      private Func<Int64, Int64, XAxisMappingOutputResult> GetFuncToGetXAxisMappingOutputOverRangeFor(CompositeSessionKey compositeSessionKey)
      {
         return this.funcToGetXAxisMappingOutputOverRangeByKey.TryGetValue(compositeSessionKey, out Func<Int64, Int64, XAxisMappingOutputResult> retVal) ? retVal : this.CreateFuncToGetXAxisMappingOutputOverRangeFor(compositeSessionKey);
      }

      /// <summary>
      /// Samples numberOfSamples points along the x axis, desiredValuesInterval apart, starting at
      /// the absolute position of the range start, and writes each point's timestamp into
      /// mappedTimestamps.Timestamp. TimestampValues receives either each point's lap value or,
      /// when populateActualValues is false, the interval. The buffer must hold at least
      /// numberOfSamples entries.
      /// </summary>
      private void GetMappedTimestampsInRange(ICompositeSessionController compositeSession,
                                              Int64 rangeStart,
                                              Int64 rangeEnd,
                                              Int32 numberOfSamples,
                                              Double desiredValuesInterval,
                                              TimestampValuesBase mappedTimestamps,
                                              Boolean populateActualValues)
      {
         if (!compositeSession.TryValidateTimeRange(rangeStart, rangeEnd, out IDataRange timeRange))
         {
            this.timestampService.GenerateLinearTimestamps(rangeStart, rangeEnd, numberOfSamples, mappedTimestamps);
            return;
         }

         if (!this.mappingTablesByIdentifier.TryGetValue(compositeSession.InstanceIdentifier, out IMappingTable[] mappingTablesSlice))
         {
            // An unknown session leaves the buffer unchanged, unlike the other failure paths,
            // which fill it linearly.
            return;
         }

         if (mappingTablesSlice.Length == 0 || !this.MappingTablesAreUpToDate(mappingTablesSlice, compositeSession))
         {
            this.timestampService.GenerateLinearTimestamps(rangeStart, rangeEnd, numberOfSamples, mappedTimestamps);
            return;
         }

         try
         {
            this.mappingTablesLock.EnterReadLock();
            mappingTablesSlice = mappingTablesSlice.GetMappingTablesCoveringTimeRange(timeRange.Start, timeRange.End, compositeSession.State);
         }
         finally
         {
            this.mappingTablesLock.ExitReadLock();
         }


         if (mappingTablesSlice.Length == 0)
         {
            this.timestampService.GenerateLinearTimestamps(rangeStart, rangeEnd, numberOfSamples, mappedTimestamps);
            return;
         }

         // The absolute position at the range start; each sample moves it one interval forward.
         var currentTimestampValue = this.GetAbsoluteAxisValueIntoSessionAtTimestamp(compositeSession, timeRange.Start);
         var valuesError = 0.0;
         var valuesInterval = desiredValuesInterval;
         var tableIndex = 0;
         var currentMappingTable = mappingTablesSlice[tableIndex].AsImmutable();
         var lastAbsoluteValue = currentMappingTable.LastAbsoluteValue;
         for (var i = 0; i < numberOfSamples; i++)
         {
            // Converts the running absolute position into the current lap's value. Example:
            // FirstValue 0, FirstAbsoluteValue 5000 and a position of 5250 give 250.
            var fVI = currentMappingTable.FirstValue + (currentTimestampValue - currentMappingTable.FirstAbsoluteValue);
            if (populateActualValues)
            {
               mappedTimestamps.TimestampValues[i] = fVI;
            }
            else
            {
               mappedTimestamps.TimestampValues[i] = valuesInterval;
            }

            // Rounding to 6 decimal places removes differences below one millionth that the
            // running sum can leave before the table maps the value back to a timestamp.
            mappedTimestamps.Timestamp[i] = currentMappingTable[Math.Round(fVI, 6)];

            // Compensated summation: valuesError holds the rounding lost when the adjusted
            // interval is added to fVI, and it is subtracted from the next interval.
            var adjustedValuesInterval = valuesInterval - valuesError;
            var tempSum = fVI + adjustedValuesInterval;
            valuesError = tempSum - fVI - adjustedValuesInterval;
            currentTimestampValue += adjustedValuesInterval;
            // Moves at most one table forward per sample, once the position passes the current
            // table's LastAbsoluteValue; on the last table the position keeps advancing within it.
            // Example: with an interval of 10 from 5000 and a LastAbsoluteValue of 5995, the
            // switch happens when the position reaches 6000.
            if (currentTimestampValue > lastAbsoluteValue && tableIndex + 1 < mappingTablesSlice.Length)
            {
               currentMappingTable = mappingTablesSlice[++tableIndex].AsImmutable();
               lastAbsoluteValue = currentMappingTable.LastAbsoluteValue;
            }
         }
      }

      /// <summary>
      /// Primary-session form of the lookup below; returns (0, 0.0) when there is no primary
      /// session.
      /// </summary>
      private KeyValuePair<Int64, Double> GetTimestampValuePairFromFractionOfRange(Int64 rangeStart, Int64 rangeEnd, Double fractionOfRange)
      {
         if (!(this.compositeSessionContainerController.PrimaryCompositeSession is ICompositeSessionController primaryCompositeSession))
         {
            return new KeyValuePair<Int64, Double>(0, 0.0);
         }

         return this.GetTimestampValuePairFromFractionOfRange(primaryCompositeSession, rangeStart, rangeEnd, fractionOfRange);
      }

      /// <summary>
      /// Finds the point at fractionOfRange of the x-axis span of the covering lap tables and
      /// returns its timestamp and value. The target is walked through the tables in order, with
      /// each table's extent subtracted until it falls inside one. Any failure, or a target that
      /// fits no table, gives (0, 0.0).
      /// </summary>
      private KeyValuePair<Int64, Double> GetTimestampValuePairFromFractionOfRange(ICompositeSessionController compositeSession, Int64 rangeStart, Int64 rangeEnd, Double fractionOfRange)
      {
         if (!compositeSession.TryValidateTimeRange(rangeStart, rangeEnd, out IDataRange timeRange))
         {
            return new KeyValuePair<Int64, Double>(0, 0.0);
         }

         if (!this.mappingTablesByIdentifier.TryGetValue(compositeSession.InstanceIdentifier, out IMappingTable[] mappingTablesSlice))
         {
            return new KeyValuePair<Int64, Double>(0, 0.0);
         }

         if (mappingTablesSlice.Length == 0 || !this.MappingTablesAreUpToDate(mappingTablesSlice, compositeSession))
         {
            return new KeyValuePair<Int64, Double>(0, 0.0);
         }

         try
         {
            this.mappingTablesLock.EnterReadLock();
            mappingTablesSlice = mappingTablesSlice.GetMappingTablesCoveringTimeRange(timeRange.Start, timeRange.End, compositeSession.State);
         }
         finally
         {
            this.mappingTablesLock.ExitReadLock();
         }

         if (mappingTablesSlice.Length == 0)
         {
            return new KeyValuePair<Int64, Double>(0, 0.0);
         }

         var absoluteRange = mappingTablesSlice.CalculateGenericRange(timeRange.Start, timeRange.End);
         // Example: a range starting at 100 with a length of 2000 and a fraction of 0.25 gives a
         // target of 600.
         var totalValue = absoluteRange.Start + (fractionOfRange * absoluteRange.Length);

         var firstMappingTable = mappingTablesSlice[0].AsImmutable();
         var firstAbsoluteValue = firstMappingTable.FirstValue;
         var lastAbsoluteValue = firstMappingTable.LastValue;
         // The first table accepts targets from the range start up to its LastValue, exclusive.
         if (totalValue >= absoluteRange.Start && totalValue < lastAbsoluteValue)
         {
            return new KeyValuePair<Int64, Double>(firstMappingTable[totalValue], totalValue);
         }

         // Removes the first table's span, FirstValue to LastValue. The middle loop skips the
         // first and last tables, so with a single covering table it does not run and the
         // last-table check tests that same table again.
         totalValue -= (lastAbsoluteValue - firstAbsoluteValue);
         for (var tableIndex = 1; tableIndex < mappingTablesSlice.Length - 1; tableIndex++)
         {
            var middleMappingTable = mappingTablesSlice[tableIndex].AsImmutable();
            var middleTableAbsoluteEndValue = middleMappingTable.LastValue;
            if (totalValue >= middleMappingTable.FirstValue && totalValue < middleTableAbsoluteEndValue)
            {
               return new KeyValuePair<Int64, Double>(middleMappingTable[totalValue], totalValue);
            }

            // Middle tables subtract their LastValue rather than their span.
            totalValue -= middleTableAbsoluteEndValue;
         }

         var lastMappingTable = mappingTablesSlice.Last()
                                                  .AsImmutable();

         // The last table accepts values from its FirstValue up to, but not including, the range
         // end.
         if (totalValue >= lastMappingTable.FirstValue && totalValue < absoluteRange.End)
         {
            return new KeyValuePair<Int64, Double>(lastMappingTable[totalValue], totalValue);
         }

         return new KeyValuePair<Int64, Double>(0, 0.0);
      }

      private void HandleCompositeSessionParametersChanged(object sender, CompositeSessionControllerEventArgs e)
      {
         this.SetUpForCompositeSession(e.CompositeSessionController);
      }

      private void HandleCompositeSessionRemoving(object sender, CompositeSessionRemovedEventArgs e)
      {
         this.TeardownForCompositeSession(e.CompositeSessionInstanceIdentifier, e.CompositeSessionKey);
      }

      /// <summary>
      /// Re-evaluates the timer on any session state change, so it runs while at least one session
      /// is live and stops otherwise. Senders that are not composite session controllers are
      /// ignored.
      /// </summary>
      private void HandleCompositeSessionStateChanged(object sender, SessionStateChangedEventArgs e)
      {
         if (!(sender is ICompositeSessionController session))
         {
            return;
         }

         this.updateTimer.Enabled = this.compositeSessionContainerController.CompositeSessions.Any(compositeSessionController => compositeSessionController.State == SessionState.Live);
      }

      /// <summary>
      /// Thin wrapper; isUpdated reports whether the table changed its mappings during the check.
      /// </summary>
      private Boolean MappingTableIsUpToDate(IMappingTable mappingTable,
                                             Func<Int64, Int64, XAxisMappingOutputResult> getXAxisMappingOutputOverRange,
                                             out Boolean isUpdated)
      {
         return mappingTable.UpdateMappingsIfNecessary(getXAxisMappingOutputOverRange, out isUpdated);
      }

      /// <summary>
      /// Brings every table of the array up to date under the write lock and returns false at the
      /// first table that cannot be, before any absolute values are recomputed. When at least one
      /// table changed, UpdateAbsoluteValues re-chains the absolute values of the whole session
      /// while the lock is still held.
      /// </summary>
      private Boolean MappingTablesAreUpToDate(IMappingTable[] mappingTablesSlice, ICompositeSessionController session)
      {
         try
         {
            this.mappingTablesLock.EnterWriteLock();
            var getXAxisMappingOutputOverRange = this.GetFuncToGetXAxisMappingOutputOverRangeFor(session.Key);
            var mappingTablesHaveBeenUpdated = false;
            var mappingTablesLength = mappingTablesSlice.Length;
            for (var i = 0; i < mappingTablesLength; i++)
            {
               var mappingTable = mappingTablesSlice[i];
               var mappingTableIsUpToDate = this.MappingTableIsUpToDate(mappingTable, getXAxisMappingOutputOverRange, out var isUpdated);
               if (!mappingTableIsUpToDate)
               {
                  return false;
               }

               if (isUpdated)
               {
                  mappingTablesHaveBeenUpdated = true;
               }
            }

            if (mappingTablesHaveBeenUpdated)
            {
               this.UpdateAbsoluteValues(session);
            }

            return true;
         }
         finally
         {
            this.mappingTablesLock.ExitWriteLock();
         }
      }

      private void OnTimerElapsed(object sender, TimerEventArgs e)
      {
         this.UpdateMappingTables();
      }

      /// <summary>
      /// A new mapping configuration invalidates all tables, so they are removed and rebuilt for
      /// every session, which also raises MappingSetupComplete.
      /// </summary>
      private void OnXAxisMappingConfigurationChanged(object sender, EventArgs eventArgs)
      {
         this.DropCache();
         this.SetupForAllSessions();
      }

      /// <summary>
      /// A missing delegate is only logged.
      /// </summary>
      private void RemoveFuncToGetXAxisMappingOutputOverRangeFor(CompositeSessionKey compositeSessionKey)
      {
         if(!this.funcToGetXAxisMappingOutputOverRangeByKey.TryRemove(compositeSessionKey, out Func<Int64, Int64, XAxisMappingOutputResult> _))
         {
            this.logger.Warning("Failed to remove FuncToGetXAxisMappingOutputOverRange for composite session {0}", compositeSessionKey);
         }
      }

      /// <summary>
      /// Registers an empty array for each session that has none, subscribes to its state changes,
      /// lets the timer run only if some session is live, fills the tables and raises
      /// MappingSetupComplete. Runs from the constructor and after DropCache.
      /// </summary>
      private void SetupForAllSessions()
      {
         var shouldUpdate = false;
         foreach (var session in this.compositeSessionContainerController.CompositeSessions)
         {
            // TryAdd keeps an existing array, so only sessions without tables start out empty.
            this.mappingTablesByIdentifier.TryAdd(session.InstanceIdentifier, new IMappingTable[0]);
            session.StateChanged += this.HandleCompositeSessionStateChanged;
            if (session.State == SessionState.Live)
            {
               shouldUpdate = true;
            }
         }

         this.updateTimer.Enabled = shouldUpdate;
         this.UpdateMappingTables();
         this.MappingSetupComplete?.Invoke(this, EventArgs.Empty);
      }

      /// <summary>
      /// Per-session form of SetupForAllSessions, used on parameter changes. It enables the timer
      /// for a live session but does not disable it otherwise.
      /// </summary>
      private void SetUpForCompositeSession(ICompositeSessionController compositeSessionController)
      {
         this.mappingTablesByIdentifier.TryAdd(compositeSessionController.InstanceIdentifier, new IMappingTable[0]);
         compositeSessionController.StateChanged += this.HandleCompositeSessionStateChanged;

         if (compositeSessionController.State == SessionState.Live)
         {
            this.updateTimer.Enabled = true;
         }

         this.UpdateMappingTables(compositeSessionController);
         this.MappingSetupComplete?.Invoke(this, EventArgs.Empty);
      }

      /// <summary>
      /// Unhooks the session, removes its delegate and drops its tables. If the container no longer
      /// lists the session, only a warning is logged and the delegate and tables stay in place.
      /// </summary>
      private void TeardownForCompositeSession(CompositeSessionIdentifier identifier, CompositeSessionKey key)
      {
         var compositeSession = this.compositeSessionContainerController.CompositeSessions.FirstOrDefault(x => x.InstanceIdentifier == identifier);
         if (compositeSession == null)
         {
            this.logger.Warning($"{nameof(LapBasedMappingTables)} failed to find composite session with identifier: {{0}} when tearing down during removal.", identifier);
            return;
         }

         compositeSession.StateChanged -= this.HandleCompositeSessionStateChanged;
         this.RemoveFuncToGetXAxisMappingOutputOverRangeFor(key);
         this.DropCache(identifier);
      }

      /// <summary>
      /// Chains absolute x values across the session's tables so that each lap continues where the
      /// previous one ended. Tables that are not up to date are skipped, and the chain continues
      /// from the last processed table. Called while MappingTablesAreUpToDate holds the write lock.
      /// </summary>
      private void UpdateAbsoluteValues(ICompositeSessionController compositeSession)
      {
         var getXAxisMappingOutputOverRange = this.GetFuncToGetXAxisMappingOutputOverRangeFor(compositeSession.Key);
         var nextAbsoluteTimestampValue = 0.0;
         // Starts at double.MaxValue, so the first table always takes the lower-first-value branch
         // below.
         var absoluteEndValue = double.MaxValue;
         var mappingTables = this.mappingTablesByIdentifier[compositeSession.InstanceIdentifier];
         foreach (var mappingTable in mappingTables)
         {
            if (!this.MappingTableIsUpToDate(mappingTable, getXAxisMappingOutputOverRange, out _))
            {
               continue;
            }

            var lastMappingTable = mappingTable.AsImmutable();
            var absoluteStartValue = 0.0;
            // A first value below the previous LastValue means the axis restarted. Example: if the
            // previous lap ended at 3000 absolute with a LastValue of 3000, a new FirstValue of 20
            // starts the lap at 3020, one of 2500 (over MaximumLapResetIncrement) starts it at
            // 3000, and a negative one also starts it at 3000.
            if (lastMappingTable.FirstValue < absoluteEndValue)
            {
               if (lastMappingTable.FirstValue > MaximumLapResetIncrement)
               {
                  absoluteStartValue = nextAbsoluteTimestampValue;
               }
               else
               {
                  absoluteStartValue = nextAbsoluteTimestampValue + Math.Max(lastMappingTable.FirstValue, 0);
               }
            }
            else
            {
               // Otherwise the axis kept rising, and the gap since the previous LastValue is
               // carried over: a FirstValue of 3050 after 3000 starts the lap at 3000 + 50 = 3050.
               absoluteStartValue = nextAbsoluteTimestampValue + lastMappingTable.FirstValue - absoluteEndValue;
            }

            // The lap's absolute end is its start plus TotalChange, and this end becomes the base
            // for the next table.
            var absoluteEndTimestampValue = absoluteStartValue + lastMappingTable.TotalChange;
            absoluteEndValue = lastMappingTable.LastValue;
            nextAbsoluteTimestampValue = absoluteEndTimestampValue;

            mappingTable.UpdateAbsoluteValues(absoluteStartValue, absoluteEndTimestampValue);
         }

         // Gives each table except the last the next table's FirstAbsoluteValue and StartTime;
         // tables skipped above take part here too.
         for (var i = 0; i < mappingTables.Length; i++)
         {
            var mappingTable = mappingTables[i];
            if (i < mappingTables.Length - 1)
            {
               var nextMappingTable = mappingTables[i + 1];
               mappingTable.UpdateNextTableInfo(nextMappingTable.AsImmutable().FirstAbsoluteValue, nextMappingTable.StartTime);
            }
         }
      }

      /// <summary>
      /// Rebuilds the table array of one session from its laps under the write lock. Sessions
      /// without an entry are left alone, so a dropped session is not recreated here.
      /// </summary>
      private void UpdateMappingTables(ICompositeSessionController compositeSessionController)
      {
         try
         {
            this.mappingTablesLock.EnterWriteLock();
            if (!this.mappingTablesByIdentifier.TryGetValue(compositeSessionController.InstanceIdentifier, out IMappingTable[] mappingTables))
            {
               return;
            }

            var laps = compositeSessionController.Laps.ToList();
            var startTime = compositeSessionController.StartTime;
            var endTime = compositeSessionController.EndTime;

            //If session has no laps make all the data a single lap
            if (laps.Count == 0)
            {
               // An existing first table is stretched over the whole session; any other tables in
               // the array are kept.
               if (mappingTables.Length >= 1)
               {
                  mappingTables[0].UpdateTimeRange(startTime, endTime);
               }
               else
               {
                  IMappingTable[] newMappingTables = {new MappingTable(startTime, endTime, this.logger)};
                  // TryUpdate replaces the entry only if it still holds the array read above.
                  this.mappingTablesByIdentifier.TryUpdate(compositeSessionController.InstanceIdentifier, newMappingTables, mappingTables);
               }

               return;
            }

            var mappingTableIndex = 0;
            var mappingTableCount = mappingTables.Length;
            var newTables = new List<IMappingTable>();
            var lastTableEndTime = startTime;
            foreach (var lap in laps)
            {
               // An open lap ends at the session end, and the last lap always does, even if it has
               // an EndTime.
               var lapEndValue = lap.EndTime ?? compositeSessionController.EndTime;
               if (lap == laps.Last())
               {
                  lapEndValue = compositeSessionController.EndTime;
               }

               // Tables created by this call are collected in newTables and appended below, after
               // the existing mappingTableCount entries.
               mappingTables.UpdateExistingMappingTableOrCreateNew(mappingTableIndex, mappingTableCount, lap.StartTime, lapEndValue, newTables, this.logger);

               mappingTableIndex++;
               lastTableEndTime = lapEndValue;
            }

            // Covers any time left between the last lap's end and the session end read at the
            // start.
            if (lastTableEndTime < endTime)
            {
               mappingTables.UpdateExistingMappingTableOrCreateNew(mappingTableIndex, mappingTableCount, lastTableEndTime, endTime, newTables, this.logger);
            }

            var newTableCount = newTables.Count;
            // With no new tables, the stored array stays as it is.
            if (newTableCount == 0)
            {
               return;
            }

            // The array only grows here; tables beyond the current number of laps are not removed.
            var newArrayCount = mappingTableCount + newTableCount;
            // Array.Resize allocates a new array, which is why the result is written back to the
            // dictionary afterwards.
            Array.Resize(ref mappingTables, newArrayCount);
            for (var i = 0; i < newTableCount; i++)
            {
               var newArrayIndex = mappingTableCount + i;
               mappingTables[newArrayIndex] = newTables[i];
            }

            this.mappingTablesByIdentifier[compositeSessionController.InstanceIdentifier] = mappingTables;
         }
         finally
         {
            this.mappingTablesLock.ExitWriteLock();
         }
      }

      /// <summary>
      /// Runs on each timer tick and during setup, for every session in the container.
      /// </summary>
      private void UpdateMappingTables()
      {
         foreach (var session in this.compositeSessionContainerController.CompositeSessions)
         {
            this.UpdateMappingTables(session);
         }
      }

      #endregion
   }
}
