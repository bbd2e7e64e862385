using JetBrains.Annotations;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Platform.Data.AxisMapping;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Core.Diagnostics;

namespace RENVINIX.Atlas.Platform.Data
{
    /// <summary>
    /// Extension helpers over ordered lap mapping tables: converting between raw timestamps and
    /// offset-accumulated axis values, and picking the tables that cover a range.
    /// </summary>
    internal static class MappingTablesCollectionExtensions
    {
        /// <summary>
        /// Shared empty result, so the range lookups never allocate when nothing matches.
        /// </summary>
        private static readonly IMappingTable[] EmptyMappingTables = [];

        /// <summary>
        /// Calculates the generic range for a given mapping table.
        /// </summary>
        /// <param name="mappingTables">See summary.</param>
        /// <param name="rangeStart">See summary.</param>
        /// <param name="rangeEnd">See summary.</param>
        /// <returns>The calculation result.</returns>
        public static IGenericDataRange CalculateGenericRange(
            this IReadOnlyList<IMappingTable> mappingTables,
            long rangeStart,
            long rangeEnd)
        {
            // Tables are compared by half-open lap spans, LapStartTime inclusive and LapEndTime
            // exclusive; when spans overlap, the last match in the list wins.
            ImmutableMappingTable startMappingTable = null;
            ImmutableMappingTable endMappingTable = null;

            // find the start and end mapping tables
            for (int i = 0; i < mappingTables.Count; i++)
            {
                var mappingTable = mappingTables[i].AsImmutable();
                if (mappingTable.LapStartTime <= rangeStart && mappingTable.LapEndTime > rangeStart)
                {
                    startMappingTable = mappingTable;
                }

                if (mappingTable.LapStartTime <= rangeEnd && mappingTable.LapEndTime > rangeEnd)
                {
                    endMappingTable = mappingTable;
                }
            }

            // if start time not found - it means we were using it from the looper system
            // take start of the whole data range
            if (startMappingTable == null)
            {
                // A start outside every lap is clamped to the first table's lap start. This
                // indexes element zero, so an empty list throws here.
                startMappingTable = mappingTables[0].AsImmutable();
                rangeStart = startMappingTable.LapStartTime;
            }

            // if end time not found - it means we were using it from the looper system (maybe wasn't end time found)
            // take last mapping table and use it
            if (endMappingTable == null)
            {
                // An end outside every lap is clamped to the last table's lap end, so the range
                // never runs past the recorded data.
                endMappingTable = mappingTables.Last().AsImmutable();
                rangeEnd = endMappingTable.LapEndTime;
            }

            double start = startMappingTable.GetAbsoluteValueAtTimestamp(rangeStart);
            double end = endMappingTable.GetAbsoluteValueAtTimestamp(rangeEnd);

            return new GenericDataRange(start, end);
        }

        /// <summary>
        /// Inverse of CalculateGenericRange: maps axis values back to timestamps. The start value
        /// is always resolved against the first table without any offset, while the end value is
        /// located by walking tables and accumulating offsets.
        /// </summary>
        public static IGenericDataRange CalculateTimeRange(
            this IReadOnlyList<IMappingTable> mappingTables,
            double rangeStart,
            double rangeEnd)
        {
            var mappingTableIndex = 0;
            var mappingTablesLength = mappingTables.Count;
            var lastMappingIndex = mappingTablesLength - 1;

            var mappingTable = mappingTables[mappingTableIndex].AsImmutable();
            var endMappingTableIndex = -1;
            var absoluteStartTime = mappingTable[rangeStart];
            var valueOffset = 0.0d;

            // locate the mapping table containing the end timestamp
            double absoluteEndValue;
            for (; mappingTableIndex < mappingTablesLength; mappingTableIndex++)
            {
                // Tables without data add nothing to the running offset and can never hold the end
                // value.
                if (!mappingTables[mappingTableIndex].HasData) continue;

                var currentMappingTable = mappingTables[mappingTableIndex].AsImmutable();

                // Values are cumulative across laps. For example, with two tables each spanning 0
                // to 100 and AbsoluteTotalChange 100, the value 150 falls in table 1 at local
                // value 50.
                var firstValueWithOffset = currentMappingTable.FirstValue + valueOffset;
                var lastValueWithOffset = currentMappingTable.LastValue + valueOffset;
                // if rangeEnd value is between this mapping table's minimum and maximum value range
                if (rangeEnd >= firstValueWithOffset && rangeEnd < lastValueWithOffset)
                {
                    endMappingTableIndex = mappingTableIndex;
                    break;
                }
                // special handling for items exactly on the edge:
                if (mappingTableIndex == lastMappingIndex && rangeEnd >= firstValueWithOffset &&
                    rangeEnd <= lastValueWithOffset)
                {
                    endMappingTableIndex = mappingTableIndex;
                    break;
                }

                valueOffset += currentMappingTable.AbsoluteTotalChange;
            }

            absoluteEndValue = rangeEnd - valueOffset;
            // If no table contains rangeEnd, endMappingTableIndex stays -1 and this indexer
            // throws.
            var endMappingTable = mappingTables[endMappingTableIndex].AsImmutable();
            var absoluteEndTime = endMappingTable[absoluteEndValue];

            return new GenericDataRange(absoluteStartTime, absoluteEndTime);
        }

        /// <summary>
        /// Gets the first valid (with data) mapping table in given collection.
        /// </summary>
        /// <param name="mappingTables">Collection of mapping tables in which we search for first valid one.</param>
        /// <param name="startingIndex">Index at which we start the search.</param>
        /// <param name="index">Index of the mapping table at which we stopped search.</param>
        /// <returns>Reference to the first valid mapping table or null if none found.</returns>
        public static IMappingTable GetFirstValidMappingTable(this IReadOnlyList<IMappingTable> mappingTables, int startingIndex, out int index)
        {
            index = -1;
            for (var i = startingIndex; i < mappingTables.Count; i++)
            {
                index = i;
                if (mappingTables[i].HasData)
                {
                    return mappingTables[i];
                }
            }

            return null;
        }

        /// <summary>
        /// This method finds a mapping table whose scope this given time stamp falls into.
        /// </summary>
        /// <param name="mappingTables"></param>
        /// <param name="timestamp"></param>
        /// <param name="startAtMappingTableIndex">Starting mapping table index</param>
        public static int GetIndexOfMappingTableContainingTimestamp(
            this IReadOnlyList<IMappingTable> mappingTables,
            long timestamp,
            int startAtMappingTableIndex = 0)
        {
            if (mappingTables.Count == 0)
            {
                return -1;
            }
            if (startAtMappingTableIndex < 0)
            {
                throw new InvalidOperationException("Starting mapping table index must be greater than 0");
            }

            var count = mappingTables.Count;
            if (startAtMappingTableIndex >= count)
            {
                throw new InvalidOperationException(
                    "Starting mapping table index must be less than the length of the array passed");
            }

            //Check if time stamp is before the first mapping table with data
            var validMappingTable = GetFirstValidMappingTable(mappingTables, startAtMappingTableIndex, out var index);
            // A timestamp before the first table with data maps to that table.
            if (validMappingTable != null
                && timestamp < validMappingTable.LapStartTime)
            {
                return index;
            }

            //Check if time stamp is after the last mapping table with data
            validMappingTable = GetLastValidMappingTable(mappingTables, out index);
            // A timestamp after the last table with data maps to that table, regardless of the
            // starting index.
            if (validMappingTable != null
                && timestamp > validMappingTable.LapEndTime)
            {
                return index;
            }

            var i = startAtMappingTableIndex;
            // The loop stops before the last table, so the i == Count - 1 branch never runs. A
            // timestamp not matched within the loop returns the final value of i, which is count -
            // 1.
            for (; i < count - 1; i++)
            {
                if (!mappingTables[i].HasData) continue;
                var currentTable = mappingTables[i];
                long start;
                long end;
                if (i == mappingTables.Count - 1)
                {
                    start = currentTable.LapStartTime;
                    end = currentTable.LapEndTime;
                    if (timestamp >= start && timestamp <= end)
                    {
                        return i;
                    }
                }
                else
                {
                    var nextTable = mappingTables[i + 1];
                    start = currentTable.LapStartTime;
                    var nextStart = nextTable.LapStartTime;
                    // A table's scope extends up to the next table's start, so any gaps between
                    // laps belong to the preceding table.
                    if (timestamp >= start && timestamp < nextStart)
                    {
                        //We prefer to select the ranges with no data due to caching mechanism
                        if (currentTable.HasData)
                        {
                            return i;
                        }
                        return i + 1;
                    }
                }
            }

            return i;
        }

        /// <summary>
        /// This method finds a mapping table whose scope this given time stamp falls into.
        /// </summary>
        /// <param name="mappingTables">Reference to the mapping tables collection.</param>
        /// <param name="timestamp"></param>
        /// <param name="startAtMappingTableIndex">Starting mapping table index</param>
        public static int GetIndexOfMappingTableContainingTimestampUsingLapTimes(
            this IReadOnlyList<IMappingTable> mappingTables,
            long timestamp,
            int startAtMappingTableIndex = 0)
        {
            if (mappingTables.Count == 0)
            {
                return -1;
            }

            if (startAtMappingTableIndex < 0)
            {
                throw new InvalidOperationException("Starting mapping table index must be greater than 0");
            }

            var count = mappingTables.Count;
            if (startAtMappingTableIndex >= count)
            {
                throw new InvalidOperationException(
                    "Starting mapping table index must be less than the length of the array passed");
            }

            //Check if time stamp is before the first mapping table with data
            var validMappingTable = GetFirstValidMappingTable(mappingTables, startAtMappingTableIndex, out var index);
            if (validMappingTable != null
                && timestamp < validMappingTable.LapStartTime)
            {
                return index;
            }

            //Check if time stamp is after the last mapping table with data
            validMappingTable = GetLastValidMappingTable(mappingTables, out index);
            if (validMappingTable != null
                && timestamp > validMappingTable.LapEndTime)
            {
                return index;
            }

            var i = startAtMappingTableIndex;
            for (; i < count - 1; i++)
            {
                var currentTable = mappingTables[i];
                if (!currentTable.HasData) continue;
                long start;
                long end;
                if (i == mappingTables.Count - 1)
                {
                    start = currentTable.LapStartTime;
                    end = currentTable.LapEndTime;
                    if (timestamp >= start && timestamp <= end)
                    {
                        return i;
                    }
                }
                else
                {
                    var nextTable = mappingTables[i + 1];
                    start = currentTable.LapStartTime;
                    var nextStart = nextTable.LapStartTime;
                    if (timestamp >= start && timestamp < nextStart)
                    {
                        //We prefer to select the ranges with no data due to caching mechanism
                        if (currentTable.HasData)
                        {
                            return i;
                        }
                        return i + 1;
                    }
                    // When timestamp is already below start, the second comparison is implied, so
                    // only the first condition matters here.
                    if (timestamp < start && timestamp < nextStart)
                    {
                        return i - 1;
                    }
                }
            }

            return i;
        }

        /// <summary>
        /// This method finds a mapping table whose scope the given value falls into.
        /// </summary>
        /// <param name="mappingTables"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int GetIndexOfMappingTableContainingValue(
            this IReadOnlyList<IMappingTable> mappingTables,
            double value)
        {
            if (!mappingTables.Any())
            {
                throw new InvalidOperationException("At least one mapping table is always expected");
            }

            var mappingTablesLength = mappingTables.Count;
            var lastIndex = mappingTablesLength - 1;
            var valueOffset = 0.0;

            for (var i = 0; i < mappingTablesLength; i++)
            {
                var currentMappingTable = mappingTables[i];
                if (!currentMappingTable.HasData) continue;

                var mappingTable = currentMappingTable.AsImmutable();
                var firstValueWithOffset = mappingTable.FirstValue + valueOffset;
                var lastValueWithOffset = mappingTable.LastValue + valueOffset;
                // Spans are half-open; only the last table includes its upper bound.
                if (value >= firstValueWithOffset && value < lastValueWithOffset)
                {
                    return i;
                }

                // special handling for items exactly on the edge:
                if (i == lastIndex && value >= firstValueWithOffset && value <= lastValueWithOffset)
                {
                    return i;
                }

                valueOffset += mappingTable.AbsoluteTotalChange;
            }

            return -1;
        }

        /// <summary>
        /// Gets the last valid (with data) mapping table in given collection.
        /// </summary>
        /// <param name="mappingTables">Collection of mapping tables in which we search for last valid one.</param>
        /// <param name="index"></param>
        /// <returns>Reference to the last valid mapping table or null if none found.</returns>
        public static IMappingTable GetLastValidMappingTable(this IReadOnlyList<IMappingTable> mappingTables, out int index)
        {
            index = -1;
            for (var i = mappingTables.Count - 1; i >= 0; i--)
            {
                index = i;
                if (mappingTables[i].HasData)
                {
                    return mappingTables[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Gets list of mapping tables containing a value range within given range.
        /// </summary>
        /// <param name="mappingTables">Reference to the container of mapping tables.</param>
        /// <param name="startValue">The start value to search for.</param>
        /// <param name="endValue">The end value to search for.</param>
        /// <param name="sessionState">Current session state.</param>
        /// <returns>The resulting collection of mapping tables.</returns>
        [NotNull]
        public static IMappingTable[] GetMappingTablesContainingValueRange(
            this IMappingTable[] mappingTables,
            double startValue,
            double endValue,
            SessionState sessionState)
        {
            var start = GetIndexOfMappingTableContainingValue(mappingTables, startValue);
            var length = mappingTables.Length;
            // An unmatched start value (-1) yields an empty array rather than a partial slice.
            if (start < 0 || start >= length)
            {
                return EmptyMappingTables;
            }
            var end = GetIndexOfMappingTableContainingValue(mappingTables, endValue);
            // GetIndexOfMappingTableContainingValue never returns an index greater than or equal
            // to length, so this clamp only matters if that lookup changes.
            if (sessionState == SessionState.InProgress && end >= length)
            {
                end = length - 1;
            }
            if (end < 0 || end >= length)
            {
                return EmptyMappingTables;
            }
            // Slice is called with start and end indexes, where end is the last index to include.
            return mappingTables.Slice(start, end);
        }

        /// <summary>
        /// Gets list of mapping tables covering a range within a given time range.
        /// </summary>
        /// <param name="mappingTables">Reference to the container of mapping tables.</param>
        /// <param name="startTime">The start time to search for.</param>
        /// <param name="endTime">The end time to search for.</param>
        /// <param name="sessionState">Current session state.</param>
        /// <returns>The resulting collection of mapping tables.</returns>
        [NotNull]
        public static IMappingTable[] GetMappingTablesCoveringTimeRange(
            this IMappingTable[] mappingTables,
            long startTime,
            long endTime,
            SessionState sessionState)
        {
            var start = GetIndexOfMappingTableContainingTimestampUsingLapTimes(mappingTables, startTime);
            var length = mappingTables.Length;
            if (start < 0 || start >= length)
            {
                return EmptyMappingTables;
            }
            // The end search starts at the start table, so the end index is not expected to fall
            // before start. The lap-times lookup can still return start - 1, which would make the
            // end index lower than the start index.
            var end = GetIndexOfMappingTableContainingTimestampUsingLapTimes(mappingTables, endTime, start);
            if (sessionState == SessionState.InProgress && end >= length)
            {
                end = length - 1;
            }
            if (end < 0 || end >= length)
            {
                return EmptyMappingTables;
            }
            return mappingTables.Slice(start, end);
        }



        /// <summary>
        /// Updates existing MappingTable at given index duration or creates new one if such MappingTable doesn't exist.
        /// </summary>
        /// <param name="mappingTables">Reference to the list of mapping tables.</param>
        /// <param name="mappingTableIndex">Index of the mapping table to update.</param>
        /// <param name="mappingTablesLength">Length of the collection of mapping tables.</param>
        /// <param name="newStartTime">The new start time of the mapping table's data.</param>
        /// <param name="newEndTime">The new end time of the mapping table's data.</param>
        /// <param name="newMappingTables">Reference to the collection of added mapping tables.</param>
        /// <param name="logger">Reference to the logger.</param>
        public static bool UpdateExistingMappingTableOrCreateNew(
            this IReadOnlyList<IMappingTable> mappingTables,
            int mappingTableIndex, int mappingTablesLength, long newStartTime, long newEndTime,
            ICollection<IMappingTable> newMappingTables, ILogger logger)
        {
            // Indexes below mappingTablesLength update the existing table in place and return the
            // result of UpdateTimeRange. Any other index appends a new table and always returns
            // true.
            if (mappingTableIndex < mappingTablesLength)
            {
                return mappingTables[mappingTableIndex].UpdateTimeRange(newStartTime, newEndTime);
            }

            newMappingTables.Add(new MappingTable(newStartTime, newEndTime, logger));
            return true;
        }
    }
}
