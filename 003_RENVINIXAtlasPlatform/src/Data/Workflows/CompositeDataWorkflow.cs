/*
 * Produces composite data results per composite session key and hands each one to the parameter
 * controller with the matching key, timing each round trip. RetrieveData usually asks the
 * repository for the data. When the application name is "Session Details", it instead builds
 * synthetic series from each session's start and end times. UpdateParameter then assigns each
 * result to its matching controller and completes the request. StartMetric and StopMetric bracket
 * a timer keyed by the parameter set's InstanceIdentifier. Failures in RetrieveData and
 * UpdateParameter are reported through request.OnError rather than thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.Data.Request;
using RENVINIX.Atlas.Platform.Diagnostics;
using MetricCounterDefinitions = RENVINIX.Atlas.Platform.Diagnostics.MetricCounterDefinitions;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Workflows;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Workflows
{
    internal class CompositeDataWorkflow : ICompositeDataWorkflow
    {

        #region Fields

        /// <summary>
        /// Source of composite data for every application name other than "Session Details".
        /// </summary>
        private readonly IDataRepository compositeDataRepository;
        private readonly IAtlasMetrics metrics;

        #endregion

        #region Constructor

        public CompositeDataWorkflow(
            IDataRepository compositeDataRepository,
            IAtlasMetrics metrics)
        {
            this.compositeDataRepository = compositeDataRepository;
            this.metrics = metrics;
        }

        #endregion

        //Methods
        #region ICompositeDataWorkflow Members

        public ICompositeDataResult RetrieveData(CompositeDataRequest request, ISessionService sessionService)
        {
            //Variables
            IDictionary<CompositeSessionKey, IDataResult> result = null;

            // Any exception lands here, including the one GetSessionStartEndTime throws for a key
            // with no sessions; it goes to OnError and a result wrapping a null dictionary is
            // still returned.
            try
            {
                //Check request for custom application
                if (request.ParameterSet.ApplicationName == "Session Details")
                {
                    // Session details are built locally from session times, so the repository is
                    // not called for them.
                    result = ProcessSessionDetailData(request, sessionService);
                }
                else
                {
                    //Request non-aggregate data
                    result = compositeDataRepository.ProcessCompositeGetDataRequest(request);

                    // A null dictionary leaves nothing to assign, so the request is completed here
                    // and UpdateParameter returns early on it.
                    if (result == null)
                        request.OnCompleted();
                }
            }
            catch (Exception exception)
            {
                request.OnError(exception);
            }

            return new CompositeDataResult(request, result);
        }

        public CompositeDataRequest StartMetric(CompositeDataRequest request)
        {
            // Opens the round-trip timer under the parameter set's InstanceIdentifier; returning
            // the request unchanged lets this act as a pass-through step.
            metrics.GetMetricTimer(MetricDefinitions.GetDataRoundTripTime, request.ParameterSet.InstanceIdentifier);

            return request;
        }

        public void StopMetric(ICompositeDataResult results)
        {
            // Stops the timer that StartMetric opened for the same InstanceIdentifier, then adds
            // the requested sample count and one request to the per-second counters.
            metrics.StopMetric(MetricDefinitions.GetDataRoundTripTime, results.Request.ParameterSet.InstanceIdentifier);

            metrics.IncrementPerSecCounter(
                MetricCounterDefinitions.TotalSamplesRequestedPerSecond,
                results.Request.DataRange.SampleCount);

            metrics.IncrementPerSecCounter(MetricCounterDefinitions.GetDataRequestsPerSecond, 1);
        }

        public ICompositeDataResult UpdateParameter(ICompositeDataResult results)
        {
            // Requests already completed, such as after a null repository result in RetrieveData,
            // are passed on untouched.
            if (results.Request.Completed)
            {
                return results;
            }

            try
            {
                // Walks a copy of the keys from last to first; entries are skipped without error
                // when the result is null, when it lacks a request or payload, or when no
                // controller's CompositeSessionKey matches.
                var completeSessionKeys = results.Results.Keys.ToArray();
                for (var i = completeSessionKeys.Length - 1; i >= 0; i--)
                {
                    //Determine session key
                    var sessionKey = completeSessionKeys[i];

                    //Determine data result
                    if (results.Results[sessionKey] == null)
                        continue;

                    //Obtain completed result
                    var result = results.Results[sessionKey];

                    //Check request and data result
                    if (result.Request == null || result.Result == null)
                        continue;

                    //Determine best fit parameter controller
                    var parameterController = result.Request.ParameterSet?.ParameterControllers.FirstOrDefault(x => x.CompositeSessionKey == sessionKey);

                    //Check if one was identified
                    if (parameterController == null)
                        continue;

                    //Assign data result
                    parameterController.SetDataResult(result);
                }

                // Completion is signalled once, after every key has been visited; an exception
                // from any controller skips this and goes to OnError, and keys not yet visited get
                // no result.
                results.Request.OnCompleted();
            }
            catch (Exception exception)
            {
                results.Request.OnError(exception);
            }

            return results;
        }
        #endregion

        #region Methods (private)

        /// <summary>
        /// Takes start and end times from the first composite session in the key's container only;
        /// a null or empty session list throws, which aborts ProcessSessionDetailData for every
        /// controller and reaches OnError in RetrieveData.
        /// </summary>
        private static void GetSessionStartEndTime(CompositeSessionKey compositeSessionKey, ISessionService sessionService, out long sessionStartTime, out long sessionEndTime)
        {
            var compositeSessionContainerController = sessionService.GetCompositeSessionContainerController(compositeSessionKey);

            var compositeSessionList = compositeSessionContainerController.CompositeSessions;

            if (compositeSessionList == null || compositeSessionList.Count <= 0)
            {
                throw new ArgumentNullException("compositeSession", "Composite session is null.");
            }

            sessionStartTime = compositeSessionList[0].StartTime;
            sessionEndTime = compositeSessionList[0].EndTime;
        }
        /// <summary>
        /// Builds one synthetic result per available controller, keyed by its CompositeSessionKey,
        /// and returns null when the parameter set is not available.
        /// </summary>
        private static IDictionary<CompositeSessionKey, IDataResult> ProcessSessionDetailData(CompositeDataRequest request, ISessionService sessionService)
        {
            if (!request.ParameterSet.IsAvailable)
                return null;

            IDictionary<CompositeSessionKey, IDataResult> result = new Dictionary<CompositeSessionKey, IDataResult>();

            foreach (var controller in request.ParameterSet.AvailableParameterControllers)
            {
                // Each controller gets its own ParameterValues, so no result shares another's data.
                var baseValues = new ParameterValues(x => { });

                GetSessionStartEndTime(controller.CompositeSessionKey, sessionService, out var sessionStartTime, out var sessionEndTime);

                // Whole intervals in the range, at least 2, plus one for the end point: a range of
                // 0 to 1000 with interval 100 gives 10, then 11, while a range of 50 with interval
                // 100 gives 0, raised to 2, then 3.
                var length = (int)((request.DataRange.End - request.DataRange.Start) / request.DesiredInterval);
                length = Math.Max(length, 2) + 1;

                UpdateDataStatusAndTimestamp(request, length, sessionStartTime, sessionEndTime, out var dataStatuses, out var timeStamps);

                // Values stay zero and only timestamps and statuses carry session information;
                // this one array serves as values, minimum, maximum and first.
                var data = new double[length];

                baseValues.AssignData(length, data, timeStamps, dataStatuses);

                baseValues.SampleCount = length;

                var dataResult = new DataResult(baseValues, request);
                {
                    // These calls use the same length, timestamps and statuses as baseValues, so
                    // every view of the result lines up sample for sample.
                    dataResult.Result.AllocDataMinMax(length);
                    dataResult.Result.AllocDataFirst(length);
                    dataResult.Result.AllocTimestampAndValues(length);

                    dataResult.Result.AssignDataMinMax(length, data, data, timeStamps, dataStatuses);
                    dataResult.Result.AssignDataFirst(length, data);
                    dataResult.Result.AssignTimestamps(timeStamps);
                    dataResult.Result.AssignTimestampsAndValues(timeStamps, data);
                }

                // Add throws on a duplicate key, so two available controllers sharing a
                // CompositeSessionKey send the whole request to OnError.
                result.Add(controller.CompositeSessionKey, dataResult);
            }

            return result;
        }


        /// <summary>
        /// Marks each sample by where its timestamp falls against the session. Example: start 0,
        /// interval 100, 11 samples, session 250 to 750. Samples 0–200 become BeforeSessionStart,
        /// and 300 is Good as the first sample at or after the start. 700 is Good because 700+100
        /// reaches 750. Samples 800–1000 become AfterSessionEnd, while 400–600 keep
        /// CanNotFillRequest.
        /// </summary>
        private static void UpdateDataStatusAndTimestamp(
            CompositeDataRequest request,
            int maximumLength,
            long sessionStartTime,
            long sessionEndTime,
            out DataStatusType[] dataStatuses,
            out long[] timeStamps)
        {
            // Every sample starts as CanNotFillRequest, so in-session samples other than the first
            // and last marked Good keep this status.
            dataStatuses = Enumerable.Repeat((DataStatusType)DataStatusType.CanNotFillRequest, maximumLength).ToArray();

            var firstFoundSessionData = false;
            var lastFoundSessionData = false;

            timeStamps = new long[maximumLength];
            for (var i = 0; i < maximumLength; i++)
            {
                timeStamps[i] = request.DataRange.Start + (i * (long)request.DesiredInterval);

                if (timeStamps[i] < sessionStartTime)
                {
                    dataStatuses[i] = DataStatusType.BeforeSessionStart;
                }
                else if (timeStamps[i] > sessionEndTime)
                {
                    dataStatuses[i] = DataStatusType.AfterSessionEnd;
                }

                // Runs after the range checks, so the first sample at or after the start becomes
                // Good even if it also lies past the session end.
                if (!firstFoundSessionData && timeStamps[i] >= sessionStartTime)
                {
                    dataStatuses[i] = DataStatusType.Good;
                    firstFoundSessionData = true;
                }

                if (!lastFoundSessionData)
                {
                    // The last Good sample is the first whose next interval reaches the end time;
                    // if none does, the final index is marked Good whatever its position.
                    if (i == maximumLength - 1 || timeStamps[i] + (long)request.DesiredInterval >= sessionEndTime)
                    {
                        dataStatuses[i] = DataStatusType.Good;
                        lastFoundSessionData = true;
                    }
                }
            }
        }
        #endregion
    }
}
