/*
 * Handles statistics requests: RetrieveData delegates wholly to the repository, and
 * UpdateParameter passes each statistic to the available parameter controller with the same
 * CompositeSessionKey. The round-trip timer is keyed by the request's RequestId. StopMetric and
 * UpdateParameter act only on results that implement IDataStatisticsResultInternal and carry a
 * request; other results are passed through or ignored.
 */
using System.Linq;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Workflows;

namespace RENVINIX.Atlas.Platform.Data.Workflows
{
    internal class DataStatisticsWorkflow : IDataStatisticsWorkflow
    {
        #region Fields

        private readonly IDataRepository dataRepository;
        private readonly IAtlasMetrics metrics;

        #endregion

        //Constructor
        #region Constructor

        public DataStatisticsWorkflow(
            IDataRepository dataRepository,
            IAtlasMetrics metrics)
        {
            this.dataRepository = dataRepository;
            this.metrics = metrics;
        }

        #endregion

        //Methods
        #region IDataStatisticsWorkflow Members

        public IDataStatisticsResult RetrieveData(IDataStatisticsRequest request)
        {
            return dataRepository.ProcessGetDataStatisticsRequest(request);
        }

        public IDataStatisticsRequest StartMetric(IDataStatisticsRequest request)
        {
            // Keyed by RequestId, so StopMetric can stop this timer only when the result's request
            // carries the same id.
            metrics.GetMetricTimer(MetricDefinitions.GetDataStatisticsRoundTripTime, request.RequestId);
            return request;
        }

        public void StopMetric(IDataStatisticsResult result)
        {
            // A result without the internal interface or without a request gives no id to stop by,
            // so nothing is stopped.
            if (!(result is IDataStatisticsResultInternal resultInternal))
                return;

            if (resultInternal.Request == null)
                return;

            metrics.StopMetric(MetricDefinitions.GetDataStatisticsRoundTripTime, resultInternal.Request.RequestId);
        }

        public IDataStatisticsResult UpdateParameter(IDataStatisticsResult result)
        {
            if (!(result is IDataStatisticsResultInternal resultInternal))
                return result;

            if (resultInternal.Request == null)
                return result;

            // Each statistic is keyed by composite session key and goes to the first available
            // controller with that key, together with the request's statistic level and the
            // result's lap; keys with no controller are dropped silently.
            var parameterSetController = resultInternal.Request.Parameter;

            //Determine associated parameter
            if (parameterSetController != null)
            {
                //Process data result
                foreach (var statisticResult in result.StatisticResult)
                {
                    //Associate with best fit parameter
                    parameterSetController.AvailableParameterControllers
                        .FirstOrDefault(p => p.CompositeSessionKey == statisticResult.Key)
                        ?.AddOrUpdateStatisticResult(resultInternal.Request.StatisticLevel, statisticResult.Value, resultInternal.Lap);
                }
            }

            return result;
        }

        #endregion
    }
}
