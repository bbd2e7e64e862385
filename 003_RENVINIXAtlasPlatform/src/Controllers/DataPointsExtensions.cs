/*
 * Reads one sample from an array of data points, picking the index from the sample direction and
 * the iteration.
 */
using System;
using RENVINIX.Atlas.Api;


namespace RENVINIX.Atlas.Platform.Controllers
{
    internal static class DataPointsExtensions
    {
        internal static long GetPoint(this long[] dataPoints, SampleDirection direction, int iteration)
        {
            switch (direction)
            {
                case SampleDirection.Center: return dataPoints[iteration];
                // Backward reads the previous slot, so iteration 3 gives index 2. Iteration 0
                // indexes -1 and throws.
                case SampleDirection.Backward: return dataPoints[iteration - 1];
                default: throw new ArgumentOutOfRangeException("direction", direction, "Sample Direction not set");
            }
        }
    }
}
