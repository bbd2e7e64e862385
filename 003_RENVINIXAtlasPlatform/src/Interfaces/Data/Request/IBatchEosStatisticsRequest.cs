/*
 * Same shape as the data statistics batch: an asynchronous request carrying a read-only list of
 * EOS statistics requests and an identifier.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data.Request;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Request
{
    internal interface IBatchEosStatisticsRequest : IAsyncRequest
    {
        IReadOnlyList<IEosStatisticsRequest> EosStatisticsRequests { get; }

        long RequestId { get; }
    }
}
