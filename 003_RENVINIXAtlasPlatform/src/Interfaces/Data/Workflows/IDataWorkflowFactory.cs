/*
 * Builds one long-running workflow per request kind, nine in all, each typed by the request it
 * accepts through ProcessRequest. Two are typed by concrete request classes rather than
 * interfaces. Because ILongRunningWorkflow is contravariant in its input, a workflow built for a
 * base request type can also be used where one for a derived request type is expected.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Data.Workflows
{
    using RENVINIX.Atlas.Platform.Data.Request;
    using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
    using RENVINIX.Atlas.Api.Data.Request;

    internal interface IDataWorkflowFactory
    {
        ILongRunningWorkflow<IBatchDataStatisticsRequest> CreateBatchDataStatisticsWorkflow();

        ILongRunningWorkflow<ICompositeBatchDataRequest> CreateCompositeBatchDataWorkflow();

        ILongRunningWorkflow<ICompositeBatchSampleDataRequest> CreateCompositeBatchSampleDataWorkflow();

        ILongRunningWorkflow<CompositeDataRequest> CreateCompositeDataWorkflow();

        ILongRunningWorkflow<CompositeSampleDataRequest> CreateCompositeSampleDataWorkflow();

        ILongRunningWorkflow<IDataStatisticsRequest> CreateDataStatisticsWorkflow();
        
        ILongRunningWorkflow<IDataRequest> CreateDataWorkflow();

        ILongRunningWorkflow<IBatchEosStatisticsRequest> CreateEosStatisticsWorkflow();
        
        ILongRunningWorkflow<ISampleDataRequest> CreateSampleDataWorkflow();
    }
}
