/*
 * Turns end-of-straight statistics requests into one sampled value per parameter and lap, then
 * hands those values to the parameter controllers. RetrieveData asks the repository for
 * per-session lap statistics and picks a reference time from each. It then reads one sample per
 * matching parameter at that time. UpdateParameter adds the collected values to each controller
 * and completes the request. StartMetric and StopMetric time the round trip under the request's
 * RequestId, and failures reach the request through OnError rather than being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Platform.Data.Request;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;
using SELNEVO.Core;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Workflows;
using RENVINIX.Atlas.Api.Diagnostics;
using static RENVINIX.Atlas.Platform.Data.Request.BatchEosStatisticsResult;

namespace RENVINIX.Atlas.Platform.Data.Workflows
{
    class BatchEosStatisticsWorkflow : IBatchEosStatisticsWorkflow
    {
        private readonly IDataRepository dataRepository;
        private readonly IAtlasMetrics metrics;

        public BatchEosStatisticsWorkflow(IDataRepository dataRepository, IAtlasMetrics metrics)
        {
            this.dataRepository = dataRepository;
            this.metrics = metrics;
        }

        public IBatchEosStatisticsResult RetrieveData(IBatchEosStatisticsRequest request)
        {
            // Declared outside the try so that values read before a failure are still returned in
            // the result.
            List<EosStatisticsResult> eosStatisticResults = new();

            try
            {
                foreach (IEosStatisticsRequest eosStatisticsRequest in request.EosStatisticsRequests)
                {
                    foreach (var statisticResult in dataRepository.ProcessGetDataStatisticsRequest(eosStatisticsRequest.ReferenceStatistic).StatisticResult)
                    {
                        IStatistics statistics = statisticResult.Value;
                        CompositeSessionKey compositeSessionKey = statisticResult.Key;
                        // Any option other than LapStart or LapEnd gives a reference time of 0.
                        long referenceTimestamp = GetReferenceTimestamp(eosStatisticsRequest.ReferenceStatistic.StatisticOption, statistics);

                        // Only parameters in the same composite session as this statistic are
                        // sampled, so a parameter with no matching statistic gets no value.
                        foreach(IParameterController eosParameter in eosStatisticsRequest.EosParametersForLap.Where(eosParameter => eosParameter.CompositeSessionKey == compositeSessionKey))
                        {
                            // The one-sample backward read starts one tick past the reference
                            // time; for LapEnd with a MaximumTime of 5000 the point becomes 5001.
                            eosParameter.Point = referenceTimestamp + 1;
                            ISampleDataResult dataResult = eosParameter.GetSample(SampleDirection.Backward, eosStatisticsRequest.IsLive, 1);
                            // A null result or an empty sample array adds nothing, so a lap can be
                            // absent from the output rather than holding a default value.
                            if (dataResult != null && dataResult.Result.Data.Length > 0)
                            {
                                double value = dataResult.Result.Data[0];
                                eosStatisticResults.Add(new EosStatisticsResult(statistics.Lap, eosParameter, value));
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is not rethrown; the method still returns a result with whatever
                // was collected before the failure.
                request.OnError(e);
            }


            return new BatchEosStatisticsResult(request, eosStatisticResults);
        }

        public IBatchEosStatisticsRequest StartMetric(IBatchEosStatisticsRequest request)
        {
            metrics.GetMetricTimer(
                MetricDefinitions.GetEndOfStraightStatisticsRoundTripTime,
                request.RequestId
            );
            return request;
        }

        public void StopMetric(IBatchEosStatisticsResult result)
        {
            // A null result stops no timer.
            if (result is null)
            {
                return;
            }

            metrics.StopMetric(
                MetricDefinitions.GetEndOfStraightStatisticsRoundTripTime,
                result.Request.RequestId
            );
        }

        public IBatchEosStatisticsResult UpdateParameter(IBatchEosStatisticsResult results)
        {
            // An already completed request is returned untouched and none of its values are added
            // to controllers.
            if (results.Request.Completed)
            {
                return results;
            }

            try
            {
                foreach (IEosStatisticsResult eosStatisticResult in results.EosStatisticsResults)
                {
                    eosStatisticResult.ParameterController.AddEosStatistic(new EosStatistic(eosStatisticResult.Lap, eosStatisticResult.EosValue));
                }

                // OnCompleted runs only after every value has been added; if AddEosStatistic
                // throws, the request gets OnError instead, while controllers earlier in the list
                // have already received theirs.
                results.Request.OnCompleted();
            }
            catch (Exception e)
            {
                results.Request.OnError(e);
            }

            return results;
        }

        private long GetReferenceTimestamp(StatisticOption statisticOption, IStatistics result)
        {
            return statisticOption switch
            {
                StatisticOption.LapStart => result.MinimumTime,
                StatisticOption.LapEnd => result.MaximumTime,
                _ => 0,
            };
        }
    }
}
