/*
 * Reads one parameter's data within a composite session: absolute or plain samples in a time range
 * capped by a count, values at given timestamps, forward and backward sample reads by count or end
 * time, and sample counts per SessionKey. Statistics come either from one call with many out
 * values or as an IStatistics for one range or a list of ranges.
 */
using RENVINIX.Atlas.Api.Diagnostics;
using SELNEVO.Core;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.ParameterDataAccess
{
    public interface ICompositePdaAdapter : IPdaAdapter
    {
        ParameterValues GetAbsoluteSamples(int maxSampleCount, long startTime, long endTime);

        /// <summary>
        /// Returns every statistic through out parameters, so a caller receives all values at once
        /// even when it needs only one; the lap is also an output here.
        /// </summary>
        [ExcludeFromNDependAnalysis]
        void GetDataStatistics(long start, long length, StatisticOption statisticOption, bool weightedStatistics,
            out double delta, out double maximum, out double minimum, out double mean, out double standardDeviation,
            out long maximumTime, out long minimumTime, out DataStatusType maximumStatus, out DataStatusType minimumStatus,
            out double sumOfSampleValues, out double sumOfSquaredSampleValues, out int numberOfSamples, out ILap lap, out double absoluteMean,
            out double sumOfAbsoluteSampleValues,
            out double startValue, out double endValue, out double geometricMeanValue, out double regressionInterceptValue, out double regressionSlopeValue,
            out double regressionRSquaredValue);

        IStatistics GetDataStatistics(IReadOnlyList<IDataRange> ranges,
            StatisticOption statisticOption, bool weightedStatistics = false);

        IStatistics GetDataStatistics(IDataRange range,
            StatisticOption statisticOption, bool weightedStatistics = false);

        ParameterValues GetNextData(long[] timestamps, bool interpolate);

        ParameterValues GetNextData(long[] timestamps, SampleMode sampleMode, bool interpolate);

        /// <summary>
        /// Writes values and statuses into two out arrays instead of returning a ParameterValues.
        /// </summary>
        void GetNextData(int numberOfSamples, SampleMode sampleMode, bool interpolate, out double[] data, out DataStatusType[] status);

        ParameterValues GetNextSamples(int sampleCount);

        ParameterValues GetNextSamples(long endTime);

        ParameterValues GetPreviousSamples(int sampleCount);

        ParameterValues GetPreviousSamples(long endTime);

        long GetSampleIncrement();

        ParameterValues GetSamples(int maxSampleCount, long startTime, long endTime);

        Dictionary<SessionKey, long?> GetSamplesCount(long startTimestamp, long endTimestamp);

        Dictionary<SessionKey, long?> GetSamplesCountEstimate(long startTimestamp, long endTimestamp);

        void GoTo(long time);

        void SetSampleIncrement(long increment);
    }
}
