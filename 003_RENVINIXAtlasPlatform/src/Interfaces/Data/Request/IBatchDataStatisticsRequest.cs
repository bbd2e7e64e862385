/*
 * Describes an asynchronously completed batch holding a read-only list of data statistics
 * requests, tagged with a numeric request identifier.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Request;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Request
{
    internal interface IBatchDataStatisticsRequest : IAsyncRequest
    {
        IReadOnlyList<IDataStatisticsRequest> BatchStatisticsRequest { get; }

        long RequestId { get; }
    }
}
