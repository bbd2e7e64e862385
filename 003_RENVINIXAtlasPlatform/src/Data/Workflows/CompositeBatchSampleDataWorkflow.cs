/*
 * Fetches sample data for composite batch requests in two stages and delivers the combined results
 * to linked parameter groups. For each request collection, RetrieveData reads the primary sample
 * request first. It then rebuilds every secondary request per composite session so that it covers
 * the same time span and timestamps as the primary samples. UpdateParameter pairs each available
 * parameter controller with its primary sample result and its secondary data result, and gives
 * each linked group a BatchSampleDataResult. StartMetric ends a request with no controllers early;
 * otherwise it and StopMetric time the round trip, and errors reach the request through OnError
 * and are rethrown.
 */
using System;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Request;
using System.Collections.Generic;
using RENVINIX.Atlas.Platform.Data.Request;
using System.Linq;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Workflows;
using RENVINIX.Atlas.Api.Diagnostics;
using SELNEVO.Core;
using RENVINIX.Atlas.Api.Data.Parameters;

namespace RENVINIX.Atlas.Platform.Data.Workflows
{
    sealed class CompositeBatchSampleDataWorkflow : ICompositeBatchSampleDataWorkflow
    {
        /// <summary>
        /// Builds the time ranges that tie secondary requests to the primary sample timestamps.
        /// </summary>
        private readonly IDataRangeFactory dataRangeFactory;
        private readonly IDataRepository dataRepository;
        private readonly IAtlasMetrics metrics;

        public CompositeBatchSampleDataWorkflow(IDataRepository dataRepository, IAtlasMetrics metrics, IDataRangeFactory dataRangeFactory)
        {
            this.dataRepository = dataRepository;
            this.metrics = metrics;
            this.dataRangeFactory = dataRangeFactory;
        }

        public ICompositeBatchSampleDataResult RetrieveData(ICompositeBatchSampleDataRequest request)
        {
            // A null request yields a null result rather than an exception.
            if (request is null)
            {
                return null;
            }

            try
            { 
                // Only collections whose primary read returned data add an entry, so this list can
                // be shorter than the number of collections.
                List<Dictionary<CompositeSessionKey, ISampleDataResult>> primaryResults = new();

                // A flat list holding one dictionary per secondary request across all collections,
                // in processing order; a dictionary is empty when no session produced data.
                IList<IDictionary<CompositeSessionKey, IDataResult>> secondaryResults = new List<IDictionary<CompositeSessionKey, IDataResult>>();

                foreach (var requestCollection in request.RequestCollectionsByUniqueId)
                {
                    var primaryRequest = requestCollection.Value.PrimaryRequest;
                    Dictionary<CompositeSessionKey, ISampleDataResult> primaryResult = dataRepository.ProcessCompositeGetSampleDataRequest(primaryRequest);
                    
                    // When the primary read returns null, the collection's secondary requests are
                    // skipped too, since their ranges come from the primary samples.
                    if (primaryResult != null)
                    {
                        primaryResults.Add(primaryResult);
                        for (int i = 0; i < requestCollection.Value.SecondaryRequests.Count; i++)
                        {
                            // The cast throws InvalidCastException for a secondary request of any
                            // other type, and the catch below reports it through OnError.
                            var secondaryRequest = (TimestampCompositeDataRequest)requestCollection.Value.SecondaryRequests[i];
                            List<TimestampDataRequest> datarequests = new();
                            AdjustDataRangeToMatchPrimaryRange(primaryResult, secondaryRequest, datarequests);

                            Dictionary<CompositeSessionKey, IDataResult> datasamplesData = new();
                            foreach (var datarequest in datarequests)
                            {
                                var dataResult = dataRepository.ProcessGetDataRequest(datarequest);
                                if (dataResult != null)
                                {
                                    // The result is tagged with its per-session request so that
                                    // UpdateParameter can later check that request's parameter set
                                    // and parameters.
                                    dataResult.Request = datarequest;
                                    // Keys cannot repeat here because each request was built from
                                    // a distinct key of the primary result dictionary.
                                    datasamplesData.Add(datarequest.CompositeSessionKey, dataResult);
                                }
                            }

                            secondaryResults.Add(datasamplesData);
                        }

                    }
                }

                return new CompositeBatchSampleDataResult(request, primaryResults, secondaryResults);
            }
            catch (Exception e)
            {
                request.OnError(e);
                throw;
            }
        }

        /// <summary>
        /// Creates one TimestampDataRequest per primary session that the secondary parameter set
        /// also covers, copying the secondary request's settings and pinning its range and
        /// timestamps to that session's primary samples; sessions with no matching parameter or no
        /// samples get no request.
        /// </summary>
        private void AdjustDataRangeToMatchPrimaryRange(IReadOnlyDictionary<CompositeSessionKey, ISampleDataResult> primaryResults, ICompositeDataRequest secondaryRequest, ICollection<TimestampDataRequest> secondaryRequests)
        {
            foreach (KeyValuePair<CompositeSessionKey, ISampleDataResult> primaryResult in primaryResults)
            {
                // The first controller in the set with this session key becomes the request's
                // parameter instance.
                var parameter = secondaryRequest.ParameterSet.ParameterControllers.FirstOrDefault(p => p.CompositeSessionKey == primaryResult.Key);

                if (parameter != null)
                {
                    var request = new TimestampDataRequest(
                        secondaryRequest.DataRequestId,
                        primaryResult.Key,
                        secondaryRequest.IsLive)
                    {
                        Flags = secondaryRequest.Flags,
                        ParameterSet = secondaryRequest.ParameterSet,
                        SampleMode = secondaryRequest.SampleMode,
                        AxisMappingInstance = secondaryRequest.AxisMappingInstance,
                        CompositeSessionContainerKey = secondaryRequest.CompositeSessionContainerKey,
                        ParameterInstance = parameter
                    };

                    long[] timestamps = primaryResult.Value.Result.Timestamp;
                    int sampleCount = primaryResult.Value.Result.SampleCount;
                    // Zero samples produce no request, leaving that session without secondary
                    // data.
                    if (sampleCount > 0)
                    {
                        // The end index is capped by both the array length and the sample count:
                        // 10 timestamps with a SampleCount of 4 end the range at timestamps[3],
                        // while 3 timestamps with a SampleCount of 5 end it at timestamps[2].
                        IDataRange dataRange = this.dataRangeFactory.Create(timestamps[0], timestamps[Math.Min(timestamps.Length - 1, sampleCount - 1)]);
                        dataRange.SampleCount = sampleCount;
                        // The shared secondary request's DataRange is also overwritten for each
                        // session with samples, so after the loop it holds the range of the last
                        // such session enumerated.
                        request.DataRange = dataRange;
                        // The interval is the gap between the first two samples. With a single
                        // sample it falls back to 1000000.
                        request.DesiredInterval = timestamps.Length > 1 && sampleCount > 1 ? timestamps[1] - timestamps[0] : 1000000L;
                        (secondaryRequest as IBaseRequest).DataRange = dataRange;
                        // The full primary timestamp array, not only its first SampleCount
                        // entries, is passed to AssignTimestamps.
                        request.MappedTimestamps = new TimestampValuesBase();
                        request.MappedTimestamps.AssignTimestamps(timestamps);
                        secondaryRequests.Add(request);
                    }
                }
            }
        }

        public ICompositeBatchSampleDataRequest StartMetric(ICompositeBatchSampleDataRequest request)
        {
            // With no parameter set controller there is no metric key, so the request is completed
            // at once and null is returned instead of a timer being started.
            if (request.ParameterSetControllers.Count == 0)
            {
                request.OnCompleted();
                return null;
            }

            // Keyed on the first controller's InstanceIdentifier, the same key StopMetric reads.
            metrics.GetMetricTimer(
                MetricDefinitions.GetBatchDataRoundTripTime,
                request.ParameterSetControllers[0].InstanceIdentifier
            );
            return request;
        }

        public void StopMetric(ICompositeBatchSampleDataResult results)
        {
            if (results is null)
            {
                return;
            }

            metrics.StopMetric(
                MetricDefinitions.GetBatchDataRoundTripTime,
                results.Request.ParameterSetControllers[0].InstanceIdentifier
            );
        }

        public ICompositeBatchSampleDataResult UpdateParameter(ICompositeBatchSampleDataResult results)
        {
            // A null result, such as RetrieveData returns for a null request, passes through as
            // null.
            if (results is null)
            {
                return null;
            }

            try
            {
                // Assign the results to the parameters
                // For code re-use and logic re-use some of the data is re-worked to put it back in
                // the format of what is expected to assign results to controllers.
                Dictionary<Guid, ISampleDataResult> sampleResults = new();
                // Secondary results per parameter instance; unlike sampleResults, a later match
                // here overwrites an earlier one.
                Dictionary<Guid, IDataResult> remainingDataResult = new();

                foreach (var kvp in results.Request.LinkedParametersByUniqueId)
                {
                    foreach (var parameterController in kvp.Value)
                    {
                        if (parameterController is not null)
                        {
                            if (!parameterController.IsAvailable)
                            {
                                continue;
                            }

                            foreach (Dictionary<CompositeSessionKey, ISampleDataResult> sr in results.PrimaryResults)
                            {
                                // A match counts only if its request's ParameterSet identifier
                                // equals the controller's Identifier and the set contains this
                                // exact instance.
                                if (sr.TryGetValue(parameterController.CompositeSessionKey, out ISampleDataResult resultToAssign))
                                {
                                    ISampleRequest request = resultToAssign.Request;

                                    if (request?.ParameterSet is not null
                                        && request.ParameterSet.Identifier == parameterController.Identifier
                                        && RequestContainsMatchingParameter(request, parameterController)
                                        && !sampleResults.ContainsKey(parameterController.InstanceIdentifier))
                                    {
                                        // The ContainsKey check keeps the first qualifying primary
                                        // result across all collections.
                                        sampleResults.Add(parameterController.InstanceIdentifier, resultToAssign);
                                    }
                                }
                            }

                            foreach(IDictionary<CompositeSessionKey, IDataResult> secondaryResult in results.SecondaryResults)
                            {
                                
                                // Secondary dictionaries are checked much the same way, except
                                // that matching uses the request's own ContainsMatchingParameter
                                // and a null request is not guarded.
                                if (secondaryResult.TryGetValue(parameterController.CompositeSessionKey, out IDataResult dataResult))
                                {
                                    IRequest request = dataResult.Request;

                                    if (request.ParameterSet is not null && request.ParameterSet.Identifier == parameterController.Identifier
                                        && request.ContainsMatchingParameter(parameterController)
                                        )
                                    {
                                        // Indexer assignment means the last qualifying secondary
                                        // result wins when several collections match.
                                        remainingDataResult[parameterController.InstanceIdentifier] = dataResult;
                                    }
                                }

                            }
                        }
                    }
                }

                foreach (var kvp in results.Request.LinkedParametersByUniqueId)
                {
                    // Assign the results to every parameter instance
                    IDictionary<Guid, IBatchSampleDataResultContainer> linkedContainers = results.Request.BatchSampleDataResultContainers;
                    IList<IParameterController> parameterControllers = kvp.Value;

                    List<IDataResultBase> resultsList = new();
                    // Each controller adds its primary result before its secondary result; a group
                    // with controllers A and B, both fully matched, gets A-primary, A-secondary,
                    // B-primary, B-secondary.
                    foreach (IParameterController parameterController in parameterControllers)
                    {
                        if (parameterController is not null)
                        {
                            if (sampleResults.TryGetValue(parameterController.InstanceIdentifier, out ISampleDataResult sampleResult))
                            {
                                resultsList.Add(sampleResult);
                            }

                            if (remainingDataResult.TryGetValue(parameterController.InstanceIdentifier, out IDataResult remainingResult))
                            {
                                resultsList.Add(remainingResult);
                            }
                        }
                    }

                    // A group without a container under its unique id gets nothing, and its list
                    // is discarded.
                    if (linkedContainers.ContainsKey(kvp.Key))
                    {
                        linkedContainers[kvp.Key].SetDataResult(new BatchSampleDataResult(parameterControllers, null, resultsList));
                    }
                }

                // OnCompleted follows assignment to every container, so it is not raised if any
                // SetDataResult throws.
                results.Request.OnCompleted();

                return results;
            }
            catch (Exception e)
            {
                results.Request.OnError(e);
                throw;
            }
        }

        /// <summary>
        /// Matches by InstanceIdentifier alone, scanning the request's parameter set in order; a
        /// null set never matches.
        /// </summary>
        private static bool RequestContainsMatchingParameter(ISampleRequest request, IParameterController parameterController)
        {
            if (request.ParameterSet is null)
            {
                return false;
            }

            foreach (IParameterController controller in request.ParameterSet.ParameterControllers)
            {
                if (controller.InstanceIdentifier == parameterController.InstanceIdentifier)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
