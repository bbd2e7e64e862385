/*
 * Exposes, as read-only properties, a workflow for each of the nine request kinds that
 * IDataWorkflowFactory creates, matching its methods type for type. Nothing here fixes whether a
 * getter returns a shared instance or builds a new one on each read, so callers that care about
 * identity must rely on the implementation.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Data.Workflows
{
    using RENVINIX.Atlas.Platform.Data.Request;
    using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
    using RENVINIX.Atlas.Api.Data.Request;

    internal interface IDataWorkflowService
    {
        ILongRunningWorkflow<IBatchDataStatisticsRequest> GetBatchDataStatisticsWorkflow { get; }

        ILongRunningWorkflow<ICompositeBatchDataRequest> GetCompositeBatchDataWorkflow { get; }

        ILongRunningWorkflow<ICompositeBatchSampleDataRequest> GetCompositeBatchSampleDataWorkflow { get; }

        ILongRunningWorkflow<CompositeDataRequest> GetCompositeDataWorkflow { get; }

        ILongRunningWorkflow<CompositeSampleDataRequest> GetCompositeSampleDataWorkflow { get; }

        ILongRunningWorkflow<IDataStatisticsRequest> GetDataStatisticsWorkflow { get; }

        ILongRunningWorkflow<IDataRequest> GetDataWorkflow { get; }

        ILongRunningWorkflow<IBatchEosStatisticsRequest> GetEosStatisticsWorkflow { get; }

        ILongRunningWorkflow<ISampleDataRequest> GetSampleDataWorkflow { get; }
    }
}
