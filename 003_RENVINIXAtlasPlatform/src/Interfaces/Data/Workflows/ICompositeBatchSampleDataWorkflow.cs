/*
 * Workflow over composite batch sample data: StartMetric and RetrieveData take the request, while
 * StopMetric and UpdateParameter take a result, and only update returns one.
 */
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Workflows
{
    internal interface ICompositeBatchSampleDataWorkflow
    {
        ICompositeBatchSampleDataResult RetrieveData(ICompositeBatchSampleDataRequest request);
        ICompositeBatchSampleDataRequest StartMetric(ICompositeBatchSampleDataRequest request);
        void StopMetric(ICompositeBatchSampleDataResult results);
        ICompositeBatchSampleDataResult UpdateParameter(ICompositeBatchSampleDataResult results);
    }
}
