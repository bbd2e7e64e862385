/*
 * Turns requests for parameter statistics (min, max, average, standard deviation, Eos) into
 * batched loads from the parameter data repository and reports completion through two events. The
 * public Refresh methods work out, per statistic level, which parameter sets need new numbers, by
 * comparing each controller's stored lap, session or reference range against the current one. The
 * resulting requests are pushed onto one of two work queues created in OnRegisterWorkQueues:
 * Reference-level requests go to a fixed 250 ms queue, and all others go to a queue throttled by a
 * performance setting. On each queue a first processor collects requests into a dictionary keyed
 * by level and parameter, so a newer request for the same key replaces the older one. A throttled
 * long-running processor then sends the whole dictionary as one batch and clears it. Eos requests
 * skip the queues and are sent as a batch straight away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Presentation.Configuration;
using RENVINIX.Atlas.Api.Work;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    internal sealed class StatisticsController : WorkQueuesUpdateableBase, IStatisticsController
    {
        /// <summary>
        /// Used only in the Lap case, to map the primary session's current point onto a secondary
        /// session compared over the whole session.
        /// </summary>
        private readonly IGenericXAxisConversionService genericXAxisConversionService;
        /// <summary>
        /// Pending Eos requests keyed by GetStatisticsRequestCacheKey; filled and sent within one
        /// RefreshEosStatistics call, then cleared.
        /// </summary>
        private readonly Dictionary<string, IEosStatisticsRequest> eosStatisticsUpdateRequests = new Dictionary<string, IEosStatisticsRequest>();
        /// <summary>
        /// Pending Reference-level requests waiting for the high-frequency processor; keys from
        /// GetStatisticsRequestCacheKey, so the latest request per key wins.
        /// </summary>
        private readonly Dictionary<string, IDataStatisticsRequest> highFrequencyStatisticsUpdateRequests = new Dictionary<string, IDataStatisticsRequest>();
        private readonly ILogger logger;
        private readonly IParameterDataRepository parameterDataRepository;
        private readonly IPerformanceSettingsProvider performanceSettingsProvider;
        private readonly ISessionService sessionService;
        /// <summary>
        /// Pending non-Reference requests waiting for the throttled processor on workQueue; cleared
        /// as soon as a batch is built from them.
        /// </summary>
        private readonly Dictionary<string, IDataStatisticsRequest> statisticsUpdateRequests = new Dictionary<string, IDataStatisticsRequest>();
        private readonly IWorkThrottlerFactory workThrottlerFactory;

        /// <summary>
        /// Queue for Reference-level requests, throttled at a fixed 250 ms; created in
        /// OnRegisterWorkQueues, so it is null until then.
        /// </summary>
        private IWorkQueue highFrequencyWorkQueue;
        private IDataRange primarySessionTimebase;
        private IWorkQueue workQueue;
        /// <summary>
        /// Throttler of the normal queue, kept as a field so its interval can follow
        /// MaximumUpdateIntervalsChanged.
        /// </summary>
        private IWorkThrottler workThrottler;

        /// <summary>
        /// Name of the value on a parameter controller holding the statistic options the user
        /// chose, read when building range-specific requests.
        /// </summary>
        private const string StatisticToDisplay = "StatisticsToDisplay";

        /// <summary>
        /// Options sent with every standard request built by BuildDataStatisticsRequest, whatever
        /// the controller has selected.
        /// </summary>
        private const StatisticOption AllParameterStatisticOptions = StatisticOption.Min | StatisticOption.Max | StatisticOption.Average | StatisticOption.StandardDeviation | StatisticOption.Eos;

        public StatisticsController(IComponentResolver componentResolver, IParameterDataRepository parameterDataRepository,
                                         ISessionService sessionService, ILogger logger, IWorkThrottlerFactory workThrottlerFactory, IPerformanceSettingsProvider performanceSettingsProvider, IGenericXAxisConversionService genericXAxisConversionService)
            : base(componentResolver, (string)null)
        {
            this.parameterDataRepository = parameterDataRepository;
            this.sessionService = sessionService;
            this.logger = logger;
            this.workThrottlerFactory = workThrottlerFactory;
            this.performanceSettingsProvider = performanceSettingsProvider;
            this.genericXAxisConversionService = genericXAxisConversionService;

            // Subscribing here ties the throttler interval to the performance settings; the
            // handler is removed again on dispose.
            SubscribeToEvents();
            InitialiseUpdateable(ShouldUpdate);
        }

        public event EventHandler EosStatisticsRequestCompleted;
        public event EventHandler StatisticsRequestCompleted;

        /// <summary>
        /// The six ids are shared by all instances and identify processors within a queue; Queue
        /// ids collect requests, Process ids send batches.
        /// </summary>
        private static readonly Guid QueueStatisticsUpdateWorkId = Guid.NewGuid();
        private static readonly Guid QueueHighFrequencyStatisticsUpdateWorkId = Guid.NewGuid();
        private static readonly Guid QueueEosStatisticsUpdateWorkId = Guid.NewGuid();
        private static readonly Guid ProcessStatisticsUpdateWorkId = Guid.NewGuid();
        private static readonly Guid ProcessHighFrequencyStatisticsUpdateWorkId = Guid.NewGuid();
        private static readonly Guid ProcessEosStatisticsUpdateWorkId = Guid.NewGuid();

        /// <summary>
        /// Explicit implementation that exposes the base class's ShouldUpdate flag through the
        /// interface.
        /// </summary>
        bool IStatisticsController.ShouldUpdate
        {
            get => base.ShouldUpdate;
            set => base.ShouldUpdate = value;
        }

        /// <summary>
        /// Setting the stored ranges to null makes the next BuildDataStatisticsRequest treat every
        /// level as changed. Only the first available controller is reset, which is enough: one
        /// changed controller is enough to queue a Lap or Session request for the whole set, and
        /// the Reference check reads only the first controller.
        /// </summary>
        public void ClearStatisticsRanges(IReadOnlyList<IParameterSetController> parameterSetControllers)
        {
            foreach (var parameterSetController in parameterSetControllers.Where(parameterSetController => parameterSetController.FirstAvailableParameterController != null))
            {
                parameterSetController.FirstAvailableParameterController.StatisticsRequestLapRange = null;
                parameterSetController.FirstAvailableParameterController.StatisticsRequestSessionRange = null;
                parameterSetController.FirstAvailableParameterController.ReferenceRange= null;
            }
        }

        /// <summary>
        /// Change-detecting refresh for one parameter set; a missing session or container ends the
        /// call quietly, and any exception is logged rather than thrown.
        /// </summary>
        public void RefreshDataStatistics(ICompositeSessionController primarySessionController, IXAxisMappingInstance xAxisMappingInstance, IParameterSetController parameterSetController, bool forceRefresh = false)
        {
            try
            {
                if (primarySessionController == null)
                    return;

                var compositeSessionContainerController = sessionService.GetCompositeSessionContainerController(primarySessionController.Key);

                if (compositeSessionContainerController == null)
                    return;

                BuildDataStatisticsRequest(compositeSessionContainerController, parameterSetController, xAxisMappingInstance, forceRefresh);
            }
            catch (Exception ex)
            {
                logger.Error("Exception in RefreshDataStatistics", ex);
            }
        }

        /// <summary>
        /// Same as the single-set overload, applied to each set in turn under one container lookup;
        /// an exception stops the remaining sets and is logged.
        /// </summary>
        public void RefreshDataStatistics(ICompositeSessionController primarySessionController, IXAxisMappingInstance xAxisMappingInstance, IEnumerable<IParameterSetController> parameterSetControllers, bool forceRefresh = false)
        {
            try
            {
                if (primarySessionController == null)
                    return;

                var compositeSessionContainerController = sessionService.GetCompositeSessionContainerController(primarySessionController.Key);

                if (compositeSessionContainerController == null)
                    return;

                foreach (var parameterSetController in parameterSetControllers)
                {
                    BuildDataStatisticsRequest(compositeSessionContainerController, parameterSetController, xAxisMappingInstance, forceRefresh);
                }
            }
            catch (Exception ex)
            {
                logger.Error("Exception in RefreshDataStatistics", ex);
            }
        }

        /// <summary>
        /// Queues a Lap-level request over the given range for every set, with no change check,
        /// using each set's own stored display options.
        /// </summary>
        public void RefreshDataStatistics(ICompositeSessionController primarySessionController, IEnumerable<IParameterSetController> parameterSetControllers, IDataRange range, ILap lap)
        {
            try
            {
                var compositeSessionContainerController = sessionService.GetCompositeSessionContainerController(primarySessionController.Key);

                if (compositeSessionContainerController == null)
                    return;

                foreach (var parameterSetController in parameterSetControllers)
                {
                    BuildDataStatisticsRequestForSpecificRange(compositeSessionContainerController.Key, parameterSetController, StatisticLevel.Lap, range, lap);
                }
            }
            catch (Exception ex)
            {
                logger.Error("Exception in RefreshDataStatistics", ex);
            }
        }
        
        /// <summary>
        /// Like the range overload, but builds each lap's range from its start and end times.
        /// </summary>
        public void RefreshDataStatistics(ICompositeSessionController primarySessionController, IDictionary<ILap, IEnumerable<IParameterSetController>> parameterSetControllersByLap)
        {
            try
            {
                var compositeSessionContainerController = sessionService.GetCompositeSessionContainerController(primarySessionController.Key);

                if (compositeSessionContainerController == null)
                    return;

                foreach (var (lap, parameters) in parameterSetControllersByLap)
                {
                    // A lap with no end time cannot form a range, so its parameter sets get no
                    // request.
                    if (lap.EndTime != null)
                    {
                        var range = new DataRange(lap.StartTime, lap.EndTime.Value);

                        foreach (var parameterSetController in parameters)
                        {
                            BuildDataStatisticsRequestForSpecificRange(compositeSessionContainerController.Key, parameterSetController, StatisticLevel.Lap, range, lap);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Exception in RefreshDataStatistics", ex);
            }
        }

        /// <summary>
        /// Builds one Eos request per finished lap and sends them all as a single batch.
        /// EosStatisticsRequestCompleted is raised on every exit path: when no container is found,
        /// when no lap produced a request, when an exception is caught, and, otherwise, from the
        /// repository's completion callback.
        /// </summary>
        public void RefreshEosStatistics(ICompositeSessionController primarySessionController, IParameterSetController referenceParameter, IXAxisMappingInstance xAxisMappingInstance, bool isLive, IDictionary<ILap, IEnumerable<IParameterController>> parameterControllersByLap, double eosDistanceStart, double eosDistanceEnd)
        {
            try
            {
                var compositeSessionContainerController = sessionService.GetCompositeSessionContainerController(primarySessionController.Key);

                if (compositeSessionContainerController == null)
                {
                    EosStatisticsRequestCompleted?.Invoke(this, EventArgs.Empty);
                    return;
                }

                foreach (var (lap, parameters) in parameterControllersByLap)
                {
                    var parameterControllers = parameters.ToList();

                    if (lap.EndTime != null)
                    {
                        // The session is taken from the first parameter controller of the lap. An
                        // empty list or an unknown key makes First throw, which the catch handles.
                        var compositeSessionController = compositeSessionContainerController.CompositeSessions.First(s => s.Key == parameterControllers.First().CompositeSessionKey);
                        var lapRange = new DataRange(lap.StartTime, lap.EndTime.Value);

                        // The window is narrowed only when a mapping exists and 0 <= start < end.
                        // For example, start 100 and end 500 turn into the times at which the
                        // x-axis reaches 100 and 500 going right from the lap start; start -1 or
                        // end <= start keeps the whole lap.
                        if (xAxisMappingInstance != null && eosDistanceStart >= 0 && eosDistanceEnd > eosDistanceStart)
                        {
                            var startLapTime = xAxisMappingInstance.CalculateTimeFromValue(compositeSessionController, lap.StartTime, PanningDirection.Right, eosDistanceStart);
                            var endLapTime = xAxisMappingInstance.CalculateTimeFromValue(compositeSessionController, lap.StartTime, PanningDirection.Right, eosDistanceEnd);
                            lapRange = new DataRange(startLapTime, endLapTime);
                        }
                        
                        // The reference parameter is the request's parameter, so the cache key is
                        // "Lap_<reference id>_<lap id>": one entry per lap, and a repeated lap
                        // replaces the earlier entry.
                        var dataStatisticsRequest = new DataStatisticsRequest(compositeSessionContainerController.Key, referenceParameter, lapRange, lap, StatisticLevel.Lap, StatisticOption.StatsForChannelList, null, StatisticRequestType.Eos);

                        var eosStatisticsRequest = new EosStatisticsRequest(dataStatisticsRequest, isLive, parameterControllers.ToList());
                        eosStatisticsUpdateRequests[GetStatisticsRequestCacheKey(dataStatisticsRequest)] = eosStatisticsRequest;
                    }
                }

                if (eosStatisticsUpdateRequests.Any())
                {
                    ManageMakingEosStatisticsRequests();
                }
                else
                {
                    EosStatisticsRequestCompleted?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                eosStatisticsUpdateRequests.Clear();
                EosStatisticsRequestCompleted?.Invoke(this, EventArgs.Empty);
                logger.Error("Exception in RefreshEosStatistics", ex);
            }
        }

        /// <summary>
        /// A null list is ignored; All expands to the four concrete levels Chunk, Session, Lap and
        /// Reference.
        /// </summary>
        public void RegisterForStatistics(IReadOnlyList<IParameterController> parameterControllers, StatisticLevel level)
        {
            if (parameterControllers == null)
                return;

            if (level == StatisticLevel.All)
            {
                RegisterForStatistic(parameterControllers, StatisticLevel.Chunk);
                RegisterForStatistic(parameterControllers, StatisticLevel.Session);
                RegisterForStatistic(parameterControllers, StatisticLevel.Lap);
                RegisterForStatistic(parameterControllers, StatisticLevel.Reference);
            }
            else
            {
                RegisterForStatistic(parameterControllers, level);
            }
        }

        /// <summary>
        /// All removes the same four levels that RegisterForStatistics adds for All.
        /// </summary>
        public void UnregisterFromStatistics(IParameterController parameterController, StatisticLevel level = StatisticLevel.All)
        {
            if (level == StatisticLevel.All)
            {
                parameterController.RemoveStatisticLevel(StatisticLevel.Chunk);
                parameterController.RemoveStatisticLevel(StatisticLevel.Session);
                parameterController.RemoveStatisticLevel(StatisticLevel.Lap);
                parameterController.RemoveStatisticLevel(StatisticLevel.Reference);
            }
            else
            {
                parameterController.RemoveStatisticLevel(level);
            }
        }

        public void UnregisterFromStatistics(IReadOnlyList<IParameterController> parameterControllers, StatisticLevel level = StatisticLevel.All)
        {
            foreach (var c in parameterControllers)
                UnregisterFromStatistics(c, level);
        }

        public void UpdatePrimarySessionTimebase(IDataRange timebase)
        {
            primarySessionTimebase = timebase;
        }

        /// <summary>
        /// Removing the handler stops the settings provider from calling into a disposed
        /// controller.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            UnsubscribeFromEvents();
            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// Both queues use the same pattern. A Gentle processor adds each incoming request to a
        /// dictionary, and a throttled long-running processor sends that dictionary as one batch.
        /// The filter skips the batch step while the dictionary is empty.
        /// </summary>
        protected override void OnRegisterWorkQueues(IWorkQueueFactory workQueueFactory, IList<IWorkQueue> workQueues)
        {
            workQueue = workQueueFactory.Create();
            // The initial interval comes from the performance settings;
            // HandlePerformanceSettingsProviderMaximumUpdateIntervalsChanged updates it later.
            workThrottler = workThrottlerFactory.CreateWorkThrottler(performanceSettingsProvider.GetStatisticsDataRequestsMaximumUpdateInterval());
            workQueue.AddProcessor<IDataStatisticsRequest>(QueueStatisticsUpdateWorkId, (_, data) => { AddStatisticsUpdateRequest(data); }, processingMode: ProcessingMode.Gentle);
            workQueue.AddLongRunningProcessor(ProcessStatisticsUpdateWorkId, _ => { ManageMakingDataStatisticsRequests(); }, workThrottler, _ => FilterMakingDataStatisticsRequests(), null, ConcurrencyMode.MultipleWorksPerProcessor);
            workQueues.Add(workQueue);

            highFrequencyWorkQueue = workQueueFactory.Create();
            // This throttler is not stored, so the high-frequency interval stays at 250 ms when
            // settings change.
            var throttler = workThrottlerFactory.CreateWorkThrottler(TimeSpan.FromMilliseconds(250));
            highFrequencyWorkQueue.AddProcessor<IDataStatisticsRequest>(QueueHighFrequencyStatisticsUpdateWorkId, (_, data) =>
            {
                AddHighFrequencyStatisticsUpdateRequest(data);
            }, processingMode: ProcessingMode.Gentle);
            highFrequencyWorkQueue.AddLongRunningProcessor(ProcessHighFrequencyStatisticsUpdateWorkId, _ => { ManageMakingHighPriorityDataStatisticsRequests(); }, throttler, _ => FilterMakingHighPriorityDataStatisticsRequests(), null, ConcurrencyMode.MultipleWorksPerProcessor);
            workQueues.Add(highFrequencyWorkQueue);
        }

        /// <summary>
        /// The process work is enqueued only for the first request of a batch. Later requests join
        /// the dictionary until ManageMakingHighPriorityDataStatisticsRequests sends and clears it.
        /// </summary>
        private void AddHighFrequencyStatisticsUpdateRequest(IDataStatisticsRequest data)
        {
            if (!highFrequencyStatisticsUpdateRequests.Any())
            {
                highFrequencyWorkQueue.Enqueue(ProcessHighFrequencyStatisticsUpdateWorkId);
            }

            highFrequencyStatisticsUpdateRequests[GetStatisticsRequestCacheKey(data)] = data;
        }

        /// <summary>
        /// Same as the high-frequency version: only the request that finds the dictionary empty
        /// enqueues the batch work, so one batch covers every request added before it runs.
        /// </summary>
        private void AddStatisticsUpdateRequest(IDataStatisticsRequest data)
        {
            if (!statisticsUpdateRequests.Any())
            {
                workQueue.Enqueue(ProcessStatisticsUpdateWorkId);
            }

            statisticsUpdateRequests[GetStatisticsRequestCacheKey(data)] = data;
        }

        /// <summary>
        /// Each level the first controller is registered for yields at most one request. In the
        /// switch, continue skips that level because nothing changed, and break falls through to
        /// queue the request. timebase and lap carry over from one level to the next. Chunk has no
        /// case, so it uses whatever timebase is current at that point: the primary session
        /// timebase, or a range set by an earlier level.
        /// </summary>
        private void BuildDataStatisticsRequest(ICompositeSessionContainerController compositeSessionContainerController, IParameterSetController parameterSetController, IXAxisMappingInstance xAxisMappingInstance, bool forceRefresh = false)
        {
            if (parameterSetController?.FirstAvailableParameterController == null)
                return;

            var primaryCompositeSession = compositeSessionContainerController.PrimaryCompositeSession;

            if (primaryCompositeSession == null)
            {
                logger.Error($"No primary session found in {compositeSessionContainerController.DisplayName} when building data statistics request");
                return;
            }
                
            var timebase = primaryCompositeSession.Timebase;
            ILap lap = null;
            
            foreach (var statisticLevel in parameterSetController.FirstAvailableParameterController.GetCurrentStatisticLevels())
            {
                switch (statisticLevel)
                {
                    // A level counts as changed if any controller's range differs, the refresh is
                    // forced, or the controller has no statistics for the level yet.
                    case StatisticLevel.Lap:
                    {
                        var lapHasChanged = false;
                        
                        foreach (var parameterController in parameterSetController.AvailableParameterControllers)
                        {
                            var session = compositeSessionContainerController.CompositeSessions.FirstOrDefault(x => x.Key.Equals(parameterController.CompositeSessionKey));
                            if (session == null)
                            {
                                continue;
                            }

                            // Secondary sessions in a lap compare mode get no lap range from this
                            // loop and leave the change flag untouched.
                            if (!session.IsPrimary && session.SessionCompareMode.IsLapMode())
                            {
                                continue;
                            }

                            IDataRange lapRange;
                            // Only the primary session sets lap and timebase, so the queued
                            // request covers the primary session's current lap.
                            if (session.IsPrimary)
                            {
                                lapRange = session.GetLapRangeUnderCurrentPoint();
                                lap = session.GetLapUnderCurrentPoint();
                                timebase = lapRange;
                            }
                            else if (xAxisMappingInstance != null && session.SessionCompareMode.IsWholeSessionMode())
                            {
                                var point = genericXAxisConversionService.ConvertPrimarySessionTimeToSecondarySessionTime(session, compositeSessionContainerController.PrimaryCompositeSession.Point, xAxisMappingInstance);
                                lapRange = session.GetLapRangeUnderPoint(point);
                            }
                            else
                            {
                                lapRange = session.GetLapRangeUnderCurrentPoint();
                            }

                            if (forceRefresh || parameterController.StatisticsRequestLapRange == null || !parameterController.StatisticsRequestLapRange.IsEqualTo(lapRange) || !parameterController.Statistics.TryGetValue(statisticLevel, out _))
                            {
                                parameterController.StatisticsRequestLapRange = lapRange;
                                lapHasChanged = true;
                            }
                        }

                        // This continue moves on to the next statistic level, so no Lap request is
                        // queued.
                        if (!lapHasChanged)
                            continue;
                    }
                        break;
                    case StatisticLevel.Session:
                    {
                        var sessionHasChanged = false;
                        
                        // Work out which parameter controllers have changed session ranges
                        foreach (var parameterController in parameterSetController.AvailableParameterControllers)
                        {
                            var session = compositeSessionContainerController.CompositeSessions.FirstOrDefault(x => x.Key.Equals(parameterController.CompositeSessionKey));
                            if (session == null)
                            {
                                continue;
                            }

                            var sessionRange = session.GetSessionRange();
                            
                            if (session.IsPrimary)
                            {
                                // The request timebase is the primary session's full range;
                                // secondary ranges are only recorded on their controllers.
                                timebase = sessionRange;
                            }

                            if (forceRefresh || parameterController.StatisticsRequestSessionRange == null || !parameterController.StatisticsRequestSessionRange.IsEqualTo(sessionRange) || !parameterController.Statistics.TryGetValue(statisticLevel, out _))
                            {
                                parameterController.StatisticsRequestSessionRange = sessionRange;
                                sessionHasChanged = true;
                            }
                        }

                        if (!sessionHasChanged)
                            continue;
                    }
                        break;
                    case StatisticLevel.Reference:
                    {
                        // With the reference cursor off, no Reference request is built.
                        if (!primaryCompositeSession.IsReferenceCursorEnabled)
                            continue;

                        var referenceRange = primaryCompositeSession.GetReferenceDataRange();
                        timebase = referenceRange;

                        // Only the first available controller's ReferenceRange is compared and
                        // stored for the whole set.
                        if (!forceRefresh && parameterSetController.FirstAvailableParameterController.ReferenceRange != null && parameterSetController.FirstAvailableParameterController.ReferenceRange.IsEqualTo(referenceRange) && parameterSetController.FirstAvailableParameterController.Statistics.TryGetValue(statisticLevel, out _))
                        {
                            continue;
                        }
                            
                        parameterSetController.FirstAvailableParameterController.ReferenceRange = referenceRange;
                    }
                        break;
                }

                // The sample count is written onto the range object timebase refers to before it
                // is wrapped into the request.
                if (timebase != null)
                {
                    timebase.SampleCount = parameterSetController.SampleCount;
                    QueueStatisticsUpdate(new DataStatisticsRequest(compositeSessionContainerController.Key, parameterSetController, timebase, lap, statisticLevel, AllParameterStatisticOptions, xAxisMappingInstance, StatisticRequestType.Standard));
                }
            }
        }

        /// <summary>
        /// Nothing is queued for a null range, a set without a primary, or a first controller with
        /// no stored display options. The request uses those stored options instead of
        /// AllParameterStatisticOptions, with no x-axis mapping.
        /// </summary>
        private void BuildDataStatisticsRequestForSpecificRange(CompositeSessionContainerKey compositeSessionContainerKey, IParameterSetController parameterSetController, StatisticLevel statisticLevel, IDataRange range, ILap lap)
        {
            if (range == null || parameterSetController.Primary == null)
                return;

            var alreadySelectedValues = parameterSetController.FirstAvailableParameterController?.GetValue<StatisticOption>(StatisticToDisplay);

            if (alreadySelectedValues == null)
                return;
            
            QueueStatisticsUpdate(new DataStatisticsRequest(compositeSessionContainerKey, parameterSetController, range, lap, statisticLevel, alreadySelectedValues.Value, null, StatisticRequestType.FeedRateByLap));
        }

        /// <summary>
        /// Skips the batch step while nothing is pending, for example after a batch has already
        /// taken every queued request.
        /// </summary>
        private ProcessorFilterResult FilterMakingDataStatisticsRequests()
        {
            if (!statisticsUpdateRequests.Any())
                return ProcessorFilterResult.FilterOut;

            return ProcessorFilterResult.Process;
        }

        private ProcessorFilterResult FilterMakingHighPriorityDataStatisticsRequests()
        {
            if (!highFrequencyStatisticsUpdateRequests.Any())
                return ProcessorFilterResult.FilterOut;

            return ProcessorFilterResult.Process;
        }
        
        private IDataRange GetOffsetRange(ICompositeSessionController compositeSessionController, IXAxisMappingInstance xAxisMappingInstance)
        {
            var twoSidedSecondaryTimeOffsetMs = compositeSessionController.ToTimeOffset(xAxisMappingInstance);
            var totalOffset = compositeSessionController.OffsetFromPrimary(twoSidedSecondaryTimeOffsetMs);
            
            return new DataRange(primarySessionTimebase.Start + totalOffset, primarySessionTimebase.End + totalOffset);
        }

        /// <summary>
        /// Standard requests are keyed by level and parameter only, e.g. "Session_&lt;id&gt;";
        /// other types add the lap, e.g. "Lap_&lt;id&gt;_&lt;lap id&gt;", so requests for different
        /// laps stay apart. Non-standard requests must therefore carry a lap.
        /// </summary>
        private static string GetStatisticsRequestCacheKey(IDataStatisticsRequest request)
        {
            var requestTypeSuffix = request.StatisticRequestType != StatisticRequestType.Standard ? $"_{request.Lap.Identifier}" : string.Empty;
            return $"{request.StatisticLevel}_{request.Parameter.InstanceIdentifier.ToString()}{requestTypeSuffix}";
        }

        /// <summary>
        /// Only the normal queue's throttler follows the setting.
        /// </summary>
        private void HandlePerformanceSettingsProviderMaximumUpdateIntervalsChanged(object sender, MaximumUpdateIntervalsChangedEventArgs e)
        {
            workThrottler.UpdateInterval = e.MaximumUpdateIntervals.StatisticsDataRequestsMaximumUpdateInterval;
        }

        private void MakeBatchDataStatisticsRequest(IBatchDataStatisticsRequest batchDataStatisticsRequest)
        {
            parameterDataRepository.LoadBatchDataStatistics(batchDataStatisticsRequest);
        }

        private void MakeEosStatisticsRequest(IBatchEosStatisticsRequest eosStatisticsRequest)
        {
            parameterDataRepository.LoadEosStatistics(eosStatisticsRequest);
        }

        /// <summary>
        /// The pending values are copied into the batch before the dictionary is cleared, so
        /// requests added later start a new batch.
        /// </summary>
        private void ManageMakingDataStatisticsRequests()
        {
            var statisticsUpdateRequest = new BatchDataStatisticsRequest(statisticsUpdateRequests.Values.ToList(), OnStatisticsRequestCompleted, Guid.NewGuid());
            MakeBatchDataStatisticsRequest(statisticsUpdateRequest);
            statisticsUpdateRequests.Clear();
        }

        /// <summary>
        /// Called directly from RefreshEosStatistics, not by a queue, so Eos batches are not
        /// throttled.
        /// </summary>
        private void ManageMakingEosStatisticsRequests()
        {
            var eosStatisticsRequest = new BatchEosStatisticsRequest(eosStatisticsUpdateRequests.Values.ToList(), OnEosStatisticsRequestCompleted, Guid.NewGuid());
            MakeEosStatisticsRequest(eosStatisticsRequest);
            eosStatisticsUpdateRequests.Clear();
        }

        private void ManageMakingHighPriorityDataStatisticsRequests()
        {
            var statisticsUpdateRequest = new BatchDataStatisticsRequest(highFrequencyStatisticsUpdateRequests.Values.ToList(), OnHighFrequencyStatisticsRequestCompleted, Guid.NewGuid());
            MakeBatchDataStatisticsRequest(statisticsUpdateRequest);
            highFrequencyStatisticsUpdateRequests.Clear();
        }

        /// <summary>
        /// Raised whatever the outcome; the exception argument is not inspected.
        /// </summary>
        private void OnEosStatisticsRequestCompleted(Exception ex, object taskId)
        {
            EosStatisticsRequestCompleted?.Invoke(this, EventArgs.Empty);
        }

        private void OnHighFrequencyStatisticsRequestCompleted(Exception ex, object taskId)
        {
            // Telling the queue the long-running work has finished lets the next throttled batch
            // run.
            highFrequencyWorkQueue.LongRunningWorkCompleted(ProcessHighFrequencyStatisticsUpdateWorkId);
            StatisticsRequestCompleted?.Invoke(this, EventArgs.Empty);
        }

        private void OnStatisticsRequestCompleted(Exception ex, object taskId)
        {
            workQueue.LongRunningWorkCompleted(ProcessStatisticsUpdateWorkId);
            StatisticsRequestCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reference-level requests go to the fast queue so cursor-driven updates are not held back
        /// by the slower configurable throttle.
        /// </summary>
        private void QueueStatisticsUpdate(IDataStatisticsRequest request)
        {
            if (request.StatisticLevel.HasFlag(StatisticLevel.Reference))
            {
                highFrequencyWorkQueue.Enqueue(QueueHighFrequencyStatisticsUpdateWorkId, request);
            }
            else
            {
                workQueue.Enqueue(QueueStatisticsUpdateWorkId, request);
            }
        }

        /// <summary>
        /// Adds one level to each controller; GetCurrentStatisticLevels later decides which levels
        /// BuildDataStatisticsRequest considers.
        /// </summary>
        private static void RegisterForStatistic(IEnumerable<IParameterController> parameterControllers, StatisticLevel level)
        {
            foreach (var parameterController in parameterControllers)
            {
                parameterController.AddStatisticLevel(level);
            }
        }

        private void SubscribeToEvents()
        {
            performanceSettingsProvider.MaximumUpdateIntervalsChanged += HandlePerformanceSettingsProviderMaximumUpdateIntervalsChanged;
        }

        private void UnsubscribeFromEvents()
        {
            performanceSettingsProvider.MaximumUpdateIntervalsChanged -= HandlePerformanceSettingsProviderMaximumUpdateIntervalsChanged;
        }
    }
}
