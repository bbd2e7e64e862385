/*
 * Runs a batch of data-statistics requests through the repository and writes each statistic onto
 * the parameter controller of the matching session. The method signatures chain request to request
 * to result to result: StartMetric starts a round-trip timer keyed by request id, RetrieveData
 * gathers results, UpdateParameter applies them and completes the request, and StopMetric stops
 * the timer. Errors are passed to the request's OnError callback instead of being thrown.
 */
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Workflows;
using RENVINIX.Atlas.Platform.Data.Request;

namespace RENVINIX.Atlas.Platform.Data.Workflows
{
    internal class BatchDataStatisticsWorkflow : IBatchDataStatisticsWorkflow
    {
        public BatchDataStatisticsWorkflow(IDataRepository dataRepository, IAtlasMetrics metrics)
        {
            this.dataRepository = dataRepository;
            this.metrics = metrics;
        }

        public IBatchDataStatisticsResult RetrieveData(IBatchDataStatisticsRequest request)
        {
            // Stays null when the batch holds no requests, and UpdateParameter relies on that to
            // skip its work.
            List<IDataStatisticsResult> results = null;
            try
            {
                foreach (var batchStatisticsRequest in request.BatchStatisticsRequest)
                {
                    var result = dataRepository.ProcessGetDataStatisticsRequest(batchStatisticsRequest);
                    // The list is created on the first result only, so an empty batch leaves it
                    // null.
                    results ??= new List<IDataStatisticsResult>();
                    results.Add(result);
                }
                // If there are no requests with data, the batch is done.
                if (results == null)
                {
                    request.OnCompleted();
                }
            }
            catch (System.Exception e)
            {
                // A failure part way through still returns the results gathered before it.
                request.OnError(e);
            }

            return new BatchDataStatisticsResult(request, results);
        }

        public IBatchDataStatisticsRequest StartMetric(IBatchDataStatisticsRequest request)
        {
            // The timer value is discarded; StopMetric finds the timer again by the same metric
            // and request id.
            _ = metrics.GetMetricTimer(MetricDefinitions.GetBatchDataStatisticsRoundTripTime, request.RequestId);
            return request;
        }

        public void StopMetric(IBatchDataStatisticsResult result)
        {
            // A null result leaves the timer running.
            if (result == null)
            {
                return;
            }

            metrics.StopMetric(MetricDefinitions.GetBatchDataStatisticsRoundTripTime, result.Request.RequestId);
        }

        public IBatchDataStatisticsResult UpdateParameter(IBatchDataStatisticsResult results)
        {
            // The request is already completed, for example for an empty batch, so its results are
            // not applied a second time.
            if (results.Request.Completed)
            {
                return results;
            }
            try
            {
                foreach (var dataResult in results.DataStatisticsResults)
                {
                    var dataResultInternal = dataResult as IDataStatisticsResultInternal;
                    IParameterSetController parameterSetController =
                        dataResultInternal?.Request?.Parameter;
                    // Results whose parameter set belongs to the "Session Details" application, or
                    // that carry no parameter set, are skipped.
                    if (parameterSetController != null && parameterSetController.ApplicationName != "Session Details")
                    {
                        foreach (var statisticResult in dataResult.StatisticResult)
                        {
                            // Each statistic is keyed by session; it goes to the first controller
                            // with that session key, together with the request's statistic level
                            // and the result's lap, and it is dropped if no controller matches.
                            parameterSetController.AvailableParameterControllers
                            .FirstOrDefault(p => p.CompositeSessionKey == statisticResult.Key)?
                            .AddOrUpdateStatisticResult(dataResultInternal.Request.StatisticLevel,
                                statisticResult.Value,
                                dataResultInternal.Lap);
                        }
                    }
                }
                // OnCompleted runs only after every result has been applied.
                results.Request.OnCompleted();
                return results;
            }
            catch (System.Exception e)
            {
                // An exception stops the loop, so results after the failing one are not applied.
                results.Request.OnError(e);
            }
            return results;
        }
        private readonly IDataRepository dataRepository;
        private readonly IAtlasMetrics metrics;
    }
}
