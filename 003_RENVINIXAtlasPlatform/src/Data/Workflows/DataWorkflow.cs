/*
 * Handles single-parameter data requests. The repository produces the result, and UpdateParameter
 * hands it to the request's parameter instance. StartMetric and StopMetric time the round trip
 * under that instance's InstanceIdentifier.
 */
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.Diagnostics;
using MetricCounterDefinitions = RENVINIX.Atlas.Platform.Diagnostics.MetricCounterDefinitions;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Workflows;

namespace RENVINIX.Atlas.Platform.Data.Workflows
{
    internal class DataWorkflow : IDataWorkflow
    {
        #region Fields

        private readonly IDataRepository dataRepository;
        private readonly IAtlasMetrics metrics;

        #endregion

        //Constructor
        #region Constructor

        public DataWorkflow(
            IDataRepository dataRepository,
            IAtlasMetrics metrics)
        {
            this.dataRepository = dataRepository;
            this.metrics = metrics;
        }

        #endregion

        //Methods
        #region IDataWorkflow Members

        public IDataResult RetrieveData(IDataRequest request)
        {
            return dataRepository.ProcessGetDataRequest(request);
        }

        public IDataRequest StartMetric(IDataRequest request)
        {
            metrics.GetMetricTimer(MetricDefinitions.GetDataRoundTripTime, request.ParameterInstance.InstanceIdentifier);
            return request;
        }

        public void StopMetric(IDataResult result)
        {
            // A null result or request is ignored, so no timer is stopped and no counters move.
            if (result == null || result.Request == null)
                return;
            metrics.StopMetric(MetricDefinitions.GetDataRoundTripTime, result.Request.ParameterInstance.InstanceIdentifier);
            // Counts the samples asked for in the request's DataRange, not the samples actually
            // returned.
            metrics.IncrementPerSecCounter(MetricCounterDefinitions.TotalSamplesRequestedPerSecond, result.Request.DataRange.SampleCount);
            metrics.IncrementPerSecCounter(MetricCounterDefinitions.GetDataRequestsPerSecond, 1);
        }

        public IDataResult UpdateParameter(IDataResult dataResult)
        {
            // Returns null when there is no result or no payload; StopMetric also ignores a null
            // result.
            if (dataResult == null)
                return null;

            if (dataResult.Result == null)
                return null;

            var parameterController = dataResult.Request.ParameterInstance;
            // A request without a parameter instance still gets its result returned, just
            // unassigned.
            parameterController?.SetDataResult(dataResult);
            return dataResult;
        }

        #endregion
    }
}
