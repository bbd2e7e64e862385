/*
 * Chained stages that turn an IDataRequest into an IDataResult, which StopMetric consumes without
 * returning anything.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Data.Workflows
{
    using Api.Data.Request;
    using Request;

    internal interface IDataWorkflow
    {
        IDataRequest StartMetric(IDataRequest request);

        IDataResult RetrieveData(IDataRequest request);

        IDataResult UpdateParameter(IDataResult dataResult);

        void StopMetric(IDataResult result);
    }
}
