/*
 * Fetches sample data per composite session key from the repository and hands each result to the
 * parameter controller with the matching CompositeSessionKey, with a round-trip timer around the
 * exchange. RetrieveData completes the request at once when the repository returns null, and
 * UpdateParameter then leaves it untouched. Otherwise UpdateParameter assigns the results and
 * completes the request. Exceptions in either step go to request.OnError instead of the caller.
 * StopMetric only stops the timer and moves no per-second counters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.Data.Request;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Workflows;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Workflows
{
    internal sealed class CompositeSampleDataWorkflow : ICompositeSampleDataWorkflow
    {
        #region Fields

        private readonly IDataRepository dataRepository;
        private readonly IAtlasMetrics metrics;

        #endregion

        #region Constructor

        public CompositeSampleDataWorkflow(
            IDataRepository dataRepository,
            IAtlasMetrics metrics)
        {
            this.dataRepository = dataRepository;
            this.metrics = metrics;
        }

        #endregion

        //Methods
        #region ICompositeSampleDataWorkflow Members

        public ICompositeSampleDataResult RetrieveData(CompositeSampleDataRequest request)
        {
            //Variables
            IDictionary<CompositeSessionKey, ISampleDataResult> result = null;

            // On an exception the result stays null but is still wrapped and returned, so later
            // steps receive a CompositeSampleDataResult either way.
            try
            {
                //Request data
                result = dataRepository.ProcessCompositeGetSampleDataRequest(request);

                //Check result
                if (result == null)
                    request.OnCompleted();

            }
            catch (Exception exception)
            {
                request.OnError(exception);
            }

            return new CompositeSampleDataResult(request, result);
        }

        public CompositeSampleDataRequest StartMetric(CompositeSampleDataRequest request)
        {
            // Keyed by InstanceIdentifier; StopMetric stops this timer only for a result whose
            // request has the same parameter set identifier.
            metrics.GetMetricTimer(MetricDefinitions.GetDataRoundTripTime, request.ParameterSet.InstanceIdentifier);

            return request;
        }

        public void StopMetric(ICompositeSampleDataResult results)
        {
            metrics.StopMetric(MetricDefinitions.GetDataRoundTripTime, results.Request.ParameterSet.InstanceIdentifier);
        }

        public ICompositeSampleDataResult UpdateParameter(ICompositeSampleDataResult results)
        {
            // Skips requests already completed, such as those RetrieveData completed after a null
            // repository result.
            if (results.Request.Completed)
            {
                return results;
            }

            try
            {
                // Walks a copy of the keys from last to first; null results, results whose request
                // has no ParameterSet, and keys with no matching controller are skipped.
                var completeSessionKeys = results.Results.Keys.ToArray();
                for (var i = completeSessionKeys.Length - 1; i >= 0; i--)
                {
                    //Determine session key
                    var sessionKey = completeSessionKeys[i];

                    //Determine data result
                    if (results.Results[sessionKey] == null)
                        continue;

                    var result = results.Results[sessionKey];

                    if (result.Request.ParameterSet == null)
                        continue;

                    //Determine related parameter controller
                    var parameterController = result.Request.ParameterSet.ParameterControllers.FirstOrDefault(x => x.CompositeSessionKey == sessionKey);

                    if (parameterController == null)
                        continue;

                    //Assign data result
                    parameterController.SetSampleDataResult(result);
                }

                // Completion follows the whole loop; an exception from any controller goes to
                // OnError instead, and keys not yet visited get no result.
                results.Request.OnCompleted();
            }
            catch (Exception exception)
            {
                results.Request.OnError(exception);
            }

            return results;
        }

        #endregion
    }
}
