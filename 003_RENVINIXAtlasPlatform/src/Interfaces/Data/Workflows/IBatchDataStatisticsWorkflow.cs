/*
 * Four steps over batch data statistics: StartMetric returns a request, RetrieveData and
 * UpdateParameter return results, and StopMetric takes a result.
 */
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Workflows
{
    internal interface IBatchDataStatisticsWorkflow
    {
        IBatchDataStatisticsResult RetrieveData(IBatchDataStatisticsRequest request);
        IBatchDataStatisticsRequest StartMetric(IBatchDataStatisticsRequest request);
        void StopMetric(IBatchDataStatisticsResult result);
        IBatchDataStatisticsResult UpdateParameter(IBatchDataStatisticsResult results);
    }
}
