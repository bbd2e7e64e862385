// Working replacement for the session-data library: sessions, their configuration and row data.
namespace MESL.SqlRace.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MESL.SqlRace.Domain.Collections;
    using MESL.SqlRace.Domain.Constants;
    using MESL.SqlRace.Domain.Infrastructure.DataProviders;
    using MESL.SqlRace.Domain.Infrastructure.Enumerators;
    using MESL.SqlRace.Domain.Repositories;
    using MESL.SqlRace.Domain.Repositories.CAN;
    using SELNEVO.Core;

    public interface IClientSession : IDisposable
    {
        Session Session { get; }

        void Close();
    }

    internal sealed class ClientSession : IClientSession
    {
        private readonly SessionManager owner;

        public ClientSession(Session session, SessionManager owner)
        {
            this.Session = session;
            this.owner = owner;
        }

        public Session Session { get; }

        private bool closed;

        public void Close()
        {
            if (this.closed)
            {
                return;
            }

            this.closed = true;
            this.owner.Close(this);
        }

        public void Dispose()
        {
            this.Close();
        }
    }

    /// <summary>What every session has: identity, times, state, laps and the events about them.</summary>
    public abstract class SessionBase
    {
        private SessionState state;
        private string identifier;
        private long startTime;

        protected SessionBase(SessionKey key, string identifier, string connectionString, string sessionType, DateTime timeOfRecording)
        {
            this.Key = key;
            this.identifier = identifier;
            this.ConnectionString = connectionString;
            this.SessionType = sessionType;
            this.TimeOfRecording = timeOfRecording;
            this.startTime = long.MaxValue;
            this.EndTime = long.MinValue;
            var laps = new LapCollection();
            this.LapCollection = laps;
            laps.ItemAdded += lap =>
            {
                lap.SessionKey = this.Key;
                this.LapStarted?.Invoke(this, new LapEventArgs(this.Key, lap));
                this.OnLapAdded(lap);
            };
        }

        public event EventHandler<SessionEventArgs> ConfigurationProcessed;

        public event EventHandler<LapEventArgs> LapStarted;

        public event EventHandler<LapEventArgs> LapCompleted;

        public event EventHandler<SessionStartTimeChangedEventArgs> SessionStartTimeChanged;

        public event EventHandler<SessionStatusChangedEventArgs> SessionStatusChangedEventOccurred;

        public event EventHandler<SessionIdentifierChangedEventArgs> SessionIdentifierChangedEventOccurred;

        public event EventHandler TelemetryStarted;

        public SessionKey Key { get; }

        public string ConnectionString { get; internal set; }

        public string SessionType { get; }

        public DateTime TimeOfRecording { get; internal set; }

        public ILapCollection LapCollection { get; }

        public ILapCollection Laps => this.LapCollection;

        public string Identifier
        {
            get => this.identifier;
            set
            {
                if (this.identifier == value)
                {
                    return;
                }

                this.identifier = value;
                this.SessionIdentifierChangedEventOccurred?.Invoke(this, new SessionIdentifierChangedEventArgs(this.Key, value));
            }
        }

        public SessionState State
        {
            get => this.state;
            internal set
            {
                if (this.state == value)
                {
                    return;
                }

                this.state = value;
                this.SessionStatusChangedEventOccurred?.Invoke(this, new SessionStatusChangedEventArgs(this.Key, value));
            }
        }

        /// <summary>First timestamp of the session; long.MaxValue while it has no data.</summary>
        public long StartTime
        {
            get => this.startTime;
            internal set
            {
                if (this.startTime == value)
                {
                    return;
                }

                this.startTime = value;
                this.SessionStartTimeChanged?.Invoke(this, new SessionStartTimeChangedEventArgs(this.Key, value));
            }
        }

        /// <summary>Last timestamp of the session; long.MinValue while it has no data.</summary>
        public long EndTime { get; internal set; }

        protected virtual void OnLapAdded(Lap lap)
        {
        }

        protected void RaiseLapCompleted(Lap lap) => this.LapCompleted?.Invoke(this, new LapEventArgs(this.Key, lap));

        protected void RaiseConfigurationProcessed() =>
            this.ConfigurationProcessed?.Invoke(this, new SessionEventArgs(SessionEventType.ConfigurationProcessed, this.Key));

        protected void RaiseTelemetryStarted() => this.TelemetryStarted?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Events of a session: each added event raises <see cref="Session.EventDataAdded"/>.</summary>
    public class EventCollection : ItemCollection<Event>
    {
        internal Session Session { get; set; }

        public void AddEventData(int eventDefinitionId, string groupName, long timestamp, IList<double> rawData, bool isEditable, string statusText)
        {
            this.Add(new Event(eventDefinitionId, groupName, timestamp, rawData, this.Session?.ConvertEventData(eventDefinitionId, rawData) ?? rawData, isEditable, statusText));
        }

        public IEnumerable<Event> GetEventData(long startTime, long endTime) =>
            this.Where(e => e.TimeStamp >= startTime && e.TimeStamp <= endTime).OrderBy(e => e.TimeStamp);
    }

    public class ErrorCollection : ItemCollection<ErrorData>
    {
        public IEnumerable<ErrorData> GetErrorData(long startTime, long endTime) =>
            this.Where(e => e.FirstOccurrenceTimestamp >= startTime && e.FirstOccurrenceTimestamp <= endTime);
    }

    /// <summary>
    /// A session: configuration (groups, conversions, parameters, channels, event and error
    /// definitions), row data per channel, laps, events, errors, markers and items. Stored through
    /// its <see cref="SessionStore"/> when the store is a file or database, kept in memory otherwise.
    /// </summary>
    public class Session : SessionBase
    {
        private readonly object configurationLock = new object();
        private readonly Dictionary<uint, Channel> channels = new Dictionary<uint, Channel>();
        private readonly Dictionary<uint, ChannelData> channelData = new Dictionary<uint, ChannelData>();
        private readonly List<ParameterBase> parameters = new List<ParameterBase>();
        private readonly List<ConversionBase> conversions = new List<ConversionBase>();
        private readonly List<ApplicationGroup> applicationGroups = new List<ApplicationGroup>();
        private readonly List<ParameterGroup> parameterGroups = new List<ParameterGroup>();
        private readonly List<EventDefinition> eventDefinitions = new List<EventDefinition>();
        private readonly List<ErrorDefinition> errorDefinitions = new List<ErrorDefinition>();
        private readonly List<Constant> constants = new List<Constant>();
        private readonly List<SessionKey> associates = new List<SessionKey>();
        private readonly List<SessionKey> loadedAssociates = new List<SessionKey>();
        private readonly List<ExtendedAssociate> extendedAssociates = new List<ExtendedAssociate>();
        private readonly HashSet<uint> transientChannels = new HashSet<uint>();
        private bool telemetryStarted;

        internal Session(SessionKey key, string identifier, string connectionString, string sessionType, DateTime timeOfRecording)
            : base(key, identifier, connectionString, sessionType, timeOfRecording)
        {
            this.EpochDate = timeOfRecording.Date;
            this.Events.Session = this;
            this.Items.ItemAdded += item => this.SessionDetailChangedEventOccurred?.Invoke(this, new SessionDetailChangedEventArgs(this.Key, new KeyValuePair<string, object>(item.Name, item.Value)));
            this.Events.ItemAdded += e => this.EventDataAdded?.Invoke(this, new ItemEventArgs(e));
            this.Markers.ItemAdded += m => this.MarkerAdded?.Invoke(this, new ItemEventArgs(m));
            this.Errors.ItemAdded += e => this.ErrorDataAdded?.Invoke(this, new ItemErrorArgs(new List<ErrorData> { e }));
        }

        public event EventHandler<SessionEventArgs> ConversionsAdded;

        public event EventHandler<SessionEventArgs> EventDefinitionsAdded;

        public event EventHandler<SessionEventArgs> ParametersAdded;

        public event EventHandler<SessionEventArgs> FunctionParametersAdded;

        public event EventHandler<SessionEventArgs> FunctionParametersRemoved;

        public event EventHandler<SessionEventArgs> ApplicationGroupsAdded;

        public event EventHandler<SessionEventArgs> ErrorDefinitionsAdded;

        public event EventHandler<SessionEventArgs> NewDataArrived;

        public event EventHandler<ItemEventArgs> EventDataAdded;

        public event EventHandler<ItemEventArgs> MarkerAdded;

        public event EventHandler<ItemErrorArgs> ErrorDataAdded;

        public event EventHandler<LapEventArgs> NewFastestLap;

        public event EventHandler RdaEventDefinitionsChanged;

        public event EventHandler RdaParametersChanged;

        public event EventHandler<SessionDetailChangedEventArgs> SessionDetailChangedEventOccurred;

        public event EventHandler<SessionNotAvailableEventArgs> SessionNotAvailableEventOccurred;

        public event EventHandler<AddChannelDataErrorEventArgs> OnAddChannelDataError;

        public DateTime EpochDate { get; internal set; }

        public bool IsRemote => false;

        public uint TeamId { get; internal set; }

        public ItemCollection<SessionDataItem> Items { get; } = new ItemCollection<SessionDataItem>();

        public EventCollection Events { get; } = new EventCollection();

        public ErrorCollection Errors { get; } = new ErrorCollection();

        public ItemCollection<Marker> Markers { get; } = new ItemCollection<Marker>();

        public CanDataRepository CanData { get; } = new CanDataRepository();

        /// <summary>The markers followed by one "lapTrigger" marker per lap, whose guid stays the same for the lap.</summary>
        public IEnumerable<Marker> MarkersAndLaps =>
            this.Markers.Concat(this.LapCollection.Select(lap => new Marker(lap.StartTime, lap.EndTime, lap.Name, MarkerTypes.LapTrigger, lap.Name, new List<MarkerProperty>
            {
                new MarkerProperty { Name = "lapId", Value = lap.LapId.ToString() },
                new MarkerProperty { Name = "lapNumber", Value = lap.Number.ToString() },
                new MarkerProperty { Name = "triggerSource", Value = lap.TriggerSource.ToString() },
                new MarkerProperty { Name = "countForFastest", Value = lap.CountForFastestLap.ToString() }
            })
            {
                MarkerGuid = new Guid(lap.LapId, 0, 0, this.Key.ToByteArray().Take(8).ToArray())
            }));

        public IList<ParameterBase> Parameters => this.Locked(() => this.parameters.ToList());

        public IList<ConversionBase> Conversions => this.Locked(() => this.conversions.ToList());

        public IList<ApplicationGroup> ApplicationGroups => this.Locked(() => this.applicationGroups.ToList());

        public IList<ParameterGroup> ParameterGroups => this.Locked(() => this.parameterGroups.ToList());

        public IList<EventDefinition> EventDefinitions => this.Locked(() => this.eventDefinitions.ToList());

        public IList<ErrorDefinition> ErrorDefinitions => this.Locked(() => this.errorDefinitions.ToList());

        public IList<Channel> Channels => this.Locked(() => this.channels.Values.ToList());

        public IList<Constant> Constants => this.Locked(() => this.constants.ToList());

        public IEnumerable<SessionKey> Associates => this.Locked(() => this.associates.ToList());

        public IList<ExtendedAssociate> ExtendedAssociates => this.Locked(() => this.extendedAssociates.ToList());

        internal SessionStore Store { get; set; }

        /// <summary>An event's converted values: its raw values through its definition's conversions, one value per conversion.</summary>
        internal IList<double> ConvertEventData(int eventDefinitionId, IList<double> rawData)
        {
            var names = this.EventDefinitions.FirstOrDefault(d => d.EventDefinitionId == eventDefinitionId)?.ConversionFunctionNames ?? new List<string>();
            var conversions = this.Conversions;
            return (rawData ?? new List<double>()).Take(names.Count).Select((value, i) => conversions.FirstOrDefault(c => c.Name == names[i])?.Convert(value) ?? value).ToList();
        }

        internal bool IsConfigurationLoaded { get; set; } = true;

        public IEnumerable<SessionKey> GetLoadedAssociates() => this.Locked(() => this.loadedAssociates.ToList());

        public ConfigurationSet CreateConfiguration() => new ConfigurationSet(this, false);

        public ConfigurationSet CreateTransientConfiguration() => new ConfigurationSet(this, true);

        public ParameterBase GetParameterOrDefault(string identifier) =>
            this.Locked(() => this.parameters.FirstOrDefault(p => p.Identifier == identifier));

        public Channel GetChannel(uint channelId) => this.Locked(() => this.channels.TryGetValue(channelId, out var c) ? c : null);

        public ConversionBase GetConversion(string name) => this.Locked(() => this.conversions.FirstOrDefault(c => c.Name == name));

        public IEnumerable<Event> GetEventData(long startTime, long endTime) => this.Events.GetEventData(startTime, endTime);

        public void RecalculateParameters()
        {
            foreach (var parameter in this.Parameters.Where(p => p.CanRecalculate))
            {
                parameter.Recalculate();
            }
        }

        public void LoadConfiguration()
        {
            if (this.IsConfigurationLoaded)
            {
                return;
            }

            this.Store?.LoadContent(this);
            this.IsConfigurationLoaded = true;
            Functions.FunctionManagerFactory.Current.PublishAll(this);
        }

        /// <summary>Adds one row: for each channel, its sample is read from <paramref name="data"/> in order.</summary>
        public void AddRowData(long timestamp, IList<uint> channelIds, byte[] data, bool isBigEndian = false)
        {
            var offset = 0;
            foreach (var channelId in channelIds)
            {
                var channel = this.GetChannel(channelId);
                if (channel == null || offset + channel.SampleSize > data.Length)
                {
                    this.OnAddChannelDataError?.Invoke(this, new AddChannelDataErrorEventArgs(this.Key, channelId, channel?.DataSource ?? ChannelDataSourceType.RowData,
                        channel == null ? "The channel is not in the session configuration." : "The row holds fewer bytes than the channel data type needs."));
                    return;
                }

                var value = channel.Decode(data, offset);
                offset += channel.SampleSize;
                this.AddChannelSample(channelId, timestamp, value, !this.IsTransientChannel(channelId));
            }

            this.ExtendTimeRange(timestamp);
            if (!this.telemetryStarted)
            {
                this.telemetryStarted = true;
                this.RaiseTelemetryStarted();
            }

            var parameters = channelIds.SelectMany(this.ParametersOnChannel).Select(p => p.Identifier).Distinct().ToList();
            if (parameters.Count > 0)
            {
                this.NewDataArrived?.Invoke(this, new SessionEventArgs(SessionEventType.NewDataArrived, this.Key, null,
                    parameters.ToDictionary(id => id, id => (object)timestamp)));
            }
        }

        public void ResetRowData(uint channelId)
        {
            this.GetChannelData(channelId).Clear();
            this.Store?.DeleteSamples(this, channelId);
            foreach (var parameter in this.ParametersOnChannel(channelId))
            {
                parameter.OnUnderlyingDataSourceChanged();
            }
        }

        /// <summary>Ends the session: its state becomes historical and its content is written to its store.</summary>
        public void EndData()
        {
            var lastLap = this.LapCollection.OrderBy(l => l.StartTime).LastOrDefault();
            if (lastLap != null && !lastLap.EndTime.HasValue && this.EndTime != long.MinValue)
            {
                lastLap.EndTime = this.EndTime;
                this.RaiseLapCompleted(lastLap);
            }

            this.Store?.SaveContent(this);
            this.State = SessionState.Historical;
            this.Store?.SaveHeader(this);
        }

        public ChannelData GetChannelData(uint channelId)
        {
            lock (this.configurationLock)
            {
                if (!this.channelData.TryGetValue(channelId, out var data))
                {
                    data = new ChannelData();
                    this.channelData[channelId] = data;
                }

                return data;
            }
        }

        internal bool IsTransientChannel(uint channelId) => this.Locked(() => this.transientChannels.Contains(channelId));

        internal IEnumerable<uint> ChannelIdsWithData => this.Locked(() => this.channelData.Keys.ToList());

        internal IEnumerable<ParameterBase> ParametersOnChannel(uint channelId) =>
            this.Parameters.OfType<ChannelBasedParameter>().Where(p => p.ChannelIds.Contains(channelId));

        internal void AddChannelSample(uint channelId, long timestamp, double value, bool persist)
        {
            this.GetChannelData(channelId).Add(timestamp, value);
            if (persist)
            {
                this.Store?.QueueSample(this, channelId, timestamp, value);
            }
        }

        internal void ExtendTimeRange(long timestamp)
        {
            if (timestamp < this.StartTime)
            {
                this.StartTime = timestamp;
            }

            if (timestamp > this.EndTime)
            {
                this.EndTime = timestamp;
            }
        }

        internal void AddAssociate(SessionKey key, bool loaded)
        {
            lock (this.configurationLock)
            {
                if (!this.associates.Contains(key))
                {
                    this.associates.Add(key);
                }

                if (loaded && !this.loadedAssociates.Contains(key))
                {
                    this.loadedAssociates.Add(key);
                }
            }
        }

        internal void AddExtendedAssociate(ExtendedAssociate associate)
        {
            lock (this.configurationLock)
            {
                this.extendedAssociates.Add(associate);
            }
        }

        internal void AddConstant(Constant constant)
        {
            lock (this.configurationLock)
            {
                this.constants.RemoveAll(c => c.Name == constant.Name);
                this.constants.Add(constant);
            }
        }

        /// <summary>Merges a committed configuration into the session and raises the matching events.</summary>
        internal void Apply(ConfigurationSet set, bool raiseEvents)
        {
            lock (this.configurationLock)
            {
                foreach (var group in set.ParameterGroups.Where(g => this.parameterGroups.All(e => e.Identifier != g.Identifier)))
                {
                    this.parameterGroups.Add(group);
                }

                foreach (var conversion in set.Conversions)
                {
                    this.conversions.RemoveAll(c => c.Name == conversion.Name);
                    this.conversions.Add(conversion);
                }

                foreach (var channel in set.Channels)
                {
                    this.channels[channel.Id] = channel;
                    if (set.IsTransient)
                    {
                        this.transientChannels.Add(channel.Id);
                    }
                }

                foreach (var parameter in set.Parameters)
                {
                    parameter.Session = this;
                    this.parameters.RemoveAll(p => p.Identifier == parameter.Identifier);
                    this.parameters.Add(parameter);
                }

                foreach (var definition in set.EventDefinitions)
                {
                    this.eventDefinitions.RemoveAll(e => e.EventDefinitionId == definition.EventDefinitionId);
                    this.eventDefinitions.Add(definition);
                }

                foreach (var definition in set.ErrorDefinitions)
                {
                    this.errorDefinitions.RemoveAll(e => e.ErrorDefinitionName == definition.ErrorDefinitionName);
                    this.errorDefinitions.Add(definition);
                }

                foreach (var group in set.ApplicationGroups)
                {
                    this.applicationGroups.RemoveAll(a => a.Identifier == group.Identifier);
                    this.applicationGroups.Add(group);
                }

                foreach (var group in this.applicationGroups)
                {
                    group.SubGroups.Clear();
                    foreach (var id in group.ParameterGroupIdentifiers)
                    {
                        var parameterGroup = this.parameterGroups.FirstOrDefault(g => g.Identifier == id);
                        if (parameterGroup != null)
                        {
                            group.SubGroups.Add(parameterGroup);
                        }
                    }
                }
            }

            if (!raiseEvents)
            {
                return;
            }

            if (set.Conversions.Count > 0)
            {
                this.ConversionsAdded?.Invoke(this, new SessionEventArgs(SessionEventType.ConfigurationProcessed, this.Key));
            }

            if (set.ApplicationGroups.Count > 0 || set.ParameterGroups.Count > 0)
            {
                this.ApplicationGroupsAdded?.Invoke(this, new SessionEventArgs(SessionEventType.ConfigurationProcessed, this.Key));
            }

            var functionParameters = set.Parameters.Where(p => p.ParameterType == ParameterType.Function).ToList();
            if (functionParameters.Count > 0)
            {
                this.FunctionParametersAdded?.Invoke(this, new SessionEventArgs(SessionEventType.ConfigurationProcessed, this.Key, null,
                    functionParameters.GroupBy(p => p.Identifier).ToDictionary(g => g.Key, g => (object)g.Last())));
            }

            var otherParameters = set.Parameters.Except(functionParameters).ToList();
            if (otherParameters.Count > 0)
            {
                this.ParametersAdded?.Invoke(this, new SessionEventArgs(SessionEventType.ConfigurationProcessed, this.Key, null,
                    otherParameters.GroupBy(p => p.Identifier).ToDictionary(g => g.Key, g => (object)g.Last())));
            }

            if (set.EventDefinitions.Count > 0)
            {
                this.EventDefinitionsAdded?.Invoke(this, new SessionEventArgs(SessionEventType.ConfigurationProcessed, this.Key));
            }

            if (set.ErrorDefinitions.Count > 0)
            {
                this.ErrorDefinitionsAdded?.Invoke(this, new SessionEventArgs(SessionEventType.ConfigurationProcessed, this.Key));
            }

            this.RaiseConfigurationProcessed();
            SessionManager.Raise(this, new SessionEventArgs(SessionEventType.ConfigurationProcessed, this.Key));
        }

        internal void RemoveFunctionParameters(IEnumerable<string> identifiers)
        {
            var removed = new List<string>();
            lock (this.configurationLock)
            {
                foreach (var identifier in identifiers)
                {
                    if (this.parameters.RemoveAll(p => p.Identifier == identifier) > 0)
                    {
                        removed.Add(identifier);
                    }
                }
            }

            if (removed.Count > 0)
            {
                this.FunctionParametersRemoved?.Invoke(this, new SessionEventArgs(SessionEventType.ConfigurationProcessed, this.Key, null,
                    removed.ToDictionary(r => r, r => (object)r)));
            }
        }

        internal void RaiseNotAvailable() => this.SessionNotAvailableEventOccurred?.Invoke(this, new SessionNotAvailableEventArgs(this.Key));

        internal void SetState(SessionState newState) => this.State = newState;

        protected override void OnLapAdded(Lap lap)
        {
            this.Store?.SaveLaps(this);
            var fastest = this.LapCollection.FastestLap;
            if (fastest != null && ReferenceEquals(fastest, this.LapCollection.Where(l => l.EndTime.HasValue).OrderBy(l => l.StartTime).LastOrDefault()))
            {
                this.NewFastestLap?.Invoke(this, new LapEventArgs(this.Key, fastest));
            }

            var previous = this.LapCollection.Where(l => l.StartTime < lap.StartTime).OrderBy(l => l.StartTime).LastOrDefault();
            if (previous != null)
            {
                this.RaiseLapCompleted(previous);
            }
        }

        private T Locked<T>(Func<T> read)
        {
            lock (this.configurationLock)
            {
                return read();
            }
        }
    }

    /// <summary>A batch of configuration built by the caller and merged into its session on <see cref="Commit"/>.</summary>
    public class ConfigurationSet
    {
        private readonly Session session;

        internal ConfigurationSet(Session session, bool isTransient)
        {
            this.session = session;
            this.IsTransient = isTransient;
        }

        public bool IsTransient { get; }

        internal List<ParameterGroup> ParameterGroups { get; } = new List<ParameterGroup>();

        internal List<ApplicationGroup> ApplicationGroups { get; } = new List<ApplicationGroup>();

        internal List<ConversionBase> Conversions { get; } = new List<ConversionBase>();

        internal List<ParameterBase> Parameters { get; } = new List<ParameterBase>();

        internal List<Channel> Channels { get; } = new List<Channel>();

        internal List<EventDefinition> EventDefinitions { get; } = new List<EventDefinition>();

        internal List<ErrorDefinition> ErrorDefinitions { get; } = new List<ErrorDefinition>();

        public void AddGroup(ApplicationGroup applicationGroup) => this.ApplicationGroups.Add(applicationGroup);

        public void AddParameterGroup(ParameterGroup parameterGroup) => this.ParameterGroups.Add(parameterGroup);

        public void AddParameterGroups(IEnumerable<ParameterGroup> parameterGroups) => this.ParameterGroups.AddRange(parameterGroups);

        public void AddConversion(ConversionBase conversion) => this.Conversions.Add(conversion);

        public void AddConversions(IEnumerable<ConversionBase> conversions) => this.Conversions.AddRange(conversions);

        public void AddParameter(ParameterBase parameter) => this.Parameters.Add(parameter);

        public void AddChannel(Channel channel) => this.Channels.Add(channel);

        public void AddEventDefinitions(IEnumerable<EventDefinition> eventDefinitions) => this.EventDefinitions.AddRange(eventDefinitions);

        public void AddErrorDefinitions(IEnumerable<ErrorDefinition> errorDefinitions) => this.ErrorDefinitions.AddRange(errorDefinitions);

        /// <summary>Checks the set and merges it into the session; throws when a parameter names a channel or conversion that neither holds.</summary>
        public void Commit()
        {
            foreach (var parameter in this.Parameters.OfType<ChannelBasedParameter>())
            {
                foreach (var channelId in parameter.ChannelIds)
                {
                    if (this.Channels.All(c => c.Id != channelId) && this.session.GetChannel(channelId) == null)
                    {
                        throw new InvalidOperationException($"Parameter '{parameter.Identifier}' names channel {channelId}, which is not configured.");
                    }
                }

                if (!string.IsNullOrEmpty(parameter.ConversionFunctionName) &&
                    this.Conversions.All(c => c.Name != parameter.ConversionFunctionName) &&
                    this.session.GetConversion(parameter.ConversionFunctionName) == null)
                {
                    throw new InvalidOperationException($"Parameter '{parameter.Identifier}' names conversion '{parameter.ConversionFunctionName}', which is not configured.");
                }
            }

            this.session.Apply(this, true);
            if (!this.IsTransient)
            {
                this.session.Store?.SaveConfiguration(this.session);
            }
        }
    }
}

namespace MESL.SqlRace.Domain.Infrastructure.DataProviders
{
    using System.Collections.Generic;

    /// <summary>Timestamped samples of one channel, kept in time order.</summary>
    public sealed class ChannelData
    {
        private readonly List<long> timestamps = new List<long>();
        private readonly List<double> values = new List<double>();

        public int Count
        {
            get
            {
                lock (this.timestamps)
                {
                    return this.timestamps.Count;
                }
            }
        }

        public void Add(long timestamp, double value)
        {
            lock (this.timestamps)
            {
                var count = this.timestamps.Count;
                if (count == 0 || this.timestamps[count - 1] <= timestamp)
                {
                    this.timestamps.Add(timestamp);
                    this.values.Add(value);
                    return;
                }

                var index = this.UpperBound(timestamp);
                this.timestamps.Insert(index, timestamp);
                this.values.Insert(index, value);
            }
        }

        public void Clear()
        {
            lock (this.timestamps)
            {
                this.timestamps.Clear();
                this.values.Clear();
            }
        }

        /// <summary>A copy of the samples, for readers that work without holding the lock.</summary>
        public (long[] Timestamps, double[] Values) Snapshot()
        {
            lock (this.timestamps)
            {
                return (this.timestamps.ToArray(), this.values.ToArray());
            }
        }

        private int UpperBound(long timestamp)
        {
            int low = 0, high = this.timestamps.Count;
            while (low < high)
            {
                var mid = (low + high) / 2;
                if (this.timestamps[mid] <= timestamp)
                {
                    low = mid + 1;
                }
                else
                {
                    high = mid;
                }
            }

            return low;
        }
    }
}

namespace MESL.SqlRace.Domain.Repositories
{
    using System.Collections.Generic;
    using System.Linq;
    using MESL.SqlRace.Domain.Collections;
    using MESL.SqlRace.Domain.Infrastructure.Enumerators;
    using MESL.SqlRace.Domain.Repositories.CAN;

    /// <summary>The CAN bus messages of a session.</summary>
    public class CanDataRepository : ItemCollection<CanInstance>
    {
        public IEnumerable<CanInstance> GetCanData(ushort busId, long startTime, long endTime) =>
            this.Where(c => c.BusId == busId && c.Timestamp >= startTime && c.Timestamp <= endTime).OrderBy(c => c.Timestamp);

        public IEnumerable<CanInstance> GetCanDataSamples(ushort busId, long startTime, int count, StepDirection direction) =>
            direction == StepDirection.Forward
                ? this.Where(c => c.BusId == busId && c.Timestamp >= startTime).OrderBy(c => c.Timestamp).Take(count)
                : this.Where(c => c.BusId == busId && c.Timestamp <= startTime).OrderByDescending(c => c.Timestamp).Take(count);
    }
}
