/*
 * Entry point for loading parameter data, samples and statistics. Each method takes a single
 * request object and returns nothing, so callers cannot read results from a return value.
 */
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Platform.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;

namespace RENVINIX.Atlas.Platform.Interfaces.Data
{
    /// <summary>
    /// Loads parameter data, samples and statistics for data requests.
    /// </summary>
    interface IParameterDataRepository
    {
        void LoadBatchDataStatistics(IBatchDataStatisticsRequest request);
        void LoadCompositeBatchData(ICompositeBatchDataRequest compositeBatchRequest);
        void LoadCompositeBatchSampleData(ICompositeBatchSampleDataRequest compositeBatchSampleRequest);
        /// <summary>
        /// CompositeDataRequest and CompositeSampleDataRequest are passed as concrete classes,
        /// unlike the interface-typed requests of the other methods.
        /// </summary>
        void LoadCompositeData(CompositeDataRequest compositeRequest);
        void LoadCompositeSampleData(CompositeSampleDataRequest request);
        void LoadData(IDataRequest request);
        void LoadDataStatistics(IDataStatisticsRequest request);
        void LoadEosStatistics(IBatchEosStatisticsRequest request);
        void LoadSampleData(ISampleDataRequest request);
    }
}
