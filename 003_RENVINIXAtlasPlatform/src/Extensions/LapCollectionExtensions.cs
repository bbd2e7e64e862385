/*
 * Marks as fastest every cached lap whose Number equals the given lap's and clears IsFastest on
 * all others; laps are matched by number, not by reference.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data;

namespace RENVINIX.Atlas.Platform.Extensions
{
    internal static class LapCollectionExtensions
    {
        public static void UpdateFastestLap(this IReadOnlyList<ILap> cachedLaps, ILap lap)
        {
            for (int i = 0; i < cachedLaps.Count; i++)
            {
                ILap cachedLap = cachedLaps[i];
                cachedLap.IsFastest = cachedLap.Number == lap.Number;
            }
        }
    }
}
