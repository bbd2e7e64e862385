/*
 * Gives how far a timestamp lies through a lap as a fraction: 0 before the start or with no lap
 * time, 1 past the end; e.g. start 1000, lap time 500, value 1250 gives 0.5.
 */
using RENVINIX.Atlas.Api.Data;

namespace RENVINIX.Atlas.Platform.Extensions
{
    internal static class LapExtensions
    {
        public static double PositionAsRatio(this ILap lap, long value)
        {
            if (!lap.LapTime.HasValue)
            {
                return 0;
            }

            if (value < lap.StartTime)
            {
                return 0;
            }

            if (value > (lap.EndTime ?? lap.StartTime + lap.LapTime.GetValueOrDefault()))
            {
                return 1;
            }

            return (value - lap.StartTime) / (double)lap.LapTime.GetValueOrDefault();
        }
    }
}
