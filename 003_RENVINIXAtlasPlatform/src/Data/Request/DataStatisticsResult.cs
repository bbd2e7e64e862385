/*
 * Holds the outcome of one statistics request: the request itself, the statistics keyed by
 * composite session key, and the lap taken from that request.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    /// <summary>
    ///     Encapsulates the results of a statistics request.
    /// </summary>
    [ExcludeFromNDependAnalysis("Fails on too many parameters, but mirroring SQL Race types.")]
    internal sealed class DataStatisticsResult : IDataStatisticsResultInternal
    {
        public DataStatisticsResult(IDataStatisticsRequest request, IDictionary<CompositeSessionKey, IStatistics> statisticResult)
        {
            Request = request;
            StatisticResult = statisticResult;
            // Lap is read from the request only once, here, so a later change to request.Lap does
            // not show up in this property. A null request throws at this line.
            Lap = request.Lap;
        }

        public IDataStatisticsRequest Request { get; }

        public IDictionary<CompositeSessionKey, IStatistics> StatisticResult { get; }

        public ILap Lap { get; }
    }
}
