/*
 * Chained stages for statistics requests. StartMetric and UpdateParameter each return their input
 * type, RetrieveData sits between them, and StopMetric consumes the final result.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Data.Workflows
{
    using Api.Data.Request;

    internal interface IDataStatisticsWorkflow
    {
        IDataStatisticsRequest StartMetric(IDataStatisticsRequest request);

        IDataStatisticsResult RetrieveData(IDataStatisticsRequest request);

        IDataStatisticsResult UpdateParameter(IDataStatisticsResult dataResult);

        void StopMetric(IDataStatisticsResult result);
    }
}
