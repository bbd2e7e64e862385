/*
 * Creates one data range extractor for missing ranges and another for pending ranges.
 */
using RENVINIX.Atlas.Api.Data;

namespace RENVINIX.Atlas.Platform.Interfaces.Data;

internal interface IDataRangeExtractorFactory
{
    IDataRangeExtractor CreateMissingDataRangeExtractor();
    IDataRangeExtractor CreatePendingDataRangeExtractor();
}
