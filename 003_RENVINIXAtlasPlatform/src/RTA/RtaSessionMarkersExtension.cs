/*
 * Builds the read-only lap list for a session from the marker list stored under "Laps". Each
 * marker is adapted into a lap, and the laps are sorted by lap id. Missing markers give an empty
 * list.
 */
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Platform.Data;
using RENVINIX.Atlas.Platform.Data.Adapters;
using SELNEVO.Core;
using SELNEVO.RTA.Model;
using System.Collections.Generic;
using System.Linq;

namespace RENVINIX.Atlas.Platform.RTA;

internal static class RtaSessionMarkersExtension
{
    internal static IReadOnlyList<ILap> ToLaps(this IDictionary<string, IList<SessionMarker>> sessionMarkers, SessionKey key)
    {
        var laps = new List<ILap>();

        // A null dictionary, a missing "Laps" entry or a null list all skip to the empty result.
        if (sessionMarkers != null && sessionMarkers.TryGetValue("Laps", out var items) && items != null)
        {
            foreach (var sessionSummaryLap in items)
            {
                var lap = new Lap(new RtaLapAdapter(sessionSummaryLap, key));
                laps.Add(lap);
            }

            // Sorted by LapId, so the list order does not depend on the order of the markers.
            return laps.OrderBy(x => x.LapId).ToList().AsReadOnly();
        }

        return laps;
    }
}
