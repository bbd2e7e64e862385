/*
 * Supplies the steps for a sample-data request. It starts a round-trip timer keyed by the
 * parameter's instance identifier and fetches the result from the data repository. It then stops
 * that timer under the same definition and identifier, counts the request, and pushes the result
 * onto the parameter.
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
    internal class SampleDataWorkflow : ISampleDataWorkflow
    {
        private readonly IDataRepository dataRepository;
        private readonly IAtlasMetrics metrics;

        public SampleDataWorkflow(IDataRepository dataRepository, IAtlasMetrics metrics)
        {
            this.dataRepository = dataRepository;
            this.metrics = metrics;
        }

        public ISampleDataResult RetrieveData(ISampleDataRequest request)
        {
            return dataRepository.ProcessGetSampleDataRequest(request);
        }

        /// <summary>
        /// Returns the request unchanged so it can flow on to the next step;
        /// request.ParameterInstance is read here without a null check.
        /// </summary>
        public ISampleDataRequest StartMetric(ISampleDataRequest request)
        {
            var parameter = request.ParameterInstance;
            metrics.GetMetricTimer(MetricDefinitions.GetDataSamplesRoundTripTime, parameter.InstanceIdentifier);

            return request;
        }

        public void StopMetric(ISampleDataResult result)
        {
            // A null result, or a result with no request, is ignored, so neither the timer nor the
            // per-second counter is touched.
            if (result == null || result.Request == null)
            {
                return;
            }

            var parameter = result.Request.ParameterInstance;
            metrics.StopMetric(MetricDefinitions.GetDataSamplesRoundTripTime, parameter.InstanceIdentifier);
            metrics.IncrementPerSecCounter(MetricCounterDefinitions.GetSampleRequestsPerSecond, 1);
        }

        public ISampleDataResult UpdateParameter(ISampleDataResult result)
        {
            if (result == null || result.Request == null)
            {
                // A null result or missing request gives null. A request without a parameter
                // instance still returns the result, just without storing it on a parameter.
                return null;
            }

            var param = result.Request.ParameterInstance;
            param?.SetSampleDataResult(result);

            return result;
        }
    }
}
