/*
 * Keeps a composite session's lap mapping tables current and recomputes their absolute positions.
 * EnsureUpToDate fetches new mappings for each table through the session's range function. It
 * flags empty tables of finished sessions for removal in the shared store, and it calls
 * UpdateAbsoluteValues when any table gained data. UpdateAbsoluteValues rereads the tables from
 * the store, so it sees the array left after any removal. It chains absolute values from the first
 * lap to the last, then links each table to its neighbours.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Extensions;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Platform.Data.AxisMapping.OutputOverRange;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RENVINIX.Atlas.Platform.Data.AxisMapping
{
    internal class LapBaseMappingTableUpdateService : ILapBaseMappingTableUpdateService
    {
        /// <summary>
        /// Largest first sample value that may still be added to the running absolute value; above
        /// it the lap counts as a jump or reset and starts at the previous lap's end value.
        /// </summary>
        private const double MaximumLapResetIncrement = 1000;

        private readonly ILapBasedMappingTablesInfoStore store;
        private readonly IAxisMappingOutputOverRangeFuncService funcService;

        public LapBaseMappingTableUpdateService(IAxisMappingOutputOverRangeFuncService funcService, ILapBasedMappingTablesInfoStore store)
        {
            this.funcService = funcService;
            this.store = store;
        }

        public bool EnsureUpToDate(MappingTableInfo mappingTableInfo, ICompositeSessionController compositeSession, bool backfillUpdateTimerEnabled)
        {
            // Positions in mappingTableInfo.Tables; the store removes them only if that snapshot's
            // version is still the stored one.
            List<int> indexesToRemove = new List<int>();
            funcService.TryGet(compositeSession.Key, out var calculateXAxisMappingOutputTimestampsOverRange);

            bool isTableUpdated = false;
            int length = mappingTableInfo.Length;
            for (int i = 0; i < length; i++)
            {
                IMappingTable mappingTable = mappingTableInfo.Tables[i];
                bool initialMappingTableHasData = mappingTable.HasData;

                // False means the fetch failed; a table is flagged only if it also has no data and
                // every session's state reports IsNotLive, so tables of live sessions stay and are
                // retried.
                if (!mappingTable.EnsureMappingTableIsUpToDate(calculateXAxisMappingOutputTimestampsOverRange, out bool isUpdated))
                {
                    if (!isUpdated && !mappingTable.HasData && compositeSession.SessionControllers.All(x => x.State.IsNotLive()))
                    {
                        indexesToRemove.Add(i);
                    }
                }
                else if (isUpdated)
                {
                    // When a table gets data for the first time, the table before it is set to
                    // refetch on its next update while keeping its contents; skipped for index 0
                    // and when the backfill timer is off.
                    if (!initialMappingTableHasData && i > 0 && backfillUpdateTimerEnabled)
                    {
                        mappingTableInfo.Tables[i - 1].ForceRefresh(clearContents: false);
                    }

                    isTableUpdated = true;
                }
            }

            if (indexesToRemove.Count > 0)
            {
                store.TryRemoveFlaggedMappingTables(compositeSession.InstanceIdentifier, mappingTableInfo, indexesToRemove);
            }

            if (isTableUpdated)
            {
                // Absolute values are recomputed only when some table gained timestamps in this
                // pass; the method returns true on every path.
                UpdateAbsoluteValues(compositeSession);
            }

            return true;
        }

        /// <summary>
        /// Carries two running values from lap to lap: lastAbsolute, the previous lap's end value
        /// extrapolated to its lap end, and lastTableLastRawSample, the previous lap's last raw
        /// value.
        /// </summary>
        private void UpdateAbsoluteValues(ICompositeSessionController compositeSession)
        {
            funcService.TryGet(compositeSession.Key, out var calculateXAxisMappingOutputTimestampsOverRange);

            double lastAbsolute = 0;
            double lastTableLastRawSample = double.MaxValue;
            store.TryGetValue(compositeSession.InstanceIdentifier, out MappingTableInfo mappingTableInfo);
            IMappingTable[] mappingTables = mappingTableInfo.Tables;

            // First mapping tables are processed in increasing direction so all absolute position starts from 0 and only increases
            for (int i = 0; i < mappingTables.Length; i++)
            {
                bool isFirstTable = i == 0;
                IMappingTable table = mappingTables[i];
                // Fetches any table still flagged for update, so the snapshot below reflects
                // current data; the result is ignored.
                table.EnsureMappingTableIsUpToDate(calculateXAxisMappingOutputTimestampsOverRange, out _);

                // Only the first-lap flag changes here; the null arguments keep the stored
                // absolutes, and the cached snapshot is dropped so AsImmutable rebuilds it.
                table.UpdateAbsoluteValues(null, null, null, null, isFirstTable);

                ImmutableMappingTable immutableTable = table.AsImmutable();
                double firstAbsolute;

                bool lapHadPositionJump = false;

                // First table
                if (isFirstTable)
                {
                    // For first lap the first absolute value is from the start of the lap
                    firstAbsolute = lastAbsolute + immutableTable.FirstSampleValue;
                }
                else if (lastTableLastRawSample > 0 && immutableTable.FirstSampleValue >= lastTableLastRawSample)
                {
                    // Handle position discontinuity  between laps
                    // Since the value are raw we can't simply use the last absolute value, we need to calculate the difference between the last raw value of the previous lap and the first raw value of the current lap and sum this to the lastAbsolutevalue.
                    firstAbsolute = lastAbsolute + (immutableTable.FirstSampleValue - lastTableLastRawSample);

                    // Example: previous raw end 5000, first sample 5030 and running absolute 12000
                    // give firstAbsolute 12030.
                    lapHadPositionJump = true;
                }
                else if (immutableTable.FirstSampleValue > MaximumLapResetIncrement || immutableTable.FirstTimestamp <= immutableTable.LapStartTime || immutableTable.FirstValue < 0)
                {
                    // Position jump or a lap reset
                    firstAbsolute = lastAbsolute;
                }
                else
                {
                    // Negative first samples are clamped to 0: running absolute 12000 with first
                    // sample 40 gives 12040, and with -5 gives 12000.
                    firstAbsolute = lastAbsolute + Math.Max(immutableTable.FirstSampleValue, 0);
                }

                double lapValueChange = (immutableTable.LastValue - immutableTable.SecondToLastValue);
                // Example: second-to-last sample at 900, last at 1000 and lap end at 1200 give a
                // ratio of (1200 - 1000) / 100 = 2, used as the Lerp weight toward lapValueChange.
                long totalTimestampsInLap = immutableTable.LastTimestamp - immutableTable.SecondToLastTimestamp;
                // If the last two timestamps are equal, the slope is undefined and no extrapolation
                // is applied.
                double timeRatioInLapEnd = totalTimestampsInLap == 0 ? 0 : (immutableTable.LapEndTime - immutableTable.LastTimestamp) / (double)totalTimestampsInLap;

                // The table stores this value without extrapolation, while lastAbsolute, carried
                // to the next lap, also adds the change extrapolated to the lap end.
                double newLastAbsolute = firstAbsolute + immutableTable.TotalChange;
                lastTableLastRawSample = immutableTable.LastRawValue;
                lastAbsolute = newLastAbsolute + ExtendedMath.Lerp(0, lapValueChange, timeRatioInLapEnd);

                var lapValuesHasNotReset = immutableTable.FirstTimestamp <= immutableTable.LapStartTime || immutableTable.FirstValue < 0;
                table.UpdateAbsoluteValues(firstAbsolute, newLastAbsolute, lapHadPositionJump, !isFirstTable && lapValuesHasNotReset, isFirstTable);
            }

            // The previous and next tables of it's table count be set once the table is updated
            for (int i = 0; i < mappingTables.Length; i++)
            {
                IMappingTable table = mappingTables[i];
                if (i < mappingTables.Length - 1)
                {
                    IMappingTable nextTable = mappingTables[i + 1];
                    table.UpdateNextTableInfo(nextTable.AsImmutable().LapStartAbsoluteValue, nextTable.LapStartTime, nextTable.AsImmutable().FirstAbsoluteValue, nextTable.StartTime);
                }

                // Index i - 1 exists because the first loop marked only index 0 as the first lap
                // in the session.
                if (!table.IsFirstLapInSession)
                {
                    IMappingTable previousTable = mappingTables[i - 1];
                    table.UpdatePreviousTableInfo(previousTable.AsImmutable().LastAbsoluteValue, previousTable.EndTime);
                }
            }
        }
    }
}
