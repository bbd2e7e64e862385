/*
 * Merges the laps or markers of several sessions into one list. Sessions are walked in start-time
 * order while a window is tracked, running from the earliest start to the latest end of the
 * sessions already seen. Items from later sessions that the helpers place inside that window are
 * skipped, and items straddling its edges are clipped in place. For laps, the fastest significant
 * lap is flagged and its name suffixed before the list is sorted by start time. Markers are
 * returned paired with their session key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Platform.Data.Adapters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;

namespace RENVINIX.Atlas.Platform.Extensions
{
    internal static class SessionAdapterCollectionExtensions
    {
        /// <summary>
        /// Returned for empty input and shared across calls, so callers must not mutate it through
        /// a cast.
        /// </summary>
        private static readonly IReadOnlyList<ILapAdapter> EmptyLapsList = new List<ILapAdapter>();
        private static readonly IReadOnlyList<(IMarker, SELNEVO.Core.SessionKey)> EmptyMarkersList = new List<(IMarker, SELNEVO.Core.SessionKey)>();
        private static readonly LapStartTimeInAscendingOrder LapStartTimeComparer = new LapStartTimeInAscendingOrder();

        public static IReadOnlyList<ILapAdapter> AppendLaps(this IList<ISessionAdapter> sessions)
        {
            if (sessions.Count == 0)
            {
                return EmptyLapsList;
            }
            var laps = new List<MergedLapAdapter>();
            var fastestLapIndex = -1;
            var fastestLapTime = long.MaxValue;

            //Code for multiple session stuff:
            var prevSessionStartTime = long.MaxValue;
            // Despite the name, this holds the latest end time of the sessions processed so far.
            // Together with prevSessionStartTime it forms the covered window, which starts empty
            // (MaxValue to MinValue), so the first session's laps pass through untouched.
            var curSessionStartTime = long.MinValue;

            foreach (var currentSession in sessions.OrderBy(s => s.StartTime))
            {
                foreach (var lap in currentSession.Laps)
                {
                    var curLapStartTime = lap.StartTime;
                    // A lap with no end time is treated as ending at its start plus its lap time.
                    var curLapEndTime = lap.EndTime ?? lap.StartTime + lap.LapTime;
                    if (lap.IsContainedInRange(prevSessionStartTime, curSessionStartTime))
                        continue;
                    // Example: a first session from 100 to 200 gives the window (100, 200). A lap
                    // from 180 to 260 in the next session has its start in range, so StartTime
                    // becomes 200; a lap from 50 to 150 would instead get EndTime 100. These
                    // writes change the source lap objects.
                    if (IsInRange(curLapEndTime, prevSessionStartTime, curSessionStartTime))
                        lap.EndTime = prevSessionStartTime;
                    if (IsInRange(curLapStartTime, prevSessionStartTime, curSessionStartTime))
                        lap.StartTime = curSessionStartTime;

                    // The index passed is laps.Count before Add, that is, the lap's position in
                    // insertion order.
                    UpdateFastestLapAndIndex(lap, laps.Count, ref fastestLapIndex, ref fastestLapTime);
                    laps.Add(new MergedLapAdapter(lap));
                }

                //Code for multiple session stuff:
                prevSessionStartTime = Math.Min(currentSession.StartTime, prevSessionStartTime);
                curSessionStartTime = Math.Max(currentSession.EndTime, curSessionStartTime);
            }
            
            if (fastestLapIndex == -1)
            {
                laps.Sort(LapStartTimeComparer);
                return laps;
            }

            // Marked before Sort because fastestLapIndex refers to insertion order; the lap's name
            // also gets an f suffix.
            laps[fastestLapIndex].IsFastestLap = true;
            laps[fastestLapIndex].Name += "f";
            laps.Sort(LapStartTimeComparer);
            return laps;
        }

        // Primarily meant for handling laps that start before prev sessions end and end after prev sessions end.
        private static bool IsInRange(this long time, long start, long end)
        {
            // Both bounds are exclusive: with start 100 and end 200, the times 100 and 200 are out
            // of range and 150 is in.
            return time > start && time < end;
        }


        private static void UpdateFastestLapAndIndex(ILapAdapter lap, int currentIndex, ref int fastestLapIndex,
            ref long fastestLapTime)
        {
            // Only significant laps count, and a lap must be strictly faster, so on a tie the lap
            // processed first keeps the mark.
            if (lap.LapTime >= fastestLapTime || !lap.IsSignificantLap) return;

            fastestLapTime = lap.LapTime;
            fastestLapIndex = currentIndex;
        }

        public static IReadOnlyList<(IMarker, SELNEVO.Core.SessionKey)> AppendMarkers(this IList<ISessionAdapter> sessions)
        {
            if (sessions.Count == 0)
            {
                return EmptyMarkersList;
            }

            var markers = new List<(IMarker, SELNEVO.Core.SessionKey)>();
            //Code for multiple session stuff:
            var prevSessionStartTime = long.MaxValue;
            var curSessionEndTime = long.MinValue;

            foreach (var currentSession in sessions.OrderBy(s => s.StartTime))
            {
                var sessionKey = currentSession.Key;
                var validMarkers = currentSession.Markers.Where(m => m.IsValid())
                    .Where(m => m.IsValid());
                foreach (var marker in validMarkers)
                {
                    if (marker.IsContainedInRange(prevSessionStartTime, curSessionEndTime))
                        continue;
                    // Markers straddling the window's end are moved to start at that end, and
                    // markers straddling its start are cut to end there, again changing the source
                    // markers.
                    if (marker.OverlapsWithSessionEnd(prevSessionStartTime, curSessionEndTime)) 
                        marker.StartTimestamp = curSessionEndTime;
                    if (marker.OverlapsWithSessionStart(prevSessionStartTime, curSessionEndTime))
                        marker.EndTimestamp = prevSessionStartTime;

                    markers.Add((marker, sessionKey));
                }

                //Code for multiple session stuff:
                prevSessionStartTime = Math.Min(currentSession.StartTime, prevSessionStartTime);
                curSessionEndTime = Math.Max(currentSession.EndTime, curSessionEndTime);
            }

            // Left in session start order, then in each session's own marker order; there is no
            // final sort.
            return markers;
        }

        private sealed class LapStartTimeInAscendingOrder : IComparer<ILapAdapter>
        {
            public int Compare(ILapAdapter x, ILapAdapter y)
            {
                var comparisonResult = x.StartTime.CompareTo(y.StartTime);
                // Laps with equal start times are ordered by shorter lap time first.
                return comparisonResult != 0 ? comparisonResult : x.LapTime.CompareTo(y.LapTime);
            }
        }
    }
}
