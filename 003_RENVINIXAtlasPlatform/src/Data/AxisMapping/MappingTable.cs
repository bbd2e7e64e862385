/*
 * Holds the x-axis mapping for one lap's time range: the fetched timestamps and values, the first,
 * last and absolute values derived from them, and links to the neighbouring laps. All of this
 * lives in one State object, and each change replaces that object whole under padLock. Property
 * getters read the current State without locking. Changing the time range or calling ForceRefresh
 * sets requiresUpdate; the next UpdateMappingsIfNecessary then fetches the range through the
 * supplied function and clears the flag. AsImmutable builds a cached snapshot, and every change
 * discards it.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Core.Data;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace RENVINIX.Atlas.Platform.Data.AxisMapping
{
    internal sealed class MappingTable : IMappingTable
    {
        /// <summary>
        /// Shared empty arrays used whenever a table has no mapping data, so emptying a table never
        /// allocates.
        /// </summary>
        private static readonly long[] EmptyKeys = Array.Empty<long>();
        private static readonly double[] EmptyValues = Array.Empty<double>();

        private readonly ILogger logger;
        private readonly object padLock = new object();

        /// <summary>
        /// Each writer builds a new State from this one inside padLock and then assigns it, and no
        /// State is changed after assignment, so a single read of this field gives one consistent
        /// set of values.
        /// </summary>
        private volatile State currentState;
        /// <summary>
        /// Starts true so the first call fetches; set by time range changes and ForceRefresh, and
        /// cleared only after a successful fetch.
        /// </summary>
        private volatile bool requiresUpdate = true;
        /// <summary>
        /// Lazily built snapshot of currentState; every change sets it to null so the next
        /// AsImmutable call rebuilds it.
        /// </summary>
        private volatile ImmutableMappingTable immutableMappingTable;

        public MappingTable(long lapStart, long lapEnd, ILogger logger)
        {
            this.logger = logger;
            currentState = new State(lapStart, lapEnd);
        }

        /// <summary>
        /// Each getter reads currentState on its own, so two properties read one after the other
        /// may come from different states; AsImmutable gives one consistent view.
        /// </summary>
        public long EndTime { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => currentState.EndTime; }
        public bool HasData { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => currentState.Keys.Length != 0; }
        public bool IsFirstLapInSession { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => currentState.IsFirstLapInSession; }
        public long LapEndTime { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => currentState.LapEndTime; }
        public long LapStartTime { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => currentState.LapStartTime; }
        public long StartTime { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => currentState.StartTime; }

        public ImmutableMappingTable AsImmutable()
        {
            // The unlocked read returns an existing snapshot without locking; the second null
            // check under the lock keeps racing threads from building it twice.
            ImmutableMappingTable localImmutableMappingTable = immutableMappingTable;
            if (localImmutableMappingTable != null)
            {
                return localImmutableMappingTable;
            }

            lock (padLock)
            {
                if (immutableMappingTable == null)
                {
                    immutableMappingTable = new ImmutableMappingTable(
                        currentState.Keys,
                        currentState.Values,
                        currentState.FirstValue,
                        currentState.LastValue,
                        currentState.FirstAbsoluteValue,
                        currentState.LastAbsoluteValue,
                        currentState.LastRawValue,
                        currentState.PreviousTableLastAbsoluteValue,
                        currentState.PreviousTableLastTimestamp,
                        currentState.NextTableFirstTimestamp,
                        currentState.SecondToLastTimestamp,
                        currentState.SecondToLastValue,
                        currentState.LapStartTime,
                        currentState.LapEndTime,
                        currentState.LapValuesHasNotReset,
                        currentState.IsLapWithPositionJump,
                        currentState.IsFirstLapInSession);
                }

                return immutableMappingTable;
            }
        }

        /// <summary>
        /// Ensures the next time the mapping are calculated there will be a new computation, potentially recalculating the mapping table entirely, optionally clearing existing contents
        /// </summary>
        /// <param name="clearContents"></param>
        public void ForceRefresh(bool clearContents = true)
        {
            lock (padLock)
            {
                // With clearContents false only requiresUpdate is set, so the current keys, values
                // and absolutes stay readable until the next fetch replaces them.
                if (clearContents)
                {
                    State state = new State(currentState);
                    ForceRefresh(state);
                    currentState = state;

                    immutableMappingTable = null;
                }

                requiresUpdate = true;
            }
        }

        public void UpdateAbsoluteValues(double? firstAbsolute, double? lastAbsolute, bool? lapValuesHasNotReset, bool? isLapWithPositionJump, bool isFirstLapInSession)
        {
            lock (padLock)
            {
                // Null arguments keep the stored values, but isFirstLapInSession is always
                // overwritten; LapBaseMappingTableUpdateService depends on this to set only the
                // first-lap flag.
                State state = new State(currentState);
                state.FirstAbsoluteValue = firstAbsolute ?? currentState.FirstAbsoluteValue;
                state.LastAbsoluteValue = lastAbsolute ?? currentState.LastAbsoluteValue;
                state.LapValuesHasNotReset = lapValuesHasNotReset ?? currentState.LapValuesHasNotReset;
                state.IsLapWithPositionJump = isLapWithPositionJump ?? currentState.IsLapWithPositionJump;
                state.IsFirstLapInSession = isFirstLapInSession;
                currentState = state; 
                immutableMappingTable = null;
            }
        }

        // Return true if table was updated or already contained updated values

        public bool EnsureMappingTableIsUpToDate(Func<long, long, XAxisMappingOutputResult> getXAxisMappingOutputOverRange, out bool isUpdated)
        {
            // The trace is written only when the fetch brought timestamps.
            bool outcome = UpdateMappingsIfNecessary(getXAxisMappingOutputOverRange, out bool localIsUpdated);
            if (localIsUpdated)
            {
                logger.Trace($"MappingTableIsUpToDate : table start - {StartTime}, table end - {EndTime} result - {outcome}, isUpdated - {localIsUpdated}");
            }

            isUpdated = localIsUpdated;
            return outcome;
        }

        public bool UpdateMappingsIfNecessary(Func<long, long, XAxisMappingOutputResult> getXAxisMappingOutputOverRange, out bool isUpdated)
        {
            // isUpdated stays false on each early exit and on a failed fetch.
            isUpdated = false;
            // Early exit unlocked if there is nothing to update
            if (!requiresUpdate)
            {
                return true;
            }

            lock (padLock)
            {
                // Early exit if updated while waiting for lock
                if (!requiresUpdate)
                {
                    return true;
                }

                State state = new State(currentState);
                // The fetch runs while padLock is held, so other writers, and AsImmutable when it
                // has to build a snapshot, wait for it.
                XAxisMappingOutputResult xAxisMappingOutput = getXAxisMappingOutputOverRange(state.LapStartTime, state.LapEndTime);
                // On failure currentState and requiresUpdate stay unchanged, so the next call
                // retries the same range.
                if (xAxisMappingOutput.Code != XAxisMappingOutputResultCode.Success)
                {
                    return false;
                }

                state.Keys = xAxisMappingOutput.Output.Timestamps;
                state.Values = xAxisMappingOutput.Output.Values;

                // A successful fetch with no timestamps still replaces the data and clears
                // requiresUpdate, but reports isUpdated as false.
                if (xAxisMappingOutput.Output.Timestamps.Length > 0)
                {
                    isUpdated = true;
                }

                AssignStartTimeAndValue(state);
                AssignEndTimeAndValue(state);

                // Recording the fetched range lets UpdateLapStartTime and UpdateLapEndTime compare
                // a later range with what was actually fetched, not with what was last requested.
                state.TimeRangeOfPreviousRequest = new TimeRange(state.LapStartTime, state.LapEndTime);
                state.LastRawValue = xAxisMappingOutput.Output.LastRawValue;

                requiresUpdate = false;
                currentState = state;
                immutableMappingTable = null;
            }

            return true;
        }

        public void UpdateNextTableInfo(double nextTableLapStartAbsoluteValue, long nextTableLapStartTimestamp, double nextTableFirstAbsoluteValue, long nextTableFirstTimestamp)
        {
            lock (padLock)
            {
                // Called by the update service after all absolute values are computed, so the
                // values come from the next table's finished state.
                State state = new State(currentState);
                state.NextTableLapStartAbsoluteValue = nextTableLapStartAbsoluteValue;
                state.NextTableLapStartTimestamp = nextTableLapStartTimestamp;
                state.NextTableFirstAbsoluteValue = nextTableFirstAbsoluteValue;
                state.NextTableFirstTimestamp = nextTableFirstTimestamp;
                currentState = state;
                immutableMappingTable = null;
            }
        }

        public void UpdatePreviousTableInfo(double prevTableLastAbsoluteValue, long prevTableLastTimestamp)
        {
            lock (padLock)
            {
                State state = new State(currentState);
                state.PreviousTableLastAbsoluteValue = prevTableLastAbsoluteValue;
                state.PreviousTableLastTimestamp = prevTableLastTimestamp;
                currentState = state;
                immutableMappingTable = null;
            }
        }

        // When this returns true, this means that this table needs to be updated when EnsureMappingTableIsUpToDate is called
        public bool UpdateTimeRange(long startTime, long endTime)
        {
            lock (padLock)
            {
                State state = new State(currentState);
                // The non-short-circuit | makes both updates run, and the start goes first because
                // UpdateLapEndTime clamps the end using the new LapStartTime.
                bool val = UpdateLapStartTime(state, startTime) | UpdateLapEndTime(state, endTime);
                currentState = state;
                return val;
            }
        }

        private static void AssignEndTimeAndValue(State state)
        {
            // Example: keys 100, 200, 300, 400 with values 1, 2, 3, 4 and LapEndTime 350 give
            // EndTime 300, SecondToLastTimestamp 200, LastValue 3 and SecondToLastValue 2. With
            // fewer than two keys, or when only key 0 qualifies, both timestamps stay at
            // LapEndTime, and both values stay at the last value or at 0 when there is no data.
            state.EndTime = state.SecondToLastTimestamp = state.LapEndTime;
            state.LastValue = state.SecondToLastValue = state.Values.LastOrDefault();

            for (int i = state.Keys.Length - 1; i >= 1; i--)  // >= 1 is to ensure we always work with a pair
            {
                long timestamp = state.Keys[i];
                if (timestamp <= state.LapEndTime)
                {
                    state.EndTime = timestamp;
                    state.SecondToLastTimestamp = state.Keys[i - 1];
                    state.LastValue = state.Values[i];
                    state.SecondToLastValue = state.Values[i - 1];
                    return;
                }
            }
        }

        private static void AssignStartTimeAndValue(State state)
        {
            // Example: keys 100, 200, 300 with LapStartTime 150 give StartTime 200 and the value
            // at index 1; without such a key StartTime stays at LapStartTime and FirstValue at the
            // first value, or 0 with no data.
            state.StartTime = state.LapStartTime;
            state.FirstValue = state.Values.FirstOrDefault();

            for (int i = 0; i < state.Keys.Length; i++)
            {
                long timestamp = state.Keys[i];
                if (timestamp >= state.LapStartTime)
                {
                    state.StartTime = timestamp;
                    state.FirstValue = state.Values[i];
                    return;
                }
            }
        }

        private static void ForceRefresh(State state)
        {
            //For safety when forcing a refresh of this table we'll cleanse the array contents entirely.
            state.Keys = EmptyKeys;
            state.Values = EmptyValues;

            state.FirstValue = 0;
            state.FirstAbsoluteValue = 0;
            state.LastValue = 0;
            state.LastAbsoluteValue = 0;
            state.SecondToLastTimestamp = 0;
            state.SecondToLastValue = 0;
        }

        private bool UpdateLapEndTime(State state, long newEndTime)
        {
            bool val = false;
            // Example: last fetch (100, 500) and new end 600 schedule a fetch; a new end of 50
            // with start 100 is clamped to 100, which also differs from 500. The method also
            // returns true when LapEndTime changes, even if the new end matches the fetched one.
            if (Math.Max(state.LapStartTime, newEndTime) != state.TimeRangeOfPreviousRequest.End)
            {
                requiresUpdate = true;
                immutableMappingTable = null;
                val = true;
            }

            newEndTime = Math.Max(state.LapStartTime, newEndTime);
            val |= state.LapEndTime != newEndTime;
            state.LapEndTime = newEndTime;

            return val;
        }

        private bool UpdateLapStartTime(State state, long newStartTime)
        {
            bool val = false;
            // A changed start empties the data through ForceRefresh at once, whereas a changed end
            // only schedules a refetch and keeps the old data.
            if (newStartTime != state.TimeRangeOfPreviousRequest.Start)
            {
                ForceRefresh(state);
                requiresUpdate = true;
                immutableMappingTable = null;
                val = true;
            }

            val |= state.LapStartTime != newStartTime;
            state.LapStartTime = newStartTime;

            return val;
        }

        /// <summary>
        /// Plain mutable holder; each instance is changed only before it is assigned to
        /// currentState.
        /// </summary>
        private sealed class State
        {
            public long EndTime;
            public double FirstAbsoluteValue;
            public double FirstValue;
            public bool IsFirstLapInSession;
            public bool IsLapWithPositionJump;
            public long LapEndTime;
            public long LapStartTime;
            public bool LapValuesHasNotReset;
            public double LastAbsoluteValue;
            public double LastRawValue;
            public double LastValue;
            public double SecondToLastValue;
            public long SecondToLastTimestamp;
            public long NextTableLapStartTimestamp;
            public double NextTableLapStartAbsoluteValue;
            public long NextTableFirstTimestamp;
            public double NextTableFirstAbsoluteValue;
            public long PreviousTableLastTimestamp;
            public double PreviousTableLastAbsoluteValue;
            public long StartTime;
            public TimeRange TimeRangeOfPreviousRequest;
            public long[] Keys = EmptyKeys;
            public double[] Values = EmptyValues;

            public State(long lapStart, long lapEnd)
            {
                // The initial (long.MaxValue, long.MinValue) range makes the first UpdateTimeRange
                // see a new start for any start other than long.MaxValue; the end is clamped, so
                // lapStart 100 with lapEnd 80 gives LapEndTime 100.
                TimeRangeOfPreviousRequest = new TimeRange(long.MaxValue, long.MinValue);
                LapStartTime = lapStart;
                LapEndTime = Math.Max(lapStart, lapEnd);
            }

            public State(State state)

            {
                // Shallow copy: Keys and Values are shared with the source, which holds only
                // because the code here never writes into array elements, only replaces arrays.
                EndTime = state.EndTime;
                FirstAbsoluteValue = state.FirstAbsoluteValue;
                FirstValue = state.FirstValue;
                IsFirstLapInSession = state.IsFirstLapInSession;
                IsLapWithPositionJump = state.IsLapWithPositionJump;
                Keys = state.Keys;
                LapEndTime = state.LapEndTime;
                LapStartTime = state.LapStartTime;
                LapValuesHasNotReset = state.LapValuesHasNotReset;
                LastAbsoluteValue = state.LastAbsoluteValue;
                LastRawValue = state.LastRawValue;
                LastValue = state.LastValue;
                SecondToLastValue = state.SecondToLastValue;
                SecondToLastTimestamp = state.SecondToLastTimestamp;
                NextTableLapStartTimestamp = state.NextTableLapStartTimestamp;
                NextTableLapStartAbsoluteValue = state.NextTableLapStartAbsoluteValue;
                NextTableFirstTimestamp = state.NextTableFirstTimestamp;
                NextTableFirstAbsoluteValue = state.NextTableFirstAbsoluteValue;
                PreviousTableLastTimestamp = state.PreviousTableLastTimestamp;
                PreviousTableLastAbsoluteValue = state.PreviousTableLastAbsoluteValue;
                StartTime = state.StartTime;
                TimeRangeOfPreviousRequest = state.TimeRangeOfPreviousRequest;
                Values = state.Values;
            }
        }
    }
}
