/*
 * Pairs a batch EOS statistics request with the list of results returned for it. Both are set once
 * in the constructor and exposed read-only.
 */
using System.Collections.Generic;

using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    internal sealed class BatchEosStatisticsResult : IBatchEosStatisticsResult
    {
        public BatchEosStatisticsResult(IBatchEosStatisticsRequest request,
                                       IReadOnlyList<IEosStatisticsResult> eosStatisticsResults)
        {
            Request = request;
            EosStatisticsResults = eosStatisticsResults;
        }

        public IReadOnlyList<IEosStatisticsResult> EosStatisticsResults { get; }
        public IBatchEosStatisticsRequest Request { get; }
    }
}
