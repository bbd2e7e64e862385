/*
 * Chained stages for sample requests: a request is started, RetrieveData turns it into a result,
 * the result is updated, and StopMetric consumes it without returning anything.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Data.Workflows
{
    using Api.Data.Request;
    using Request;

    internal interface ISampleDataWorkflow
    {
        ISampleDataRequest StartMetric(ISampleDataRequest request);

        ISampleDataResult RetrieveData(ISampleDataRequest request);

        ISampleDataResult UpdateParameter(ISampleDataResult result);

        void StopMetric(ISampleDataResult result);
    }
}
