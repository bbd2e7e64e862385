/*
 * Tests whether a lap lies wholly within an inclusive time range; a lap with no end time is taken
 * to end at its start plus its lap time.
 */
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;

namespace RENVINIX.Atlas.Platform.Extensions
{
    internal static class LapAdapterExtensions
    {
        public static bool IsContainedInRange(this ILapAdapter lap, long start, long end)
        {
            long lapEndTime = lap.EndTime ?? lap.StartTime + lap.LapTime;
            return lap.StartTime >= start && lapEndTime <= end;
        }
    }
}
