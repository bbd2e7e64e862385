/*
 * Declares an adapter contract for a single composite session. It offers the same next, previous,
 * GoTo and sample-increment navigation as the container adapter, but returns one ParameterValues
 * instead of a dictionary per composite session. It adds data statistics, GetSamples and
 * GetAbsoluteSamples reads, and parameter subscription. Its sample counts are keyed only by
 * SessionKey.
 */
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Diagnostics;
using SELNEVO.Core;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Adapters
{
    internal interface ICompositePdaAdapter : IPdaAdapter
    {
        ParameterValues GetAbsoluteSamples(int maxSampleCount, long startTime, long endTime);

        /// <summary>
        /// Every statistic comes back through an out parameter, and C# requires an implementation
        /// to assign all of them before it returns. That includes lap, an ILap, and the four
        /// DataStatusType and timestamp results for the maximum and minimum.
        /// </summary>
        [ExcludeFromNDependAnalysis]
        void GetDataStatistics(long start, long length, StatisticOption statisticOption, out double delta, out double maximum, out double minimum, out double mean, out double standardDeviation, out long maximumTime, out long minimumTime, out DataStatusType maximumStatus, out DataStatusType minimumStatus, out double sumOfSampleValues, out double sumOfSquaredSampleValues, out int numberOfSamples, out ILap lap, out double absoluteMean, out double sumOfAbsoluteSampleValues, out double startValue, out double endValue, out double geometricMeanValue, out double regressionInterceptValue, out double regressionSlopeValue, out double regressionRSquaredValue);
        ParameterValues GetNextData(long[] timestamps, bool interpolate);
        ParameterValues GetNextData(long[] timestamps, SampleMode sampleMode, bool interpolate);
        /// <summary>
        /// As in the container adapter, an int argument such as 50 binds to the sampleCount
        /// overload, and a long such as 50L binds to the endTime overload.
        /// </summary>
        ParameterValues GetNextSamples(int sampleCount);
        ParameterValues GetNextSamples(long endTime);
        ParameterValues GetPreviousSamples(int sampleCount);
        ParameterValues GetPreviousSamples(long endTime);
        ParameterValues GetSamples(int maxSampleCount, long startTime, long endTime);
        Dictionary<SessionKey, long?> GetSamplesCount(long startTimestamp, long endTimestamp);
        Dictionary<SessionKey, long?> GetSamplesCountEstimate(long startTimestamp, long endTimestamp);
        void GoTo(long time);
        void SetSampleIncrement(long increment);
        void SubscribeToParameter();
        void UnsubscribeFromParameter();
    }
}
