/*
 * Reads parameter data across a container of composite sessions and keys every result by
 * CompositeSessionKey. It covers reads at given timestamps, sample reads forward or backward by
 * count or end time, statistics over a start and duration, and sample counts per SessionKey within
 * each composite session.
 */
using SELNEVO.Core;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.ParameterDataAccess
{
    public interface ICompositeContainerPdaAdapter : IPdaAdapter
    {
        /// <summary>
        /// Fills the dictionary passed by ref, which the callee may also replace, rather than
        /// returning a new one.
        /// </summary>
        void GetNextData(long[] timestamps, bool interpolate, ref Dictionary<CompositeSessionKey, ParameterValues> dataResult);

        void GetNextData(long[] timestamps, SampleMode sampleMode, bool interpolate, ref Dictionary<CompositeSessionKey, ParameterValues> dataResult);

        Dictionary<CompositeSessionKey, IStatistics> GetDataStatistics(
            long startTimeStamp,
            long duration,
            bool weightStatistics,
            StatisticOption statisticOption,
            ILap lap = null,
            bool isEos = false);

        Dictionary<CompositeSessionKey, ParameterValues> GetNextSamples(long endTime, bool useRelativeTimes = false);

        Dictionary<CompositeSessionKey, ParameterValues> GetNextSamples(int sampleCount);

        Dictionary<CompositeSessionKey, ParameterValues> GetPreviousSamples(long endTime);

        Dictionary<CompositeSessionKey, ParameterValues> GetPreviousSamples(int sampleCount);

        /// <summary>
        /// Counts are nullable per SessionKey, so a session's count can be absent.
        /// </summary>
        Dictionary<CompositeSessionKey, Dictionary<SessionKey, long?>> GetSamplesCount(long startTime, long endTime);

        Dictionary<CompositeSessionKey, Dictionary<SessionKey, long?>> GetSamplesCountEstimate(long startTime, long endTime);

        void GoTo(long time);

        void SetSampleIncrement(long increment);

        void SetPdaDifference(bool value);
    }
}
