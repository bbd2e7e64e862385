/*
 * Writes sampleCount timestamps into a caller-supplied TimestampValuesBase, working either from a
 * start and an end or from a start and an interval.
 */
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Interfaces.Data
{
    /// <summary>
    /// Generates timestamps for a range.
    /// </summary>
    interface ITimestampService
    {
        void GenerateAdjustedLinearTimestamps(long start, long end, long sampleCount, TimestampValuesBase mappedTimestamps);
        void GenerateLinearTimestamps(long start, long end, long sampleCount, TimestampValuesBase mappedTimestamps);
        /// <summary>
        /// Takes a double interval instead of an end timestamp.
        /// </summary>
        void GenerateLinearTimestamps(long start, double interval, long sampleCount, TimestampValuesBase mappedTimestamps);
    }
}
