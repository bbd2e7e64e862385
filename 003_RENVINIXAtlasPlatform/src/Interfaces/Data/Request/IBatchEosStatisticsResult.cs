/*
 * Holds a read-only list of EOS statistics results together with the batch request they answer.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data.Request;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Request
{
    internal interface IBatchEosStatisticsResult
    {
        IReadOnlyList<IEosStatisticsResult> EosStatisticsResults { get; }
        IBatchEosStatisticsRequest Request { get; }
    }
}
