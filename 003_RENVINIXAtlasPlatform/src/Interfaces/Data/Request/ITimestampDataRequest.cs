/*
 * Adds a settable set of mapped timestamps to a data request.
 */
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Request
{
    internal interface ITimestampDataRequest : IDataRequest
    {
        TimestampValuesBase MappedTimestamps { get; set; }
    }
}
