/*
 * Same four-method workflow shape over composite batch data: start and retrieve take a request,
 * while stop and update take a result.
 */
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Workflows
{
    internal interface ICompositeBatchDataWorkflow
    {
        ICompositeBatchDataResult RetrieveData(ICompositeBatchDataRequest request);
        ICompositeBatchDataRequest StartMetric(ICompositeBatchDataRequest request);
        void StopMetric(ICompositeBatchDataResult result);
        ICompositeBatchDataResult UpdateParameter(ICompositeBatchDataResult results);
    }
}
