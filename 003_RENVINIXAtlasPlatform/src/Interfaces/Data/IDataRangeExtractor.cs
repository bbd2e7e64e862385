/*
 * Extracts a sequence of data ranges from a data result.
 */
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Request;

namespace RENVINIX.Atlas.Platform.Interfaces.Data;

internal interface IDataRangeExtractor
{
    IEnumerable<IDataRange> Extract(IDataResultBase result);
}
