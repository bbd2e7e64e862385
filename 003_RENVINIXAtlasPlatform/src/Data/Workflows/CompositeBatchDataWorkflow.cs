/*
 * Runs a batch of composite data requests against the repository and hands the returned data to
 * linked groups of parameters. RetrieveData makes one repository call per composite request and
 * keeps the results in request order. UpdateParameter matches each available parameter controller
 * to a result by composite session key and parameter. It then wraps each linked group's results in
 * a BatchSampleDataResult for that group's container. The round-trip metric is keyed on the first
 * parameter set controller's InstanceIdentifier, and errors are reported through OnError and
 * rethrown.
 */
using System;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Platform.Data.Request;
using System.Collections.Generic;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Workflows;
using SELNEVO.Core;
using RENVINIX.Atlas.Api.Diagnostics;

namespace RENVINIX.Atlas.Platform.Data.Workflows
{
    sealed class CompositeBatchDataWorkflow : ICompositeBatchDataWorkflow
    {
        private readonly IDataRepository dataRepository;
        private readonly IAtlasMetrics metrics;

        public CompositeBatchDataWorkflow(IDataRepository dataRepository, IAtlasMetrics metrics)
        {
            this.dataRepository = dataRepository;
            this.metrics = metrics;
        }

        public ICompositeBatchDataResult RetrieveData(ICompositeBatchDataRequest request)
        {
            try
            {
                // One entry per composite request is added, in the same order, which is what the
                // count check in UpdateParameter compares against.
                var results = new List<IDictionary<CompositeSessionKey,IDataResult>>(request.Requests.Count);

                foreach (CompositeDataRequest compositeRequest in request.Requests)
                {
                    results.Add(dataRepository.ProcessCompositeGetDataRequest(compositeRequest));
                }

                return new CompositeBatchDataResult(request, results);
            }
            catch (Exception e)
            {
                // OnError is raised before rethrowing so the request learns of the failure even
                // though no result object is built.
                request.OnError(e);
                throw;
            }
        }

        public ICompositeBatchDataRequest StartMetric(ICompositeBatchDataRequest request)
        {
            // Index 0 throws if the request has no parameter set controllers; StopMetric must read
            // the same key to stop this timer.
            metrics.GetMetricTimer(
                MetricDefinitions.GetBatchDataRoundTripTime,
                request.ParameterSetControllers[0].InstanceIdentifier
            );
            return request;
        }

        public void StopMetric(ICompositeBatchDataResult result)
        {
            if (result is null)
            {
                return;
            }

            metrics.StopMetric(
                MetricDefinitions.GetBatchDataRoundTripTime,
                result.Request.ParameterSetControllers[0].InstanceIdentifier
            );
        }

        public ICompositeBatchDataResult UpdateParameter(ICompositeBatchDataResult results)
        {
            // A result count that differs from the request count completes the request without
            // assigning any data and returns null; StopMetric does nothing when given null.
            if (results.Results.Count != results.Request.Requests.Count)
            {
                results.Request.OnCompleted();
                return null;
            }

            try
            {
                // Maps each parameter instance to at most one data result; the ContainsKey check
                // keeps the first match found across the result collections.
                Dictionary<Guid, IDataResult> dataResults = new();

                foreach (IParameterSetController psc in results.Request.ParameterSetControllers)
                {
                    for (int i = 0; i < psc.ParameterControllers.Count; i++)
                    {
                        IParameterController p = psc.ParameterControllers[i];

                        // Unavailable parameters get no entry, so their linked group's list simply
                        // lacks them.
                        if (!p.IsAvailable)
                        {
                            continue;
                        }

                        foreach (IDictionary<CompositeSessionKey, IDataResult> resultCollection in results.Results)
                        {
                            // Result collections may be null, and each collection is probed only
                            // with the parameter's own composite session key.
                            if (resultCollection is not null && resultCollection.TryGetValue(p.CompositeSessionKey, out IDataResult dataResult))
                            {
                                IRequest request = dataResult.Request;

                                // A collection holds one result per session key, which may belong
                                // to a different parameter, so the name and the originating
                                // request's parameters must both match.
                                if (request.ParameterInstance.Name == p.Name &&
                                    request.ContainsMatchingParameter(p) &&
                                    !dataResults.ContainsKey(p.InstanceIdentifier))
                                {
                                    dataResults.Add(p.InstanceIdentifier, dataResult);
                                }
                            }
                        }
                    }
                }

                // Each linked group's unique id also keys its result container; a group without a
                // container has its list built and then dropped.
                foreach (var kvp in results.Request.LinkedParametersByUniqueId)
                {
                    IDictionary<Guid, IBatchSampleDataResultContainer> linkedContainers = results.Request.BatchDataResultContainers;
                    IList<IParameterController> parameterControllers = kvp.Value;

                    List<IDataResultBase> resultsList = new();
                    foreach (IParameterController parameterController in parameterControllers)
                    {
                        if (parameterController is not null && dataResults.TryGetValue(parameterController.InstanceIdentifier, out IDataResult dataResult))
                        {
                            resultsList.Add(dataResult);
                        }
                    }

                    if (linkedContainers.ContainsKey(kvp.Key))
                    {
                        // The list follows the order of the group's controllers and leaves out
                        // those without a result; for controllers A, B and C where only A and C
                        // matched, it holds two entries.
                        linkedContainers[kvp.Key].SetDataResult(new BatchSampleDataResult(parameterControllers, null, resultsList));
                    }

                }

                results.Request.OnCompleted();

                return results;
            }
            catch (Exception e)
            {
                results.Request.OnError(e);
                throw;
            }
        }
    }
}
