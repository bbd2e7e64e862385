/*
 * Pairs a read-only list of data statistics results with the batch request they belong to.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Request;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Request
{
    internal interface IBatchDataStatisticsResult
    {
        IReadOnlyList<IDataStatisticsResult> DataStatisticsResults { get; }
        IBatchDataStatisticsRequest Request { get; }
    }
}
