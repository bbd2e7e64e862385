/*
 * Pairs a batch statistics request with the list of statistics results produced for it. Both are
 * fixed at construction, and nothing here checks that the result count matches the request count.
 */
using System.Collections.Generic;

using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    internal sealed class BatchDataStatisticsResult : IBatchDataStatisticsResult
    {
        public BatchDataStatisticsResult(IBatchDataStatisticsRequest request,
                                    IReadOnlyList<IDataStatisticsResult> dataStatisticsResults)
        {
            Request = request;
            DataStatisticsResults = dataStatisticsResults;
        }
        public IReadOnlyList<IDataStatisticsResult> DataStatisticsResults { get; }
        public IBatchDataStatisticsRequest Request { get; }
    }
}
