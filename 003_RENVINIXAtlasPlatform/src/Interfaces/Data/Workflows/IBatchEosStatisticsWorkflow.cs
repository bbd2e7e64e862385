/*
 * Same four-method shape as the data statistics workflow, typed to EOS statistics batch requests
 * and results.
 */
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Workflows
{
    internal interface IBatchEosStatisticsWorkflow
    {
        IBatchEosStatisticsResult RetrieveData(IBatchEosStatisticsRequest request);
        IBatchEosStatisticsRequest StartMetric(IBatchEosStatisticsRequest request);
        void StopMetric(IBatchEosStatisticsResult result);
        IBatchEosStatisticsResult UpdateParameter(IBatchEosStatisticsResult results);
    }
}
