/*
 * Answers five kinds of request and returns the results directly. Data, sample data and statistics
 * requests each give one result. Composite data and composite sample data requests each give a
 * dictionary of results keyed by composite session key.
 */
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Platform.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Interfaces.Data;

internal interface IDataRepository
{
    IDictionary<CompositeSessionKey, IDataResult> ProcessCompositeGetDataRequest(CompositeDataRequest request);
    Dictionary<CompositeSessionKey, ISampleDataResult> ProcessCompositeGetSampleDataRequest(ICompositeSampleDataRequest request);
    IDataResult ProcessGetDataRequest(IDataRequest request);
    IDataStatisticsResult ProcessGetDataStatisticsRequest(IDataStatisticsRequest request);
    ISampleDataResult ProcessGetSampleDataRequest(ISampleDataRequest request);
}
