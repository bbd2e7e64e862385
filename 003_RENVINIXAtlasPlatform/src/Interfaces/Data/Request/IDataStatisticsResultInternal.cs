/*
 * Extends the public statistics result with the request it answers.
 */
using RENVINIX.Atlas.Api.Data.Request;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Request
{
    internal interface IDataStatisticsResultInternal : IDataStatisticsResult
    {
        IDataStatisticsRequest Request { get; }
    }
}
