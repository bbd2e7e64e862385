/*
 * Wraps a session adapter and keeps converted, cached views of its laps, parameters, events and
 * errors, re-raising the adapter's and state monitor's notifications as its own events. SyncData
 * must run first: it loads laps and parameters, subscribes to the adapter and monitor, loads
 * errors, then schedules the event load on the task pool. After that, handlers update the caches
 * one change at a time, swapping in new lists rather than editing the published ones. GetParameter
 * and the parameter-change handler sync under configurationLock, and error loads and merges run
 * under errorsLock. Disposal sets a flag that the scheduled event load and the parameter handler
 * check, unsubscribes, then disposes the adapter, monitor and group cache.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Constants;
using RENVINIX.Atlas.Api.Data.Errors;
using RENVINIX.Atlas.Api.Data.Errors.Interfaces;
using RENVINIX.Atlas.Api.Data.Events;
using RENVINIX.Atlas.Api.Data.Events.Interfaces;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Platform.Aliasing;
using RENVINIX.Atlas.Platform.Data;
using RENVINIX.Atlas.Platform.Data.Adapters;
using RENVINIX.Atlas.Platform.Data.Errors;
using RENVINIX.Atlas.Platform.Data.Events;
using RENVINIX.Atlas.Platform.Data.Parameters;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.Extensions;
using RENVINIX.Atlas.Platform.Interfaces;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Parameters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;
using SELNEVO.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;

namespace RENVINIX.Atlas.Platform.Controllers
{
    internal sealed class SessionController : DisposableBase, ISessionControllerInternal
    {
        /// <summary>
        /// Held by GetParameter and HandleParametersChanged so that a single-parameter sync and a
        /// full parameter sync do not interleave on parametersByIdentifier.
        /// </summary>
        private readonly object configurationLock = new object();
        /// <summary>
        /// Held by SyncErrors and UpdateErrorData so that a full reload and an incremental merge
        /// cannot overwrite each other's result in Errors.
        /// </summary>
        private readonly object errorsLock = new object();
        /// <summary>
        /// Built lazily per event definition id in ProcessEvent and reused for every later event of
        /// that definition, including a list whose length did not match the definition's function
        /// names.
        /// </summary>
        private readonly ConcurrentDictionary<int, IList<IConversion>> eventConversionsByDefinitionId = new ConcurrentDictionary<int, IList<IConversion>>();
        /// <summary>
        /// Fills as TryGetEventDefinitionAdapter finds definitions; keys that are not found are
        /// never stored, so each later lookup for them searches the adapter again.
        /// </summary>
        private readonly ConcurrentDictionary<int, IEventDefinition> eventDefinitionsByKey = new ConcurrentDictionary<int, IEventDefinition>();
        /// <summary>
        /// Keyed by the identifier that was requested, which can differ from the adapter's own
        /// identifier; a null value records that the adapter returned no parameter for that
        /// identifier.
        /// </summary>
        private readonly IDictionary<string, IParameter> parametersByIdentifier = new ConcurrentDictionary<string, IParameter>();
        private readonly IAliasingController aliasedController;
        private readonly IDataValueFormattingService dataValueFormattingService;
        private readonly IFormatStringConverter formatStringConverter;
        private readonly ILogger logger;
        private readonly IAtlasMetrics metrics;
        private readonly IParameterGroupCache<IParameter> parameterGroupCache;
        private readonly ISchedulerProvider schedulerProvider;
        private readonly ISessionAdapter sessionAdapter;
        private readonly ISessionStateMonitor<ISessionAdapter> sessionStateMonitor;
        private readonly ISignalBus signalBus;
        /// <summary>
        /// Volatile so that the task-pool event load and the adapter's event handlers see disposal
        /// without taking a lock.
        /// </summary>
        private volatile bool disposed;
        /// <summary>
        /// Volatile because the event list is replaced from the task pool and from adapter
        /// callbacks; readers always get a whole list and never one being changed.
        /// </summary>
        private volatile IReadOnlyList<IEventData> events;

        public SessionController(ISessionAdapter sessionAdapter,
            ILogger logger,
            IAtlasMetrics metrics,
            CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier,
            CompositeSessionIdentifier compositeSessionInstanceIdentifier,
            IParameterGroupCacheFactory parameterGroupCacheFactory,
            IFormatStringConverter formatStringConverter,
            ISessionStateMonitorFactory sessionStateMonitorFactory,
            ISchedulerProvider schedulerProvider,
            IDataValueFormattingService dataValueFormattingService,
            IAliasingController aliasedController,
            ISignalBus signalBus,
            SessionModel sessionModel = null,
            ISessionSummary sessionSummary = null)
        {
            this.signalBus = signalBus;
            this.sessionAdapter = sessionAdapter;
            this.logger = logger;
            this.metrics = metrics;
            this.formatStringConverter = formatStringConverter;
            this.schedulerProvider = schedulerProvider;
            this.dataValueFormattingService = dataValueFormattingService;

            // Each controller gets a fresh identifier, even when two controllers wrap the same
            // session key.
            InstanceIdentifier = SessionIdentifier.NewIdentifier();
            CompositeSessionContainerInstanceIdentifier = compositeSessionContainerInstanceIdentifier;
            CompositeSessionInstanceIdentifier = compositeSessionInstanceIdentifier;
            SessionSummary = sessionSummary;

            // The group cache and state monitor are owned by this controller and are disposed with
            // it in OnDisposeManagedResources.
            parameterGroupCache = parameterGroupCacheFactory.Create<IParameter>();
            sessionStateMonitor = sessionStateMonitorFactory.Create(this.sessionAdapter);

            Parameters = new List<IParameter>();
            // Writes the backing field directly so that construction does not raise
            // EventDataChanged.
            events = new List<IEventData>();
            Errors = ImmutableList<ErrorData>.Empty;
            ErrorDefinitions = new List<ErrorDefinition>();

            SessionModel = sessionModel ?? new SessionModel();
            this.aliasedController = aliasedController;
        }

        public event EventHandler EndTimeChanged;

        public event EventHandler ErrorDefinitionsChanged;

        public event EventHandler ErrorsSynchronized;

        public event EventHandler<ObjectEventArgs<IEventData>> EventDataAdded;

        public event EventHandler EventDataChanged;

        public event EventHandler EventDefinitionsChanged;

        public event EventHandler EventsSynchronized;

        public event EventHandler MarkerAdded;

        public event EventHandler<NewDataArrivedEventArgs> NewDataArrived;

        public event EventHandler<NewFastestLapEventArgs> NewFastestLap;

        public event EventHandler<SessionNotAvailableEventArgs> NotAvailable;

        public event EventHandler ParametersChanged;

        public event EventHandler<SessionDetailChangedEventArgs> SessionDetailChanged;

        public event EventHandler StateChanged;

        public IReadOnlyList<SessionKey> Associates => sessionAdapter.Associates;

        public IReadOnlyList<SessionKey> LoadedAssociates => sessionAdapter.LoadedAssociates;

        public CompositeSessionContainerIdentifier CompositeSessionContainerInstanceIdentifier { get; }

        public CompositeSessionIdentifier CompositeSessionInstanceIdentifier { get; }

        public string ConnectionString => sessionAdapter.ConnectionString;

        public IImmutableList<IConstant> Constants => sessionAdapter.Constants;

        public long EndTime => sessionAdapter.EndTime;

        public IReadOnlyList<IErrorDefinition> ErrorDefinitions { get; private set; }

        public IImmutableList<ErrorData> Errors { get; private set; }

        public bool ErrorsSynchronizing { get; private set; }

        public IReadOnlyList<IEventDefinition> EventDefinitions { get; private set; }

        /// <summary>
        /// Always replaced as a whole: HandleEventAdded builds a copy with the new item appended
        /// and SyncEvents builds a fresh list, so a list a caller already holds is never changed.
        /// </summary>
        public IReadOnlyList<IEventData> Events
        {
            get => events;
            private set
            {
                events = value;
                EventDataChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public SessionIdentifier InstanceIdentifier { get; }

        public SessionKey Key => sessionAdapter.Key;

        public IReadOnlyList<ILap> Laps { get; private set; }

        public string Name => sessionAdapter.Name;

        public IReadOnlyList<IParameterGroup> ParameterGroups => sessionAdapter.ParameterGroups;

        public IReadOnlyList<IParameter> Parameters { get; private set; }

        public SessionModel SessionModel { get; }

        public ISessionSummary SessionSummary { get; }

        public string SessionType => sessionAdapter.SessionType;

        public long StartTime => sessionAdapter.StartTime;

        public SessionState State => sessionAdapter.State;

        public IImmutableList<IMarker> Markers => sessionAdapter.Markers;

        public ITransientChannelsAdapter TransientChannels => sessionAdapter.TransientChannels;

        /// <summary>
        /// Passed straight to the adapter; CAN data is not cached here.
        /// </summary>
        public IReadOnlyList<ICanInstance> GetCanData(ushort busId, long startTime, long endTime)
        {
            return sessionAdapter.GetCanData(busId, startTime, endTime);
        }

        public IReadOnlyList<ICanInstance> GetCanDataSamples(ushort busId, long startTime, SampleDirection direction)
        {
            return sessionAdapter.GetCanDataSamples(busId, startTime, direction);
        }

        /// <summary>
        /// Exceptions from the adapter lookup are swallowed and give null. On success the adapter
        /// is synced into parametersByIdentifier under the lock and the stored value is returned,
        /// which is null when the adapter returned null.
        /// </summary>
        public IParameter GetParameter(string parameterIdentifier)
        {
            IParameterAdapter parameterAdapter;
            try
            {
                parameterAdapter = sessionAdapter.GetParameterAdapter(parameterIdentifier);
            }
            catch
            {
                return null;
            }
            lock (configurationLock)
            {
                SyncParameter(parameterIdentifier, parameterAdapter);
                return parametersByIdentifier[parameterIdentifier];
            }
        }

        /// <summary>
        /// Answers from the group cache, which SyncParameters refills after every full sync, so
        /// groups reflect the last sync and not parameters added later by GetParameter.
        /// </summary>
        public IList<IParameter> GetParametersForGroup(string groupIdentifier)
        {
            return parameterGroupCache.GetParametersForGroup(groupIdentifier);
        }

        public void LoadRemainingParameters()
        {
            // Only starts the load; parameters appear once the adapter raises ParametersChanged
            // and HandleParametersChanged syncs them.
            sessionAdapter.LoadRemainingParameters();
            // we don't need to sync here. Sync will be called when needed (i.e. when
            // the associate load finishes).
        }

        /// <summary>
        /// Laps are set before the handlers are attached because HandleLapChanged copies the
        /// current Laps list; parameters are synced before subscribing for the same reason. Events
        /// load last, on the task pool, so the caller does not wait for them.
        /// </summary>
        public void SyncData()
        {
            SyncLaps();
            SyncParameters();
            SubscribeToEvents();
            SyncErrors();

            Scheduler.Schedule(schedulerProvider.TaskPool, SyncEventsWithSession);
        }

        /// <summary>
        /// Runs on the task pool from SyncData, so it can start after disposal; the flag check
        /// stops it from reading a disposed adapter in that case.
        /// </summary>
        public void SyncEventsWithSession()
        {
            if (disposed)
            {
                return;
            }

            SyncEvents();
            EventsSynchronized?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnDisposeManagedResources()
        {
            // Set first so that a pending SyncEventsWithSession or a HandleParametersChanged call
            // already waiting for the lock sees the disposal and returns.
            disposed = true;
            logger.Trace("Disposing Session Controller: {0}", InstanceIdentifier);
            // Handlers are detached before the adapter is disposed, so a disposed adapter cannot
            // call back into this controller.
            UnsubscribeFromEvents();
            sessionAdapter.Dispose();
            sessionStateMonitor.Dispose();
            parameterGroupCache.Dispose();
        }

        /// <summary>
        /// Text conversions get their own wrapper type; every other conversion adapter becomes a
        /// plain Conversion.
        /// </summary>
        private static Conversion CreateConversionFor(IConversionAdapter conversionAdapter)
        {
            if (conversionAdapter.IsTextConversion)
            {
                return new TextConversion(conversionAdapter);
            }
            else
            {
                return new Conversion(conversionAdapter);
            }
        }

        /// <summary>
        /// Formats each value with the conversion at the same index. A value is added only when the
        /// conversion's format string can be turned into a formatter, so the output can be shorter
        /// than the input. If the formatting service fails, the invariant number is used; units are
        /// appended with no separator, so 12.5 with units "kph" gives "12.5kph".
        /// </summary>
        private IEnumerable<string> CreateFormattedEventData(IList<double> data, IList<IConversion> conversions)
        {
            var output = new List<string>();
            for (int i = 0; i < data.Count; i++)
            {
                var conversion = conversions[i];

                if (formatStringConverter.TryConvert(conversion.FormatString, out IDataValueConversion formatter))
                {
                    if (!dataValueFormattingService.TryFormat(conversion, formatter, data[i], out string dataValue))
                    {
                        dataValue = data[i].ToString(CultureInfo.InvariantCulture);
                    }

                    if (!string.IsNullOrWhiteSpace(conversion.Units))
                    {
                        dataValue += conversion.Units;
                    }
                    output.Add(dataValue);
                }
            }
            return output;
        }

        /// <summary>
        /// Virtual adapters become VirtualParameter and all others become Parameter, each tagged
        /// with the session name. A conversion is attached only when the adapter names a function
        /// found in the given dictionary; otherwise the parameter has no conversion set.
        /// </summary>
        private IParameter CreateParameterFromParameterAdapter(IParameterAdapter parameterAdapter, IReadOnlyDictionary<string, IConversionAdapter> sessionConversions)
        {
            IParameter parameter;

            if (parameterAdapter.IsVirtual)
            {
                parameter = new VirtualParameter(parameterAdapter as IVirtualParameterAdapter) { SessionIdentifier = sessionAdapter.Name };
            }
            else
            {
                parameter = new Parameter(parameterAdapter) { SessionIdentifier = sessionAdapter.Name };
            }

            if (parameterAdapter.ConversionFunctionName != null)
            {
                if (sessionConversions.TryGetValue(parameterAdapter.ConversionFunctionName, out var sessionConversion))
                {
                    var conversion = CreateConversionFor(sessionConversion);
                    ((IParameterInternal)parameter).SetConversion(conversion, parameterAdapter.FormatOverride, parameterAdapter.Units);
                }
            }
            return parameter;
        }

        private void HandleEndTimeChanged(object sender, EventArgs e)
        {
            EndTimeChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Empty batches are skipped so that they do not trigger a merge and an ErrorsSynchronized
        /// notification.
        /// </summary>
        private void HandleErrorAdded(object sender, ObjectEventArgs<IImmutableList<ErrorData>> errorArgs)
        {
            if (errorArgs.Value.Count > 0)
            {
                UpdateErrorData(errorArgs.Value);
            }
        }

        private void HandleErrorDefinitionsChanged(object sender, IdentifierEventArgs<SessionIdentifier> e)
        {
            // The definitions are read from the adapter when the notification arrives; the event
            // arguments are not used.
            ErrorDefinitions = sessionAdapter.ErrorDefinitions;
            ErrorDefinitionsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Events that ProcessEvent cannot resolve are dropped without notification. Otherwise the
        /// Events setter raises EventDataChanged first, then EventDataAdded carries the new item.
        /// </summary>
        private void HandleEventAdded(object sender, ObjectEventArgs<IEventAdapter> eventArgs)
        {
            var newEvent = ProcessEvent(eventArgs.Value);
            if (newEvent == null)
            {
                return;
            }

            // Copying into a new list keeps earlier snapshots of Events unchanged for readers that
            // still hold them.
            Events = new List<IEventData>(Events)
            {
                newEvent
            };

            EventDataAdded?.Invoke(this, new ObjectEventArgs<IEventData>(newEvent));
        }

        /// <summary>
        /// Events are rebuilt before the definitions property is updated, so
        /// EventDefinitionsChanged fires only after the new Events list is in place. The cached
        /// definitions and conversions are kept, so only keys not yet cached pick up the new
        /// definitions. EventDefinitions is assigned only here.
        /// </summary>
        private void HandleEventDefinitionsChanged(object sender, IdentifierEventArgs<SessionIdentifier> e)
        {
            SyncEvents();
            EventDefinitions = sessionAdapter.EventDefinitions;
            EventDefinitionsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A lap matches an existing one by both number and trigger source. A match replaces that
        /// lap and sends a NewLap signal; a lap with no match is appended with no signal. The
        /// result is published as a new read-only list.
        /// </summary>
        private void HandleLapChanged(object sender, ObjectEventArgs<ILapAdapter> eventArgs)
        {
            var newLap = new Lap(eventArgs.Value);
            var laps = Laps.ToList();

            var matchIndex = laps.FindIndex(l => l.Number == newLap.Number && l.TriggerSource == newLap.TriggerSource);
            if (matchIndex != -1)
            {
                laps[matchIndex] = newLap;
                // The set and session ids are built by parsing the composite identifiers' string
                // form as Guids, so those strings must be in a Guid format or the Guid constructor
                // throws.
                signalBus.Send(new NewLap(new NewLapData
                {
                    Lap = newLap,
                    SetId = new Guid(CompositeSessionContainerInstanceIdentifier.ToString()),
                    SessionId = new Guid(CompositeSessionInstanceIdentifier.ToString())
                }));
            }
            else
            {
                laps.Add(newLap);
            }

            Laps = laps.AsReadOnly();
        }

        private void HandleNewDataArrived(object sender, NewDataArrivedEventArgs e) => NewDataArrived?.Invoke(this, e);

        private void HandleNewFastestLap(object sender, NewFastestLapEventArgs e)
        {
            // The cached lap list is updated before listeners are told, so a handler of
            // NewFastestLap sees the new fastest lap in Laps.
            Laps.UpdateFastestLap(e.Lap);

            NewFastestLap?.Invoke(this, e);
        }

        private void HandleNotAvailable(object sender, SessionNotAvailableEventArgs e)
        {
            NotAvailable?.Invoke(this, e);
        }

        /// <summary>
        /// The count is taken before the sync so that growth can be measured afterwards. When the
        /// controller is already disposed it returns inside the lock, and ParametersChanged is not
        /// raised.
        /// </summary>
        private void HandleParametersChanged(object sender, IdentifierEventArgs<SessionIdentifier> e)
        {
            int parameterCount = Parameters.Count;
            lock (configurationLock)
            {
                if (disposed)
                {
                    return;
                }
                SyncParameters();
            }

            // Raised outside the lock so that listeners calling GetParameter do not run while the
            // lock is held.
            ParametersChanged?.Invoke(this, EventArgs.Empty);

            // Errors are reloaded only for a completed session that gained parameters in this
            // sync, for example 120 parameters before and 150 after.
            if (State == SessionState.Completed && Parameters.Count > parameterCount)
            {
                SyncErrors();
            }
        }

        private void HandleSessionDetailChanged(object sender, SessionDetailChangedEventArgs e)
        {
            SessionDetailChanged?.Invoke(this, e);
            UpdateSessionDetailParameterConversion(e);
        }

        private void HandleStateChanged(object sender, EventArgs e)
        {
            StateChanged?.Invoke(this, EventArgs.Empty);
            // The summary is optional; when present it mirrors the adapter's current state.
            if (SessionSummary != null)
            {
                SessionSummary.State = State;
            }
        }

        /// <summary>
        /// Events in the "Unknown" group bypass the definition lookup. Known events need a
        /// definition and one conversion per function name the definition lists; missing either
        /// gives null, which callers treat as an event to drop.
        /// </summary>
        private IEventData ProcessEvent(IEventAdapter eventAdapter)
        {
            //Check if known/unknown event
            if (ProcessUnknownEvent(eventAdapter, out var unknownEventData))
            {
                return unknownEventData;
            }

            // Get event definition
            if (!TryGetEventDefinitionAdapter(eventAdapter.EventDefinitionKey, out IEventDefinition eventDefinition))
            {
                logger.Debug("Failed to find event definition for event id: {0}", eventAdapter.EventDefinitionKey);
                return null;
            }

            // Get conversion functions for event data
            if (!eventConversionsByDefinitionId.TryGetValue(eventDefinition.EventDefinitionId, out var eventConversionsList))
            {
                eventConversionsList = new List<IConversion>();
                // Function names the adapter has no conversion for are skipped, so the list can
                // end up shorter than the definition's list, which the check below rejects.
                foreach (var functionName in eventDefinition.ConversionFunctionNames)
                {
                    if (sessionAdapter.Conversions.TryGetValue(functionName, out var conversionAdapter))
                    {
                        var eventConversion = CreateConversionFor(conversionAdapter);
                        eventConversionsList.Add(eventConversion);
                    }
                }
                // TryAdd keeps the first list stored if two threads build one for the same
                // definition at once.
                eventConversionsByDefinitionId.TryAdd(eventDefinition.EventDefinitionId, eventConversionsList);
            }

            if (eventConversionsList.Count != eventDefinition.ConversionFunctionNames.Count)
            {
                logger.Warning("Mismatching number of conversions found for event: {0}", eventDefinition.Description);
                return null;
            }

            return new EventData(
                eventDefinition.Description,
                eventDefinition.GroupName,
                eventAdapter.StatusText,
                eventAdapter.TimeStamp,
                sessionAdapter.SessionEpoch,
                eventDefinition.Priority,
                eventAdapter.ConvertedData,
                CreateFormattedEventData(eventAdapter.ConvertedData, eventConversionsList),
                eventAdapter.EventDefinitionKey
                );
        }

        /// <summary>
        /// Builds an event from the adapter alone. The key is written as four lowercase hex digits,
        /// so key 171 gives "Unknown event (0x00ab)". Each raw value is cast to int and written as
        /// four uppercase hex digits, so 255 gives "00FF". The priority is always VeryHigh.
        /// </summary>
        private bool ProcessUnknownEvent(IEventAdapter eventAdapter, out IEventData eventData)
        {
            if (eventAdapter.GroupName == "Unknown")
            {
                var rawDataList = eventAdapter.RawData.Select(rawData => $"{(int)rawData:X4}").ToList();
                eventData = new EventData(
                    string.Format("Unknown event (0x{0:x4})", eventAdapter.EventDefinitionKey),
                    eventAdapter.GroupName,
                    eventAdapter.StatusText,
                    eventAdapter.TimeStamp,
                    sessionAdapter.SessionEpoch,
                    EventPriority.VeryHigh,
                    eventAdapter.ConvertedData,
                    rawDataList,
                    eventAdapter.EventDefinitionKey
                );
                return true;
            }

            eventData = null;
            return false;
        }

        /// <summary>
        /// Keeps only the entries where the status differs from the last kept one, so each run of
        /// equal statuses collapses to its earliest time. Example: {10:S1, 20:S1, 30:S2, 40:S2,
        /// 50:S1} gives {10:S1, 30:S2, 50:S1}. A map with zero or one entry is returned as is.
        /// </summary>
        private static SortedDictionary<long, ErrorStatus> RemoveDuplicateStatusTimeseries(SortedDictionary<long, ErrorStatus> existingStatusTimeseries)
        {
            if (existingStatusTimeseries.Count <= 1)
            {
                return existingStatusTimeseries;
            }

            var newStatusTimeseries = new SortedDictionary<long, ErrorStatus>();
            var firstKey = existingStatusTimeseries.First();
            newStatusTimeseries[firstKey.Key] = firstKey.Value;
            // Holds the last kept entry; each later entry is compared with it and not with the
            // entry just before it.
            var stateToCheck = new KeyValuePair<long, ErrorStatus>(firstKey.Key, firstKey.Value);

            var kk = existingStatusTimeseries.Keys;
            var vv = existingStatusTimeseries.Values;
            for (int i = 1; i < existingStatusTimeseries.Count; i++)
            {
                if (stateToCheck.Value != vv.ElementAt(i))
                {
                    newStatusTimeseries[kk.ElementAt(i)] = vv.ElementAt(i);
                    stateToCheck = new KeyValuePair<long, ErrorStatus>(kk.ElementAt(i), vv.ElementAt(i));
                }
            }

            return newStatusTimeseries;
        }

        /// <summary>
        /// Each handler attached here must also be removed in UnsubscribeFromEvents, or the adapter
        /// and monitor keep calling into a disposed controller.
        /// </summary>
        private void SubscribeToEvents()
        {
            sessionAdapter.EventDataAdded += HandleEventAdded;
            sessionAdapter.LapChanged += HandleLapChanged;
            sessionAdapter.MarkerAdded += HandleMarkerAdded;
            sessionAdapter.NewFastestLap += HandleNewFastestLap;
            sessionAdapter.NewDataArrived += HandleNewDataArrived;
            sessionAdapter.ParametersChanged += HandleParametersChanged;
            sessionAdapter.EventDefinitionsChanged += HandleEventDefinitionsChanged;
            sessionAdapter.ErrorDataAdded += HandleErrorAdded;
            sessionAdapter.ErrorDefinitionsChanged += HandleErrorDefinitionsChanged;
            sessionAdapter.SessionDetailChanged += HandleSessionDetailChanged;
            sessionStateMonitor.StateChanged += HandleStateChanged;
            sessionStateMonitor.EndTimeChanged += HandleEndTimeChanged;
            sessionStateMonitor.NotAvailable += HandleNotAvailable;
        }

        /// <summary>
        /// Reads errors for the whole session span. ErrorsSynchronizing is true during the read. If
        /// the read throws, the error is logged and Errors becomes empty; the finally block clears
        /// the flag on either path. ErrorsSynchronized is raised after the lock is released.
        /// </summary>
        private void SyncErrors()
        {
            logger.Trace("Synchronising errors...");
            var swTotal = Stopwatch.StartNew();

            lock (errorsLock)
            {
                ErrorsSynchronizing = true;
                IImmutableList<ErrorData> errors = ImmutableList<ErrorData>.Empty;

                try
                {
                    errors = sessionAdapter.GetErrorData(StartTime, EndTime);
                }
                catch (Exception e)
                {
                    logger.Error("Error loading Error Data", e);
                }
                finally
                {
                    Errors = errors;
                    ErrorsSynchronizing = false;
                }
            }

            swTotal.Stop();
            logger.Trace("Time to synchronise {0} errors: {1}", Errors.Count, swTotal.Elapsed);
            ErrorsSynchronized?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A disposed adapter or a locked file stream is logged and leaves Events unchanged with no
        /// change event; other exceptions reach the caller.
        /// </summary>
        private void SyncEvents()
        {
            IReadOnlyList<IEventAdapter> events;
            try
            {
                events = sessionAdapter.GetEventData(sessionAdapter.StartTime, sessionAdapter.EndTime);
            }
            catch (ObjectDisposedException)
            {
                logger.Warning("Attempt to call CompositeSessionAdapter.GetEventData() when object was disposed.");
                return;
            }
            catch (IOException e)
            {
                logger.Error("Attempt to call CompositeSessionAdapter.GetEventData() but file stream is locked.", e);
                return;
            }

            // Events whose definition is missing or whose conversions do not match yield null from
            // ProcessEvent and are left out of the list.
            Events = new List<IEventData>(events.Select(ProcessEvent).Where(eventData => eventData != null));
        }

        /// <summary>
        /// An empty session sets Laps to an empty list without starting the metric timer; otherwise
        /// each adapter lap is wrapped in a Lap and published as a read-only list.
        /// </summary>
        private void SyncLaps()
        {
            var numberOfLaps = sessionAdapter.Laps.Count;
            logger.Trace("SessionController synchronising {0} laps. Key: {1}", numberOfLaps, Key);

            if (numberOfLaps == 0)
            {
                Laps = new List<ILap>();
                return;
            }

            using (metrics.GetMetricTimer(MetricDefinitions.SessionControllerLapSync))
            {
                var laps = new List<ILap>(numberOfLaps);
                for (var i = 0; i < numberOfLaps; i++)
                {
                    var lap = new Lap(sessionAdapter.Laps[i]);
                    laps.Add(lap);
                }

                Laps = laps.AsReadOnly();
            }
        }

        private void SyncParameter(IParameterAdapter parameterAdapter)
        {
            SyncParameter(parameterAdapter.Identifier, parameterAdapter);
        }

        /// <summary>
        /// A null adapter stores null under the requested identifier. A new parameter is created
        /// when the adapter has no identifier, when no non-null parameter is stored yet, or when
        /// the adapter's identifier differs from the requested one. An existing parameter for a
        /// matching identifier is kept as it is.
        /// </summary>
        private void SyncParameter(string requestedParameterIdentifier, IParameterAdapter parameterAdapter)
        {
            if (parameterAdapter is null)
            {
                parametersByIdentifier[requestedParameterIdentifier] = null;
                return;
            }

            // True when the adapter resolved the request under a different identifier; in that
            // case a new parameter is always built under the requested key.
            var swapParameterAdapters = parameterAdapter.Identifier != requestedParameterIdentifier;

            IParameter existingParameter = null;

            if (parameterAdapter.Identifier == null || (!parametersByIdentifier.TryGetValue(requestedParameterIdentifier, out existingParameter) || existingParameter == null) || swapParameterAdapters)
            {
                var newParameter = CreateParameterFromParameterAdapter(parameterAdapter,
                    parameterAdapter.ApplicationName == "Session Details"
                        ? new System.Collections.ObjectModel.ReadOnlyDictionary<string, IConversionAdapter>(sessionAdapter.SessionDetailConversions)
                        : sessionAdapter.Conversions);

                // The replaced parameter is disposed only after the new one is built, so a failure
                // while building leaves the old entry in place.
                existingParameter?.Dispose();
                parametersByIdentifier[requestedParameterIdentifier] = newParameter;
            }
        }

        /// <summary>
        /// Every adapter parameter is synced into the dictionary, then all non-null entries,
        /// including ones added earlier by GetParameter, go through aliasing to form Parameters,
        /// and the group cache is rebuilt from that. With zero adapter parameters it sets an empty
        /// list and returns, leaving the dictionary and the group cache as they were.
        /// </summary>
        private void SyncParameters()
        {
            using (metrics.GetMetricTimer(MetricDefinitions.SessionControllerParameterSync))
            {
                var numberOfParams = sessionAdapter.Parameters.Count;
                var parameterAdapters = sessionAdapter.Parameters;
                logger.Trace("SessionController synchronising {0} parameters. Key: {1}", numberOfParams.ToString(), Key.ToString());

                if (numberOfParams == 0)
                {
                    Parameters = new List<IParameter>();
                    return;
                }

                for (var i = 0; i < numberOfParams; i++)
                {
                    var parameterAdapter = parameterAdapters[i];
                    SyncParameter(parameterAdapter);
                }

                var all = parametersByIdentifier.Values.Where(s => s != null).ToList();
                var aliasedParameters = aliasedController.GetAliasedParameters(all);
                Parameters = aliasedParameters;
                parameterGroupCache.CacheParametersByGroup(Parameters, ParameterGroups);
            }
        }

        private void HandleMarkerAdded(object sender, EventArgs e) => MarkerAdded?.Invoke(this, e);

        /// <summary>
        /// Checks the cache, then scans the adapter's definitions for a matching id and caches a
        /// hit. A miss logs a warning and returns false.
        /// </summary>
        private bool TryGetEventDefinitionAdapter(int eventDefinitionKey, out IEventDefinition eventDefinitionAdapter)
        {
            if (!eventDefinitionsByKey.TryGetValue(eventDefinitionKey, out eventDefinitionAdapter))
            {
                eventDefinitionAdapter = sessionAdapter.EventDefinitions.FirstOrDefault(x => x.EventDefinitionId == eventDefinitionKey);
                if (eventDefinitionAdapter == null)
                {
                    logger.Warning("Failed to find event definition for event id: {0}", eventDefinitionKey);
                    return false;
                }

                eventDefinitionsByKey.TryAdd(eventDefinitionKey, eventDefinitionAdapter);
            }

            return true;
        }

        private void UnsubscribeFromEvents()
        {
            sessionAdapter.EventDataAdded -= HandleEventAdded;
            sessionAdapter.LapChanged -= HandleLapChanged;
            sessionAdapter.MarkerAdded -= HandleMarkerAdded;
            sessionAdapter.NewFastestLap -= HandleNewFastestLap;
            sessionAdapter.NewDataArrived -= HandleNewDataArrived;
            sessionAdapter.ParametersChanged -= HandleParametersChanged;
            sessionAdapter.EventDefinitionsChanged -= HandleEventDefinitionsChanged;
            sessionAdapter.SessionDetailChanged -= HandleSessionDetailChanged;
            sessionAdapter.ErrorDataAdded -= HandleErrorAdded;
            sessionAdapter.ErrorDefinitionsChanged -= HandleErrorDefinitionsChanged;
            sessionStateMonitor.StateChanged -= HandleStateChanged;
            sessionStateMonitor.EndTimeChanged -= HandleEndTimeChanged;
            sessionStateMonitor.NotAvailable -= HandleNotAvailable;
        }

        /// <summary>
        /// Merges incoming errors by name into a copy of Errors. Names in Errors must be unique, as
        /// ToDictionary throws on a duplicate name. For a known name the status maps are combined,
        /// with incoming entries overwriting entries at the same time; a new name is added whole.
        /// </summary>
        private void UpdateErrorData(IEnumerable<ErrorData> newItems)
        {
            var swTotal = Stopwatch.StartNew();
            lock (errorsLock)
            {
                var updatedErrors = Errors.ToDictionary(e => e.Name);

                foreach (var newError in newItems)
                {
                    if (updatedErrors.TryGetValue(newError.Name, out var existingError))
                    {
                        // Copied into a sorted map so that merged entries stay in time order,
                        // which RemoveDuplicateStatusTimeseries depends on.
                        var statusTimeseries = new SortedDictionary<long, ErrorStatus>(existingError.StatusTimeseries.ToDictionary(e => e.Key, e => e.Value));
                        foreach (var update in newError.StatusTimeseries)
                        {
                            statusTimeseries[update.Key] = update.Value;
                        }

                        // Only an update with an earlier time stamp moves the error's time stamp
                        // back and collapses repeated statuses. Example: existing time 100 with
                        // {100:S1} and incoming time 50 with {50:S1, 120:S2} merge to {50:S1,
                        // 100:S1, 120:S2}, then collapse to {50:S1, 120:S2} with time 50.
                        if (newError.TimeStamp < existingError.TimeStamp)
                        {
                            existingError.TimeStamp = newError.TimeStamp;
                            statusTimeseries = RemoveDuplicateStatusTimeseries(statusTimeseries);
                        }

                        // The existing ErrorData object is updated in place, so holders of the
                        // previous Errors list see the new status map and time stamp.
                        existingError.StatusTimeseries = statusTimeseries.ToImmutableDictionary();
                    }
                    else
                    {
                        updatedErrors.Add(newError.Name, newError);
                    }
                }

                Errors = updatedErrors.Values.ToImmutableList();
                logger.Trace("Time taken to update {0} errors: {1}", Errors.Count, swTotal.Elapsed);
            }

            ErrorsSynchronized?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Finds the adapter parameter whose name equals the detail's name and replaces its
        /// session-detail conversion with a text conversion holding the new value. A parameter not
        /// yet in the dictionary is created with that conversion; one already stored and non-null
        /// gets the new conversion set on it; a null entry is left alone. If no parameter has that
        /// name, the remaining parameters are loaded instead.
        /// </summary>
        private void UpdateSessionDetailParameterConversion(SessionDetailChangedEventArgs e)
        {
            var currentParameter = sessionAdapter.Parameters.FirstOrDefault(x => x.Name == e.Name);
            if (currentParameter != null)
            {
                // The old entry is removed before the new conversion is stored under the same
                // name.
                sessionAdapter.SessionDetailConversions.Remove(e.Name);
                var currentConversion = new ConversionAdapter(new MESL.SqlRace.Domain.TextConversion(e.Name, "", "%s", new double[1], new string[] { e.Value }, e.Value));
                sessionAdapter.SessionDetailConversions[e.Name] = currentConversion;

                // The dictionary is keyed by identifier but is looked up here with the detail's
                // name.
                parametersByIdentifier.TryGetValue(e.Name, out var currentParameterAdapter);

                if (!parametersByIdentifier.ContainsKey(e.Name))
                {
                    SyncParameter(e.Name, currentParameter);
                }
                else if (currentParameterAdapter != null)
                {
                    var newConversion = CreateConversionFor(currentConversion);
                    ((IParameterInternal)currentParameterAdapter).SetConversion(newConversion, currentParameter.FormatOverride, currentParameter.Units);
                }
            }
            else
            {
                sessionAdapter.LoadRemainingParameters();
            }
        }
    }
}
