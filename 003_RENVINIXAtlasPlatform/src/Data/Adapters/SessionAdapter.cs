/*
 * Wraps a client's domain session and mirrors its laps, markers, conversions, parameters,
 * parameter groups, event and error definitions and constants into read-only snapshot properties
 * for the rest of the application. The constructor fills every snapshot once through SyncData and
 * only then subscribes to the session's events. Most configuration events are posted to one of
 * three invalidate throttles, whose callbacks run a refresh of parameters, event definitions or
 * error definitions. Lap, marker, data, detail and state events are mapped and re-raised at once.
 * Most snapshots are replaced as whole new lists rather than edited in place, and caches keyed by
 * name, id or identifier let later syncs reuse adapters already built. Disposal unsubscribes every
 * handler, disposes the client session and throttles, and clears the caches.
 */
namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading;
    using RENVINIX.Atlas.Api.Core.System;
    using RENVINIX.Atlas.Api.Core.Sessions;
    using RENVINIX.Atlas.Api.Data;
    using RENVINIX.Atlas.Api.Data.Errors;
    using RENVINIX.Atlas.Api.Data.Events.Interfaces;
    using RENVINIX.Atlas.Api.Data.Parameters;
    using RENVINIX.Atlas.Api.Data.Sessions;
    using RENVINIX.Atlas.Api.Data.Constants;
    using RENVINIX.Atlas.Api.Diagnostics;
    using RENVINIX.Atlas.Api.Core.Diagnostics;
    using RENVINIX.Atlas.Platform.Data.Errors;
    using RENVINIX.Atlas.Platform.Data.Parameters;
    using RENVINIX.Atlas.Platform.Data.Utilities;
    using RENVINIX.Atlas.Platform.Diagnostics;
    using RENVINIX.Atlas.Platform.Extensions;
    using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
    using RENVINIX.Atlas.Platform.Interfaces.Data.Errors;
    using SELNEVO.Core;
    using SELNEVO.RTA.Model;
    using Session = MESL.SqlRace.Domain.Session;
    using MESL.SqlRace.Domain;
    using MESL.SqlRace.Domain.Collections;
    using MESL.SqlRace.Domain.Constants;
    using MESL.SqlRace.Domain.Infrastructure.DataProviders;
    using MESL.SqlRace.Domain.Infrastructure.Enumerators;
    using MESL.SqlRace.Domain.Repositories.CAN;
    using MESL.SqlRace.Enumerators;
    using Marker = RENVINIX.Atlas.Platform.Data.Marker;
    using Lap = RENVINIX.Atlas.Platform.Data.Lap;
    using MarkerProperty = RENVINIX.Atlas.Platform.Data.MarkerProperty;
    using Parameter = MESL.SqlRace.Domain.Parameter;
    using TextConversion = MESL.SqlRace.Domain.TextConversion;
    using RENVINIX.Atlas.Api;

    /// <summary>
    /// Atlas Session Adapter. Converts any IClientSession to a model which can be understood by Atlas.
    /// </summary>
    /// <remarks>
    /// Include in code coverage exclusion;
    /// Reason:
    /// The Adapter classes provide a layer of encapsulation/independence between the SqlRace Domain and the rest of the ATLAS architecture.
    /// They offer little/no functional value for testing since they transpose data from one format to another.
    /// </remarks>
    [SuppressMessage("ReSharper", "ReturnTypeCanBeEnumerable.Local")]
    [ExcludeFromCodeCoverage]
    internal sealed class SessionAdapter : DisposableBase, ISessionAdapter
    {
        // We generally don't want to log these errors for each message (easily done in the hundreds of thousands over a session),
        // instead we should limit the log to a reasonable number to avoid overflowing the log with unnecessary messages.
        private const int MaxAddChannelDataErrorMessages = 1000;

        // Time period within parameter configuration sync operations will be throttled
        private const double MinimumParameterConfigurationUpdateInterval = 500;         // 0.5s

        private const double MinimumConfigurationUpdateInterval = 500;

        /// <summary>
        /// Read by most configuration event handlers; while Blocked, those handlers return without
        /// posting a refresh. The function-parameters-removed handler never checks it.
        /// </summary>
        private readonly EntryBlocker blockRefresh;
        /// <summary>
        /// Cache of conversion adapters keyed by conversion name, filled by SyncConversions.
        /// Entries are added but never replaced, so a name seen once keeps its first adapter until
        /// disposal clears the cache; Conversions is a copy of this dictionary.
        /// </summary>
        private readonly IDictionary<string, IConversionAdapter> conversionsByName;
        private readonly IErrorDataConverter errorDataConverter;
        private readonly IInvalidateThrottle<Action> errorsChangedThrottle;
        /// <summary>
        /// Cache of event definition adapters keyed by EventDefinitionId; SyncEventDefinitions adds
        /// only ids it has not seen, and EventDefinitions is rebuilt from its values.
        /// </summary>
        private readonly IDictionary<int, IEventDefinition> eventDefinitionsById;
        private readonly IInvalidateThrottle<Action> eventsChangedThrottle;
        /// <summary>
        /// Client sessions linked through AddLinkedClientSession, guarded by clientSessionLocker;
        /// only the first entry is ever read, by GetLinkedClientSession.
        /// </summary>
        private readonly List<IClientSession> loadedClientSessions;
        private readonly ILogger logger;
        private readonly IAtlasMetrics metrics;
        private readonly LapCollectionHandler lapCollectionHandler;
        private readonly IParameterAdapterFactory parameterAdapterFactory;
        /// <summary>
        /// Holds both adapters for real session parameters, keyed by parameter Identifier, and
        /// synthetic session-detail parameters, keyed by the detail item's name. Parameters is
        /// rebuilt from its values after each sync.
        /// </summary>
        private readonly IDictionary<string, IParameterAdapter> parametersByIdentifier;
        private readonly IInvalidateThrottle<Action> parametersChangedThrottle;
        /// <summary>
        /// Each lock guards one area: linked sessions, conversions, event definitions, laps,
        /// parameter groups, parameters and the marker snapshot. No method shown takes two of them
        /// in nested order, so they do not depend on a fixed locking sequence.
        /// </summary>
        private readonly object clientSessionLocker = new object();
        private readonly object conversionLock = new object();
        private readonly object eventLock = new object();
        private readonly object lapLock = new object();
        private readonly object parameterGroupLock = new object();
        private readonly object parameterLock = new object();
        private readonly object markerLock = new object();
        /// <summary>
        /// Shared counter bumped with Interlocked by the channel-data error handler; it keeps
        /// counting after logging stops so the full total can be reported when the session closes.
        /// </summary>
        private int addChannelDataErrorCount;
        /// <summary>
        /// Set to true by SyncData and by the conversion and function-parameter handlers;
        /// SyncConversions does work only while it is true and clears it after a successful
        /// rebuild.
        /// </summary>
        private bool areConversionsDirty;
        private IClientSession clientSession;
        private Session session;

        public SessionAdapter(IClientSession clientSession, ILogger logger, IAtlasMetrics metrics, IInvalidateThrottleFactory invalidateThrottleFactory,
            IErrorDataConverter errorDataConverter, IList<string> parametersToLoad, IParameterAdapterFactory parameterAdapterFactory)
        {
            // A fresh identifier per adapter instance, distinct from the session Key; it is the
            // payload of every configuration event this class raises.
            InstanceIdentifier = SessionIdentifier.NewIdentifier();
            this.blockRefresh = new EntryBlocker();
            this.clientSession = clientSession;
            this.session = clientSession.Session;
            // Serves the marker methods for lapTrigger markers, adding, updating and removing laps
            // in the session's lap collection instead of its marker list.
            this.lapCollectionHandler = new LapCollectionHandler(session.LapCollection, session.Key);

            this.logger = logger;
            this.metrics = metrics;
            this.errorDataConverter = errorDataConverter;
            this.parameterAdapterFactory = parameterAdapterFactory;
            this.TransientChannels = new TransientChannelsAdapter(this.logger, session);
            // Start every snapshot as an empty collection so the properties are non-null before
            // SyncData fills them; ParameterGroups has no initial value and is first set by
            // SyncParameterGroups inside SyncData.
            this.Laps = new List<ILapAdapter>();
            this.Markers = ImmutableList<IMarker>.Empty;
            this.Parameters = new List<IParameterAdapter>();
            this.EventDefinitions = new List<IEventDefinition>();
            this.ErrorDefinitions = ImmutableList<Platform.Data.Errors.ErrorDefinition>.Empty;
            this.Constants = ImmutableList<IConstant>.Empty;

            // These need to be refreshed on Configuration Sync
            this.conversionsByName = new Dictionary<string, IConversionAdapter>(1024);
            this.eventDefinitionsById = new Dictionary<int, IEventDefinition>(1024);
            // Presized capacities: 1024 conversions and event definitions, and 1024 * 16 = 16384
            // parameter adapters, to limit rehashing on large sessions.
            this.parametersByIdentifier = new Dictionary<string, IParameterAdapter>(1024 * 16);
            this.SessionDetailConversions = new ConcurrentDictionary<string, IConversionAdapter>();
            this.loadedClientSessions = new List<IClientSession>();

            // All three throttles use the 500 ms parameter interval. Each is handed the Action
            // posted by a handler and calls the matching ...ConfigurationChanged method with it,
            // which runs the action inside a try/catch.
            this.parametersChangedThrottle = invalidateThrottleFactory.Create<Action>(this.ParametersConfigurationChanged, TimeSpan.FromMilliseconds(MinimumParameterConfigurationUpdateInterval));
            this.eventsChangedThrottle = invalidateThrottleFactory.Create<Action>(this.EventsConfigurationChanged, TimeSpan.FromMilliseconds(MinimumParameterConfigurationUpdateInterval));
            this.errorsChangedThrottle = invalidateThrottleFactory.Create<Action>(this.ErrorsConfigurationChanged, TimeSpan.FromMilliseconds(MinimumParameterConfigurationUpdateInterval));

            // The initial sync runs before any handler is attached, so the first snapshots are
            // built without throttled refreshes racing on the caches; events raised by the session
            // during this window are not seen.
            this.SyncData(parametersToLoad);
            // Subscribes to twenty session events; each has a matching removal in
            // UnregisterEventHandlers, which disposal calls.
            this.RegisterEventHandlers();
        }

        /// <inheritdoc />
        public IImmutableList<IMarker> Markers { get; private set; }

        /// <inheritdoc />
        public event EventHandler<IdentifierEventArgs<SessionIdentifier>> ConfigurationProcessed;

        /// <inheritdoc />
        public event EventHandler<ObjectEventArgs<IImmutableList<Api.Data.Errors.ErrorData>>> ErrorDataAdded;

        /// <inheritdoc />
        public event EventHandler<IdentifierEventArgs<SessionIdentifier>> ErrorDefinitionsChanged;

        /// <inheritdoc />
        public event EventHandler<ObjectEventArgs<IEventAdapter>> EventDataAdded;

        /// <inheritdoc />
        public event EventHandler<IdentifierEventArgs<SessionIdentifier>> EventDefinitionsChanged;

        /// <inheritdoc />
        public event EventHandler<ObjectEventArgs<ILapAdapter>> LapChanged;

        /// <inheritdoc />
        public event EventHandler<NewDataArrivedEventArgs> NewDataArrived;

        /// <inheritdoc />
        public event EventHandler<NewFastestLapEventArgs> NewFastestLap;

        /// <inheritdoc />
        public event EventHandler<IdentifierEventArgs<SessionIdentifier>> ParametersChanged;

        /// <inheritdoc />
        public event EventHandler<Api.Data.Sessions.SessionDetailChangedEventArgs> SessionDetailChanged;

        /// <inheritdoc />
        public event EventHandler<Api.Data.Sessions.SessionNotAvailableEventArgs> SessionNotAvailable;

        /// <inheritdoc />
        public event EventHandler<SessionStateChangedEventArgs> SessionStateChanged;

        /// <inheritdoc />
        public event EventHandler MarkerAdded;

        /// <inheritdoc />
        public IReadOnlyList<SessionKey> Associates { get; private set; }

        /// <inheritdoc />
        public IReadOnlyList<SessionKey> LoadedAssociates { get; private set; }

        /// <inheritdoc />
        public string ConnectionString { get; private set; }

        /// <inheritdoc />
        public IImmutableList<IConstant> Constants { get; private set; }

        /// <inheritdoc />
        public IReadOnlyDictionary<string, IConversionAdapter> Conversions { get; private set; }

        /// <inheritdoc />
        public IDictionary<string, IConversionAdapter> SessionDetailConversions { get; }

        /// <inheritdoc />
        public long EndTime => this.session?.EndTime ?? 0;

        /// <inheritdoc />
        public IImmutableList<Platform.Data.Errors.ErrorDefinition> ErrorDefinitions { get; private set; }

        /// <inheritdoc />
        public IReadOnlyList<IEventDefinition> EventDefinitions { get; private set; }

        /// <inheritdoc />
        public SessionIdentifier InstanceIdentifier { get; }

        /// <inheritdoc />
        public SessionKey Key { get; private set; }

        /// <inheritdoc />
        public IReadOnlyList<ILapAdapter> Laps { get; private set; }

        /// <inheritdoc />
        public string Name { get; private set; }

        /// <inheritdoc />
        public IReadOnlyList<IParameterGroup> ParameterGroups { get; private set; }

        /// <inheritdoc />
        public IReadOnlyList<IParameterAdapter> Parameters { get; private set; }

        /// <inheritdoc />
        public string SessionType { get; private set; }

        /// <inheritdoc />
        public long StartTime => this.session?.StartTime ?? 0;

        /// <summary>
        /// The Session Key Epoch date. Used when converting session keys to a Session.
        /// </summary>
        public DateTime SessionEpoch => this.session?.EpochDate ?? this.session?.TimeOfRecording.Date ?? DateTime.MinValue;

        /// <inheritdoc />
        public string Identifier => this.session.Identifier;

        /// <inheritdoc />
        public Api.Data.Sessions.SessionState State
        {
            get
            {
                // The session field is only nulled during disposal, so a disposed adapter reports
                // Closed instead of reading a missing session.
                if (this.session == null)
                {
                    return Api.Data.Sessions.SessionState.Closed;
                }

                var state = this.session.State;

                // Maps the domain state to the API state through the ToAtlasSessionState
                // extension, the same mapping used for SessionStateChanged events.
                return state.ToAtlasSessionState();
            }
        }

        public ITransientChannelsAdapter TransientChannels { get; }

        /// <summary>
        /// Adds the linked session to the composite.
        /// </summary>
        /// <param name="compositeSession">The composite session.</param>
        public void AddClientSessionToCompositeSession(CompositeSession compositeSession)
        {
            // Adds the wrapped client session itself, not this adapter, to the composite.
            compositeSession.Add(this.clientSession);
        }

        /// <inheritdoc />
        public void AddLinkedClientSession(IClientSession clSession)
        {
            lock (this.clientSessionLocker)
            {
                // Entries are appended without duplicate checks; only the first one added is ever
                // closed by CloseLinkedClientSession.
                this.loadedClientSessions.Add(clSession);
            }
        }

        /// <inheritdoc />
        public void AddOrUpdateMarker(IMarker marker)
        {
            // Lap triggers are kept in the lap collection, not as plain markers, so they go
            // through the lap handler and raise LapChanged instead of rewriting the marker list.
            if (marker.MarkerType == "lapTrigger")
            {
                var lap = this.lapCollectionHandler.AddOrUpdateLap(marker);
                this.HandleLapChanged(lap);
                return;
            }

            // A new domain marker is built from the model's timestamps, label, type and
            // description; its guid is assigned by the domain class, not copied from the model.
            var sqlraceMarker = new MESL.SqlRace.Domain.Marker(marker.StartTimestamp, marker.EndTimestamp, marker.Label, marker.MarkerType, marker.Description, null);

            // Overwrite is given a predicate matching the model's guid, so an existing domain
            // marker with that guid is the one targeted. With no session nothing is written.
            this.session?.Markers.Overwrite(sqlraceMarker, m => m.MarkerGuid == marker.MarkerGuid);

            // Marker guid been changed interally, update the model information
            if (sqlraceMarker.MarkerGuid != marker.MarkerGuid)
            {
                // Maps the new domain guid back to the caller's guid; SyncMarkers stores it as
                // PreviousMarkerGuid so a caller that passed guid A can find its marker now stored
                // under guid B.
                var updatedGuids = new Dictionary<System.Guid, System.Guid>()
                {
                    { sqlraceMarker.MarkerGuid, marker.MarkerGuid }
                };
                this.SyncMarkers(updatedGuids);
            }
            else
            {
                this.SyncMarkers();
            }
        }

        /// <inheritdoc />
        public void RemoveMarker(IMarker marker)
        {
            if (marker.MarkerType == "lapTrigger")
            {
                // A lap the handler could not find is ignored without raising LapChanged.
                if (!this.lapCollectionHandler.RemoveLap(marker, out var removedLap))
                {
                    return;
                }

                this.HandleLapChanged(removedLap);
                return;
            }

            // Markers are matched by guid only; an unknown guid makes the call a no-op with no
            // resync.
            var sqlRaceMarker = this.session?.Markers.FirstOrDefault(m => m.MarkerGuid == marker.MarkerGuid);
            if (sqlRaceMarker == null)
            {
                return;
            }

            this.session?.Markers.Remove(sqlRaceMarker);
            this.SyncMarkers();
        }

        /// <inheritdoc />
        public void CloseLinkedClientSession()
        {
            // Closes only the first linked client session; the entry stays in
            // loadedClientSessions.
            var linkedSession = this.GetLinkedClientSession();
            if (linkedSession != null)
            {
                linkedSession.Close();
            }
        }

        /// <inheritdoc />
        public IReadOnlyList<ICanInstance> GetCanData(ushort busId, long startTime, long endTime)
        {
            // Each domain CAN item is wrapped in a CanInstance; because of the null-conditional
            // chain the whole call returns null when the session is null.
            return this.session?.CanData.GetCanData(busId, startTime, endTime).Select(item => new Platform.Data.CanInstance(item)).ToList().AsReadOnly();
        }

        /// <inheritdoc />
        public IReadOnlyList<ICanInstance> GetCanDataSamples(ushort busId, long startTime, SampleDirection direction)
        {
            // Fetches exactly one sample starting at startTime; Forward maps to
            // StepDirection.Forward and every other direction value to Reverse.
            return this.session?.CanData.GetCanDataSamples(busId, startTime, 1, direction == SampleDirection.Forward ? StepDirection.Forward : StepDirection.Reverse).Select(item => new Platform.Data.CanInstance(item)).ToList().AsReadOnly();
        }

        /// <inheritdoc />
        public IImmutableList<Api.Data.Errors.ErrorData> GetErrorData(long startTime, long endTime)
        {
            // Never throws: a null session or any exception is logged and an empty immutable list
            // is returned.
            try
            {
                if (this.session == null)
                {
                    this.logger.Error("Error session is null.");
                }
                else
                {
                    return this.session.Errors.GetErrorData(startTime, endTime).Select(item => this.errorDataConverter.Convert(item)).ToImmutableList();
                }
            }
            catch (Exception ex)
            {
                this.logger.Error("Error loading Error Definition Data", ex);
            }

            return ImmutableList<Api.Data.Errors.ErrorData>.Empty;
        }

        /// <inheritdoc />
        public IReadOnlyList<IEventAdapter> GetEventData(long startTime, long endTime)
        {
            // rdaEvents is null when the session returns null or when the copied list is not a
            // List of Event; both cases yield an empty read-only list.
            var rdaEvents = this.session.GetEventData(startTime, endTime)?.ToList() as List<Event>;
            if (rdaEvents == null)
            {
                return new List<IEventAdapter>().AsReadOnly();
            }

            return rdaEvents.Select(e => new EventAdapter(e)).ToList();
        }

        /// <inheritdoc />
        public IParameterAdapter GetParameterAdapter(string parameterIdentifier)
        {
            // If the session has been disposed the exception is logged and parameter stays null,
            // and that null is still handed to the factory.
            ParameterBase parameter = null;
            try
            {
                parameter = this.session.GetParameterOrDefault(parameterIdentifier);
            }
            catch (ObjectDisposedException e)
            {
                this.logger.Error(e.Message, e);
            }

            return this.parameterAdapterFactory.CreateAdapter(parameter);
        }


        /// <inheritdoc />
        public bool IsAdapterFor(SessionBase otherSession)
        {
            // Compares object identity, so a different session object with the same key does not
            // match.
            return ReferenceEquals(this.session, otherSession);
        }

        /// <inheritdoc />
        public void LoadRemainingParameters()
        {
            // Passes the identifiers already loaded together with the invert flag, so
            // SyncParameters loads the session parameters not in this list; for example 10 loaded
            // of 100 leaves 90 to add.
            var parametersToLoad = this.Parameters.Select(x => x.Identifier).ToList();
            this.SyncParameters(parametersToLoad, true);
            // Event and error definitions are synced directly here rather than through the
            // throttles.
            this.SyncEventDefinitions();
            this.SyncErrorDefinitions();
        }

        /// <inheritdoc />
        public void RecalculateParameters()
        {
            this.session.RecalculateParameters();
        }

        /// <inheritdoc />
        protected override void OnDisposeManagedResources()
        {
            // Handlers must be detached while session is still set, since UnregisterEventHandlers
            // dereferences it before the field is nulled below.
            this.UnregisterEventHandlers();

            // The adapter owns the client session passed to its constructor and disposes it with
            // itself.
            this.clientSession.Dispose();
            this.eventsChangedThrottle.Dispose();
            this.errorsChangedThrottle.Dispose();
            this.parametersChangedThrottle.Dispose();

            this.conversionsByName.Clear();
            this.SessionDetailConversions.Clear();
            this.eventDefinitionsById.Clear();
            this.parametersByIdentifier.Clear();

            this.logger.Trace("Disposing Session Adapter: {0}", this.InstanceIdentifier);

            // Parameters becomes an empty list while Laps, Associates and LoadedAssociates become
            // null, so readers after disposal see different shapes for these properties.
            this.Parameters = new List<IParameterAdapter>();
            this.Associates = null;
            this.LoadedAssociates = null;

            this.session = null;
            this.clientSession = null;
            this.Laps = null;
        }

        /// <summary>
        /// Turns the channel data source into the text shown in the channel-data error log line;
        /// any value not listed gives "Unknown Data Type".
        /// </summary>
        private string ConvertDataSource(ChannelDataSourceType sourceType)
        {
            switch (sourceType)
            {
                case ChannelDataSourceType.InMemory:
                    return "DATALab Memory";
                case ChannelDataSourceType.RowData:
                    return "Row Data";
                case ChannelDataSourceType.InMemorySubSampled:
                    return "DATALab Memory (Sub Sampled)";
                case ChannelDataSourceType.Synchro:
                    return "Synchro Data";
                case ChannelDataSourceType.CAN:
                    return "CAN Data";
                case ChannelDataSourceType.Event:
                    return "Event Data";
                case ChannelDataSourceType.Scalar:
                    return "Scalar Data";
                default:
                    return "Unknown Data Type";
            }
        }

        /// <summary>
        /// Callback of the error definitions throttle; it runs the posted refresh and logs any
        /// exception so it does not escape into the throttle.
        /// </summary>
        private void ErrorsConfigurationChanged(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                this.logger.Error("Error occurred on ErrorsConfigurationChangedThrottle", ex);
            }
        }

        /// <summary>
        /// Callback of the event definitions throttle; exceptions from the posted refresh are
        /// logged here rather than thrown.
        /// </summary>
        private void EventsConfigurationChanged(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                this.logger.Error("Error occurred on EventsConfigurationChangedThrottle", ex);
            }
        }

        /// <summary>
        /// Builds one top-level group per application group, carrying its ApplicationId, and
        /// attaches each sub-group tree through PopulateParameterGroup; an empty input list yields
        /// an empty result.
        /// </summary>
        private List<IParameterGroup> GenerateParameterGroups(IList<ApplicationGroup> sessionInfoApplicationGroups)
        {
            var sessionInfoApplicationGroupsCount = sessionInfoApplicationGroups.Count;
            var parameterGroups = new List<IParameterGroup>();
            for (var i = 0; i < sessionInfoApplicationGroupsCount; i++)
            {
                var appGroup = sessionInfoApplicationGroups[i];
                var parameterGroup = new Platform.Data.Parameters.ParameterGroup(appGroup.Identifier, appGroup.Description, appGroup.ApplicationId);

                var subGroupCount = appGroup.SubGroups.Count;

                for (var j = 0; j < subGroupCount; j++)
                {
                    var subGroup = appGroup.SubGroups[j];
                    parameterGroup.Add(this.PopulateParameterGroup(subGroup));
                }

                parameterGroups.Add(parameterGroup);
            }

            // Drops spare capacity since the list is kept as a long-lived snapshot.
            parameterGroups.TrimExcess();
            return parameterGroups;
        }

        /// <summary>
        /// Returns null when no linked session has been added.
        /// </summary>
        private IClientSession GetLinkedClientSession()
        {
            lock (this.clientSessionLocker)
            {
                return this.loadedClientSessions.FirstOrDefault();
            }
        }

        /// <summary>
        /// Runs on every error data notification, not gated by blockRefresh; each domain error item
        /// is converted and the batch is raised as one immutable list, with failures logged.
        /// </summary>
        private void HandleErrorDataAdded(object sender, ItemErrorArgs itemErrorsArgs)
        {
            try
            {
                var errorData = itemErrorsArgs.ErrorData.Select(item => this.errorDataConverter.Convert(item)).ToImmutableList();
                this.ErrorDataAdded?.Invoke(this, new ObjectEventArgs<IImmutableList<Api.Data.Errors.ErrorData>>(errorData));
            }
            catch (Exception ex)
            {
                this.logger.Error("Error handling Error Data Added event", ex);
            }
        }

        /// <summary>
        /// New error definitions are not synced here; a RefreshErrorDefinitions call is posted so
        /// bursts of additions collapse into throttled refreshes.
        /// </summary>
        private void HandleErrorDefinitionsAdded(object sender, SessionEventArgs e)
        {
            if (this.blockRefresh.Blocked)
            {
                return;
            }

            this.errorsChangedThrottle.Post(() => this.RefreshErrorDefinitions());
        }

        /// <summary>
        /// Event data is forwarded immediately, not throttled, but is still dropped while refresh
        /// is blocked.
        /// </summary>
        private void HandleEventDataAdded(object sender, ItemEventArgs itemEventArgs)
        {
            if (this.blockRefresh.Blocked)
            {
                return;
            }

            // Items that are not domain Event objects are ignored.
            if (!(itemEventArgs.Item is Event rdaEvent))
            {
                return;
            }

            var adapter = new EventAdapter(rdaEvent);
            this.EventDataAdded?.Invoke(this, new ObjectEventArgs<IEventAdapter>(adapter));
        }

        /// <summary>
        /// Like the error path, this posts a throttled refresh that re-syncs conversions and then
        /// event definitions.
        /// </summary>
        private void HandleEventDefinitionsAdded(object sender, SessionEventArgs e)
        {
            if (this.blockRefresh.Blocked)
            {
                return;
            }

            this.eventsChangedThrottle.Post(() => this.RefreshEventDefinitions());
        }

        /// <summary>
        /// Marks conversions dirty so the posted parameter refresh rebuilds conversions before
        /// parameter groups and parameters.
        /// </summary>
        private void HandleFunctionParametersAdded(object sender, SessionEventArgs e)
        {
            if (this.blockRefresh.Blocked)
            {
                return;
            }

            this.areConversionsDirty = true;
            this.parametersChangedThrottle.Post(() => this.RefreshAllParameters());
        }

        private void HandleFunctionParametersRemoved(object sender, SessionEventArgs e)
        {
            // false, do not allow block refresh to stop event here. Else synching will not be correct at time of submit. See ATLAS-9329.
            this.parametersChangedThrottle.Post(() => this.RefreshAllParameters());
        }

        private void HandleLapChanged(object sender, LapEventArgs lapEventArgs)
        {
            // Lap events are filtered by session key, so notifications for any other session are
            // ignored.
            if (lapEventArgs.SessionKey != this.session.Key)
            {
                return;
            }

            this.HandleLapChanged(lapEventArgs.Lap);
        }

        /// <summary>
        /// The LapChanged payload wraps the lap from the event, while SyncLaps rebuilds the whole
        /// Laps snapshot. SyncLaps takes lapLock again, which is allowed because Monitor locks are
        /// re-entrant on the same thread; LapChanged is raised while the lock is held.
        /// </summary>
        private void HandleLapChanged(MESL.SqlRace.Domain.Lap lap)
        {
            lock (this.lapLock)
            {
                var adapter = new LapAdapter(lap);

                // Re-sync the laps on the adapter
                this.SyncLaps();

                this.LapChanged?.Invoke(this, new ObjectEventArgs<ILapAdapter>(adapter));
            }
        }

        private void HandleNewDataArrived(object sender, SessionEventArgs eventArgs)
        {
            // Only the first key of EventDetails is forwarded; a notification with no details
            // raises nothing.
            if (eventArgs.EventDetails.Count > 0)
            {
                var newDataArrivedEventArgs = new NewDataArrivedEventArgs(eventArgs.SessionKey, eventArgs.EventDetails.Keys.First());

                this.NewDataArrived?.Invoke(this, newDataArrivedEventArgs);
            }
        }

        private void HandleNewFastestLap(object sender, LapEventArgs eventArgs)
        {
            // Wraps the new fastest lap in the platform Lap model; unlike lap changes, this event
            // is not filtered by session key.
            var lapWrapper = new Lap(new LapAdapter(eventArgs.Lap));
            this.logger.Trace("SessionAdapter: New Fastest Lap is: {0}", lapWrapper.Number);

            var newFastestLapEventArgs = new NewFastestLapEventArgs(eventArgs.SessionKey, lapWrapper);
            this.NewFastestLap?.Invoke(this, newFastestLapEventArgs);
        }

        private void HandleParameterAdded(object sender, SessionEventArgs eventArgs)
        {
            // Dropped while refresh is blocked; otherwise every added parameter posts the same
            // full refresh, which the throttle coalesces.
            if (this.blockRefresh.Blocked)
            {
                return;
            }

            // This method is invoked for each parameter added.
            this.parametersChangedThrottle.Post(() => this.RefreshAllParameters());
        }

        private void HandleRdaEventDefinitionsChanged(object sender, EventArgs eventArgs)
        {
            // RDA event definition changes share the event definitions throttle with the
            // definitions-added handler.
            if (this.blockRefresh.Blocked)
            {
                return;
            }

            this.eventsChangedThrottle.Post(() => this.RefreshEventDefinitions());
        }

        private void HandleRdaParametersChanged(object sender, EventArgs eventArgs)
        {
            // RDA parameter changes trigger the same full parameter refresh as added parameters.
            if (this.blockRefresh.Blocked)
            {
                return;
            }

            this.parametersChangedThrottle.Post(() => this.RefreshAllParameters());
        }

        private void HandleSessionDetailChangedEventOccurred(object sender, MESL.SqlRace.Domain.SessionDetailChangedEventArgs e)
        {
            // The detail value is passed on as text; a null value stays null.
            var sessionChangedEventArgs = new Api.Data.Sessions.SessionDetailChangedEventArgs(e.SessionKey, e.SessionDetailItem.Key, e.SessionDetailItem.Value?.ToString());
            this.SessionDetailChanged?.Invoke(this, sessionChangedEventArgs);
        }

        private void HandleSessionNotAvailableOccurred(object sender, MESL.SqlRace.Domain.SessionNotAvailableEventArgs e)
        {
            this.SessionNotAvailable?.Invoke(this, new Api.Data.Sessions.SessionNotAvailableEventArgs(e.SessionKey));
        }

        private void HandleSessionOnAddChannelDataError(object sender, AddChannelDataErrorEventArgs e)
        {
            // Ignores errors after disposal, after the session is gone, or for a different session
            // key.
            if (this.IsDisposed || this.session == null || this.session.Key != e.SessionKey)
            {
                return;
            }

            // Interlocked keeps the count exact when errors arrive on several threads. For example
            // the 1000th error is logged and followed by the warning, while the 1001st and later
            // are only counted.
            var errorCount = Interlocked.Increment(ref this.addChannelDataErrorCount);
            if (errorCount <= MaxAddChannelDataErrorMessages)
            {
                this.logger.Error($"Add Channel Data Error during recording for Session: {e.SessionKey}, " +
                                  $"ChannelID: {e.ChannelId.ToString()}, " +
                                  $"Channel Type: {this.ConvertDataSource(e.ChannelDataSource)}. {e.Message}");

                if (errorCount == MaxAddChannelDataErrorMessages)
                {
                    this.logger.Warning($"Maximum number ({MaxAddChannelDataErrorMessages}) of Add Channel Data Error messages reached for Session: {e.SessionKey}. " +
                                        $"Suppressed for the remainder of this session.");
                }
            }
        }

        private void HandleSessionStatusChangedEventOccurred(object sender, SessionStatusChangedEventArgs eventArgs)
        {
            // Subscribers get the state change first, before laps are re-synced or updated below.
            var sessionChangedEventArgs = new SessionStateChangedEventArgs(eventArgs.SessionState.ToAtlasSessionState(), eventArgs.SessionKey);
            this.SessionStateChanged?.Invoke(this, sessionChangedEventArgs);

            // The 'Sync' event the client sends out when in play mode will have data containing some additional updates, mostly Markers,
            // which have changed. We may as well start syncing these across as they may have been added/updated in the meanwhile.
            if (!session.IsRemote)
            {
                this.SyncLaps();
            }
            else
            {
                // ATLAS-7248 Last lap should always represent the most recent lap data for remote sessions.
                // Hence, this check ensures the last lap end time is kept updated with every sync operation for subscribed remote session.
                // For local sessions being played back, only notify when the session has completed playback as otherwise it can result in
                // an excessive number of events from the sync calls. This will instead follow lap events sent from the background task.
                this.UpdateLastLapEndTimeForRemoteSession();
            }

            // Reports the full count at close, including errors whose messages were suppressed.
            if (eventArgs.SessionState == MESL.SqlRace.Domain.SessionState.Closed && this.addChannelDataErrorCount > 0)
            {
                this.logger.Error($"Add Channel Data Errors for Session: {eventArgs.SessionKey}: {this.addChannelDataErrorCount}");
            }
        }

        /// <summary>
        /// True only for a remote session that is still open and already holds at least one Derived
        /// parameter; SyncParameters uses it to keep those parameters when asked to load none.
        /// </summary>
        private bool IsRemoteLiveSessionWithPreLoadedParameters()
        {
            if (session.IsRemote && session.State is MESL.SqlRace.Domain.SessionState.Open)
            {
                return session.Parameters.Any(p => p.ParameterType == ParameterType.Derived);
            }

            return false;
        }

        private void NotifyConfigurationProcessed()
        {
            // Raised at the end of SyncData, after every snapshot has been filled.
            this.ConfigurationProcessed?.Invoke(this, new IdentifierEventArgs<SessionIdentifier>(this.InstanceIdentifier));
        }

        /// <summary>
        /// Callback of the parameters throttle; exceptions from RefreshAllParameters are logged
        /// instead of escaping.
        /// </summary>
        private void ParametersConfigurationChanged(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                this.logger.Error("Error occurred on ParameterConfigurationChangedThrottle", ex);
            }
        }

        /// <summary>
        /// Recursively copies a domain group and all nested sub-groups; unlike top-level groups
        /// these carry no application id.
        /// </summary>
        private IParameterGroup PopulateParameterGroup(MESL.SqlRace.Domain.ParameterGroup parameterGroup)
        {
            var newParameterGroup = new Platform.Data.Parameters.ParameterGroup(parameterGroup.Identifier, parameterGroup.Description);

            var subGroupCount = parameterGroup.SubGroups.Count;

            for (var i = 0; i < subGroupCount; i++)
            {
                var subGroup = parameterGroup.SubGroups[i];
                newParameterGroup.Add(this.PopulateParameterGroup(subGroup));
            }

            return newParameterGroup;
        }

        private void RefreshAllParameters()
        {
            // A null list makes SyncParameters load every session parameter.
            this.RefreshParameters(null);
        }

        private void RefreshConstants()
        {
            // Constants are built only from SyncData; no event handler refreshes them later.
            this.Constants = this.session.Constants.Select(c => (IConstant)new ConstantAdapter(c)).ToImmutableList();
        }

        private void RefreshErrorDefinitions()
        {
            this.SyncErrorDefinitions();
        }

        private void RefreshEventDefinitions()
        {
            // Conversions are synced first so they are current before event definitions are
            // rebuilt.
            this.SyncConversions();
            this.SyncEventDefinitions();
        }

        private void RefreshParameters(IList<string> parametersToLoad)
        {
            // Order matters: conversions, then the group tree, then parameter adapters that
            // refresh their application groups and channels.
            this.SyncConversions();
            this.SyncParameterGroups();
            this.SyncParameters(parametersToLoad);
        }

        private void RegisterEventHandlers()
        {
            // Every subscription here has a matching removal in UnregisterEventHandlers; adding
            // one without the other leaves the session holding a reference to this adapter.
            this.session.ConversionsAdded += this.SessionOnConversionsAdded;
            this.session.EventDefinitionsAdded += this.HandleEventDefinitionsAdded;
            this.session.EventDataAdded += this.HandleEventDataAdded;
            this.session.ParametersAdded += this.HandleParameterAdded;
            this.session.FunctionParametersAdded += this.HandleFunctionParametersAdded;
            this.session.FunctionParametersRemoved += this.HandleFunctionParametersRemoved;
            this.session.ApplicationGroupsAdded += this.SessionOnApplicationGroupsAdded;
            this.session.NewFastestLap += this.HandleNewFastestLap;
            this.session.NewDataArrived += this.HandleNewDataArrived;
            this.session.RdaEventDefinitionsChanged += this.HandleRdaEventDefinitionsChanged;
            this.session.RdaParametersChanged += this.HandleRdaParametersChanged;
            // Lap started and lap completed both route to the same key-filtered HandleLapChanged
            // overload.
            this.session.LapStarted += this.HandleLapChanged;
            this.session.LapCompleted += this.HandleLapChanged;
            this.session.MarkerAdded += this.HandleMarkerAdded;
            this.session.SessionStatusChangedEventOccurred += this.HandleSessionStatusChangedEventOccurred;
            this.session.SessionDetailChangedEventOccurred += this.HandleSessionDetailChangedEventOccurred;
            this.session.SessionNotAvailableEventOccurred += this.HandleSessionNotAvailableOccurred;
            this.session.ErrorDefinitionsAdded += this.HandleErrorDefinitionsAdded;
            this.session.ErrorDataAdded += this.HandleErrorDataAdded;
            this.session.OnAddChannelDataError += this.HandleSessionOnAddChannelDataError;

            this.logger.Trace("Session Adapter {0}: Registered events", this.InstanceIdentifier);
        }

        private void HandleMarkerAdded(object sender, ItemEventArgs e)
        {
            // Markers are re-synced before subscribers are told, so they read the new list; this
            // path ignores blockRefresh and the throttles.
            this.SyncMarkers();
            this.MarkerAdded?.Invoke(this, EventArgs.Empty);
        }

        private void SessionOnApplicationGroupsAdded(object sender, SessionEventArgs sessionEventArgs)
        {
            // Dropped while blocked; each added group otherwise posts a full parameter refresh.
            if (this.blockRefresh.Blocked)
            {
                return;
            }

            // This method is invoked for each group added.
            this.parametersChangedThrottle.Post(() => this.RefreshAllParameters());
        }

        /// <summary>
        /// Unlike most configuration handlers, this one rebuilds conversions immediately on the
        /// raising thread instead of posting to a throttle.
        /// </summary>
        private void SessionOnConversionsAdded(object sender, SessionEventArgs sessionEventArgs)
        {
            if (this.blockRefresh.Blocked)
            {
                return;
            }

            lock (this.conversionLock)
            {
                this.areConversionsDirty = true;
            }

            this.SyncConversions();
        }

        /// <summary>
        /// Rebuilds only when dirty. With zero session conversions the method returns before the
        /// flag is cleared, so the next call checks again.
        /// </summary>
        private void SyncConversions()
        {
            lock (this.conversionLock)
            {
                if (!this.areConversionsDirty)
                {
                    return;
                }

                using (this.metrics.GetMetricTimer(MetricDefinitions.SessionAdapterConversionSync))
                {
                    var sessionConversions = this.session.Conversions;
                    var conversionsCount = sessionConversions.Count;

                    if (conversionsCount == 0)
                    {
                        return;
                    }

                    for (var i = 0; i < conversionsCount; i++)
                    {
                        var conversion = sessionConversions[i];
                        // Only names not yet cached get a new adapter; an existing adapter is kept
                        // even if the session's conversion under that name has changed.
                        if (!this.conversionsByName.TryGetValue(conversion.Name, out var adapter))
                        {
                            adapter = new ConversionAdapter(conversion);
                            this.conversionsByName[adapter.Name] = adapter;
                        }
                    }

                    // Conversions is swapped for a fresh copy so readers keep a stable dictionary
                    // while the cache continues to grow.
                    this.Conversions = new Dictionary<string, IConversionAdapter>(this.conversionsByName);
                }

                this.areConversionsDirty = false;
            }
        }

        /// <summary>
        /// Makes one text conversion per session detail item, named after the item with spaces
        /// turned into underscores. Its table has one raw value, 0 from new double[1], mapped to
        /// the item's value text, which is also the default; an item "Track Temp" with value 31
        /// gives conversion "Track_Temp" always showing "31".
        /// </summary>
        private void AddSessionDetailConversion()
        {
            foreach (var it in this.session.Items)
            {
                var channelName = it.Name.Replace(' ', '_');
                var stringValue = Convert.ToString(it.Value);
                IConversionAdapter converionAdapter = new ConversionAdapter(new TextConversion(channelName, "", "%s",
                    new double[1], new[] { stringValue }, stringValue));
                // Keyed by name, so a later sync replaces the previous conversion for the same
                // item.
                this.SessionDetailConversions[converionAdapter.Name] = converionAdapter;
            }
        }

        /// <summary>
        /// Fills every snapshot in a fixed order and then raises ConfigurationProcessed.
        /// </summary>
        private void SyncData(IList<string> parametersToLoad)
        {
            this.Associates = this.session.Associates.ToList();
            this.LoadedAssociates = this.session.GetLoadedAssociates().ToList();

            this.ConnectionString = this.session.ConnectionString;
            this.Key = this.session.Key;
            this.Name = this.session.Identifier;
            this.SessionType = this.session.SessionType;
            // The dirty flag is set so the SyncConversions call below does the first build; the
            // one inside RefreshEventDefinitions then finds it clear and returns at once.
            this.areConversionsDirty = true;

            // SyncLaps already re-syncs markers, so the SyncMarkers call after it runs a second
            // pass.
            this.SyncLaps();

            this.SyncMarkers();

            this.SyncConversions();
            this.RefreshEventDefinitions();
            this.RefreshErrorDefinitions();
            this.RefreshParameters(parametersToLoad);
            this.RefreshConstants();

            this.logger.Trace(
                "Session Adapter {0} no. of laps: {1}, no. of parameter groups: {2}, no. of parameters: {3} for session: {4}",
                this.InstanceIdentifier, this.Laps.Count, this.ParameterGroups.Count, this.Parameters.Count,
                this.session.Key);

            this.NotifyConfigurationProcessed();
        }

        /// <summary>
        /// Rebuilds error definitions only when someone listens to ErrorDefinitionsChanged. During
        /// the constructor no one can, so ErrorDefinitions stays empty until a later refresh or
        /// LoadRemainingParameters after a subscriber attaches.
        /// </summary>
        private void SyncErrorDefinitions()
        {
            try
            {
                if (this.ErrorDefinitionsChanged == null)
                {
                    return;
                }

                // Change is detected by count only; for example 5 cached and 7 in the session
                // rebuilds all 7, while equal counts skip the rebuild.
                if (this.ErrorDefinitions.Count == this.session.ErrorDefinitions.Count)
                {
                    return;
                }

                var adaptedErrorDefinitions = this.session.ErrorDefinitions
                    .Select(sessionErrorDefinition => new Platform.Data.Errors.ErrorDefinition(sessionErrorDefinition)).ToList();

                this.ErrorDefinitions = adaptedErrorDefinitions.ToImmutableList();
                this.ErrorDefinitionsChanged?.Invoke(this, new IdentifierEventArgs<SessionIdentifier>(this.InstanceIdentifier));
            }
            catch (Exception e)
            {
                this.logger.Error("Error synchronising ErrorDefinitions", e);
            }
        }

        private void SyncEventDefinitions()
        {
            // The field is already of the Session type, so this pattern acts as a null check while
            // giving a local of the same name.
            if (!(this.session is Session session))
            {
                return;
            }

            IdentifierEventArgs<SessionIdentifier> args;

            lock (this.eventLock)
            {
                var sessionEventDefinitions = session.EventDefinitions;
                var eventDefinitionsCount = sessionEventDefinitions.Count;

                // With no definitions the method returns without raising EventDefinitionsChanged.
                if (eventDefinitionsCount == 0)
                {
                    return;
                }

                for (var i = 0; i < eventDefinitionsCount; i++)
                {
                    var eventDefinition = sessionEventDefinitions[i];
                    if (!this.eventDefinitionsById.TryGetValue(eventDefinition.EventDefinitionId, out var adapter))
                    {
                        adapter = new EventDefinitionAdapter(eventDefinition);
                        this.eventDefinitionsById[eventDefinition.EventDefinitionId] = adapter;
                    }
                }

                // EventDefinitions holds every definition cached so far; ids are added, never
                // removed.
                this.EventDefinitions = this.eventDefinitionsById.Values.ToList();
            }

            args = new IdentifierEventArgs<SessionIdentifier>(this.InstanceIdentifier);
            // Raised outside eventLock so subscribers that read back into this adapter do not run
            // under the lock.
            this.EventDefinitionsChanged?.Invoke(this, args);
        }

        private void SyncMarkers(IDictionary<Guid, Guid> updatedMarkers = null)
        {
            // Reads markers and laps together, so lap triggers also appear in Markers alongside
            // ordinary markers.
            var sqlRaceMarkers = this.session.MarkersAndLaps.ToList();
            var markers = new List<IMarker>();

            foreach (var sqlRaceMarker in sqlRaceMarkers)
            {
                Guid previousMarkerGuid;
                // PreviousMarkerGuid is the caller's original guid when this marker's guid is in
                // the map, and otherwise equals MarkerGuid.
                if (updatedMarkers == null || !updatedMarkers.TryGetValue(sqlRaceMarker.MarkerGuid, out previousMarkerGuid))
                {
                    previousMarkerGuid = sqlRaceMarker.MarkerGuid;
                }

                // We are currently using the analysis Marker type for our markers underneath, with level of care controlling the behaviours for Atlas.
                var newMarker = new Marker
                {
                    Description = sqlRaceMarker.Description,
                    EndTimestamp = sqlRaceMarker.EndTimestamp,
                    Label = sqlRaceMarker.Label,
                    MarkerGuid = sqlRaceMarker.MarkerGuid,
                    PreviousMarkerGuid = previousMarkerGuid,
                    MarkerType = sqlRaceMarker.MarkerType,
                    StartTimestamp = sqlRaceMarker.StartTimestamp,
                    IsTransient = sqlRaceMarker.IsTransient
                };

                // Each domain marker property is copied field by field into a platform
                // MarkerProperty.
                sqlRaceMarker.Properties.ForEach(s => newMarker.AddProperty(new MarkerProperty
                {
                    Description = s.Description,
                    Format = s.Format,
                    Label = s.Label,
                    Name = s.Name,
                    Unit = s.Unit,
                    Value = s.Value
                }));

                markers.Add(newMarker);
            }

            // Due to the fact we can't tell from AILDB if session has ended, and there are some failures to call session disposed event when RTA not used,
            // ensure that last lap trigger recieves an end time when the session is closed.
            var lastLap = markers.LastOrDefault(m => m.MarkerType == "lapTrigger");
            if (this.session.State == MESL.SqlRace.Domain.SessionState.Closed && lastLap != null)
            {
                // The compound assignment sets the end time only when it is null, so an existing
                // end time is kept.
                lastLap.EndTimestamp ??= this.session.EndTime;
            }

            lock (this.markerLock)
            {
                // The whole marker list is swapped in one assignment, so readers never see a
                // half-built list.
                this.Markers = markers.ToImmutableList();
            }
        }

        /// <summary>
        /// Rebuilds Laps from the session's lap collection, flagging the fastest lap, and always
        /// finishes by re-syncing markers outside lapLock.
        /// </summary>
        private void SyncLaps()
        {
            lock (this.lapLock)
            {
                using (this.metrics.GetMetricTimer(MetricDefinitions.SessionAdapterLapSync))
                {
                    var count = this.session.LapCollection.Count;
                    if (count > 0)
                    {
                        // A list of count nulls so laps can be written by index.
                        var laps = new List<ILapAdapter>(new ILapAdapter[count]);
                        var fastestLap = this.session.LapCollection.FastestLap;
                        var hasFastestLap = fastestLap != null;
                        // The fastest lap is matched by identifier string; with no fastest lap the
                        // empty identifier is never compared.
                        var fastestLapIdentifier = hasFastestLap ? fastestLap.GetIdentifier() : string.Empty;

                        var sessionLaps = this.session.LapCollection.ToList();

                        for (var index = 0; index < sessionLaps.Count; index++)
                        {
                            var laptAdapter = new LapAdapter(sessionLaps[index]);

                            if (hasFastestLap && fastestLapIdentifier.Equals(laptAdapter.Identifier))
                            {
                                laptAdapter.IsFastestLap = true;
                            }

                            laps[index] = laptAdapter;
                        }

                        // Entries left null when the copied list is shorter than the earlier Count
                        // are dropped before sorting.
                        laps.RemoveAll(x => x == null);
                        // Laps are ordered by StartTime, which
                        // UpdateLastLapEndTimeForRemoteSession relies on when it treats the final
                        // entry as the latest lap.
                        this.Laps = laps.OrderBy(l => l.StartTime).ToList();
                    }
                    else
                    {
                        // An empty lap collection gives an empty list, never null.
                        this.Laps = new List<ILapAdapter>();
                    }
                }
            }

            // Sync the markers every time we sync the laps, as they're mixed up when we do this
            this.SyncMarkers();
        }

        private void SyncParameterGroups()
        {
            lock (this.parameterGroupLock)
            {
                using (this.metrics.GetMetricTimer(MetricDefinitions.SessionAdapterParameterGroupSync))
                {
                    // Converts the session's application groups to the group tree first.
                    var parameterGroups = this.GenerateParameterGroups(this.session.ApplicationGroups);

                    // Create a 'Session Details' Application Group for session items if no group ID specified that
                    // contains all session items.
                    var sessionDetailsGroup = new ApplicationGroup("Session Details", "Session Details",
                        new List<string>());
                    // A one-element list so the synthetic group goes through the same generator;
                    // it has no sub-groups.
                    var fooGroup = new List<ApplicationGroup>() { sessionDetailsGroup };
                    var sessionDetailsParameters = this.GenerateParameterGroups(
                        fooGroup);

                    // The Session Details group always comes last, after the session's own groups.
                    this.ParameterGroups = parameterGroups.Concat(sessionDetailsParameters).ToList().AsReadOnly();
                }
            }
        }

        /// <summary>
        /// Chooses which session parameters to adapt, creates adapters for new identifiers,
        /// refreshes the ones already cached, then republishes Parameters and raises
        /// ParametersChanged on every call.
        /// </summary>
        private void SyncParameters(ICollection<string> parametersToLoad, bool invertLoadParametersCondition = false)
        {
            lock (this.parameterLock)
            {
                using (this.metrics.GetMetricTimer(MetricDefinitions.SessionAdapterParameterSync))
                {
                    IList<ParameterBase> parameters;
                    if (parametersToLoad != null)
                    {
                        if (invertLoadParametersCondition)
                        {
                            // Inverted mode loads the session parameters whose identifier is not
                            // in the list. Equal counts are taken to mean nothing remains, giving
                            // an empty selection.
                            parameters = this.session.Parameters.Count == parametersToLoad.Count
                                ? new List<ParameterBase>()
                                : this.session.Parameters.Except(parametersToLoad,  p => p.Identifier).ToList();
                        }
                        else if (parametersToLoad.Count == 0 && IsRemoteLiveSessionWithPreLoadedParameters())
                        {
                            // This is needed to avoid clearing the pre-loaded parameters that are not directly formed from SRX data, due to MATLABDATA-11816.
                            parameters = session.Parameters;
                        }
                        else
                        {
                            // Normal mode keeps only the listed identifiers; for example 100
                            // session parameters and a list of 3 identifiers present in the
                            // session yields 3. An empty list loads none.
                            parameters = parametersToLoad.Count > 0
                                ? this.session.Parameters.Intersect(parametersToLoad, p => p.Identifier).ToList()
                                : new List<ParameterBase>();
                        }
                    }
                    else
                    {
                        // A null list selects every session parameter.
                        parameters = this.session.Parameters;
                    }

                    var parametersCount = parameters.Count;
                    for (var i = 0; i < parametersCount; i++)
                    {
                        var parameter = parameters[i];
                        if (!this.parametersByIdentifier.TryGetValue(parameter.Identifier, out var adapter))
                        {
                            adapter = this.parameterAdapterFactory.CreateAdapter(parameter);
                            this.parametersByIdentifier[parameter.Identifier] = adapter;
                        }
                        else
                        {
                            // A cached adapter is kept and only asked to refresh its application
                            // groups and channels instead of being rebuilt.
                            adapter.RefreshApplicationGroups();
                            adapter.RefreshChannels();
                        }
                    }

                    // Finally, add session detail items
                    this.AddSessionDetailParameters();

                    // Adapters are only added or refreshed here, never removed, so Parameters
                    // lists every adapter built so far, session details included.
                    this.Parameters = this.parametersByIdentifier.Values.ToList();
                }
            }

            // Raised outside parameterLock after the new list is in place.
            this.ParametersChanged?.Invoke(this, new IdentifierEventArgs<SessionIdentifier>(this.InstanceIdentifier));
        }

        private void AddSessionDetailParameters()
        {
            // The detail conversions are rebuilt first so each synthetic parameter's conversion
            // name below has a matching entry.
            this.AddSessionDetailConversion();
            foreach (var it in this.session.Items)
            {
                var channelName = it.Name.Replace(' ', '_');
                // The synthetic parameter uses the item's name for its identifier and names, the
                // underscored name as its conversion, "Session Details" as its group and "%s" as
                // format, matching the conversion and group built elsewhere.
                IParameterAdapter adapter = new ParameterAdapter(new Parameter(it.Name, it.Name, it.Name, 0, 0, 0, 0, 0,
                    0, 0, channelName, new List<string>() { "Session Details" }, new List<uint>(), "Session Details",
                    "%s"));
                // Keyed by the item name with spaces kept, so each sync overwrites the previous
                // synthetic adapter for that item.
                this.parametersByIdentifier[it.Name] = adapter;
            }
        }

        private void UnregisterEventHandlers()
        {
            this.session.ParametersAdded -= this.HandleParameterAdded;
            this.session.EventDefinitionsAdded -= this.HandleEventDefinitionsAdded;
            this.session.EventDataAdded -= this.HandleEventDataAdded;
            this.session.ApplicationGroupsAdded -= this.SessionOnApplicationGroupsAdded;
            this.session.ConversionsAdded -= this.SessionOnConversionsAdded;
            this.session.NewFastestLap -= this.HandleNewFastestLap;
            this.session.NewDataArrived -= this.HandleNewDataArrived;
            this.session.FunctionParametersAdded -= this.HandleFunctionParametersAdded;
            this.session.FunctionParametersRemoved -= this.HandleFunctionParametersRemoved;
            this.session.RdaEventDefinitionsChanged -= this.HandleRdaEventDefinitionsChanged;
            this.session.RdaParametersChanged -= this.HandleRdaParametersChanged;
            this.session.LapStarted -= this.HandleLapChanged;
            this.session.LapCompleted -= this.HandleLapChanged;
            this.session.MarkerAdded -= this.HandleMarkerAdded;
            this.session.SessionStatusChangedEventOccurred -= this.HandleSessionStatusChangedEventOccurred;
            this.session.SessionDetailChangedEventOccurred -= this.HandleSessionDetailChangedEventOccurred;
            this.session.SessionNotAvailableEventOccurred -= this.HandleSessionNotAvailableOccurred;
            this.session.ErrorDefinitionsAdded -= this.HandleErrorDefinitionsAdded;
            this.session.ErrorDataAdded -= this.HandleErrorDataAdded;
            this.session.OnAddChannelDataError -= this.HandleSessionOnAddChannelDataError;

            this.logger.Trace("Session Adapter {0}: Unregistered events", this.InstanceIdentifier);
        }

        /// <summary>
        ///  Return last lap event to update the end time of latest lap when the session has been remotely synced.
        /// </summary>
        private void UpdateLastLapEndTimeForRemoteSession()
        {
            // Declared outside the lock so the event below can be raised after the lock is
            // released.
            MESL.SqlRace.Domain.Lap lastLap;
            lock (this.lapLock)
            {
                // Only remote sessions update the last lap this way.
                if (!session.IsRemote)
                {
                    return;
                }

                if (Laps.Count == 0)
                {
                    return;
                }

                var previousLastLapIndex = Laps.Count - 1;
                var previousLastLap = Laps[previousLastLapIndex];
                // Nothing changes when the last lap already ends at the session end time; for
                // example an end of 500 against a session end of 620 goes on to rebuild the lap
                // ending at 620.
                if (previousLastLap.EndTime == EndTime)
                {
                    return;
                }

                //update with new lap
                lastLap = new MESL.SqlRace.Domain.Lap(previousLastLap.StartTime, previousLastLap.Number,
                    previousLastLap.TriggerSource, previousLastLap.Name, previousLastLap.IsFastestLap)
                {
                    EndTime = this.session.EndTime
                };

                // Copies the current list and replaces only the last entry, so other readers keep
                // the old snapshot.
                var adaptedList = new List<ILapAdapter>(Laps)
                {
                    [previousLastLapIndex] = new LapAdapter(lastLap)
                };
                // Re-sorted by StartTime to keep the ordering SyncLaps establishes.
                Laps = adaptedList.OrderBy(l => l.StartTime).ToList();
            }

            // Raised outside lapLock with a new adapter around the updated lap.
            this.LapChanged?.Invoke(this, new ObjectEventArgs<ILapAdapter>(new LapAdapter(lastLap)));
        }
    }
}
