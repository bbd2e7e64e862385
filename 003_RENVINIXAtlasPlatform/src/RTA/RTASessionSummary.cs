/*
 * Wraps one RTA session as a session summary. At construction it copies the session's identity,
 * derived key, details, timestamps, state and laps. It then listens on the signal bus for
 * identifier changes to the same key, and Dispose ends that subscription. Property reads and
 * writes go through a private lock, and changes can raise the removed and refreshed events. Start
 * and end times, laps and the identifier can be updated after construction.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Signals;
using SELNEVO.Core;
using SELNEVO.RTA.Model;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Disposables;
using SessionState = RENVINIX.Atlas.Api.Data.Sessions.SessionState;

namespace RENVINIX.Atlas.Platform.RTA
{
    internal sealed class RTASessionSummary : IServiceSessionSummary, IDisposable
    {
        /// <summary>
        /// Starts as a copy of the session's details, so later edits here do not touch the RTA
        /// session.
        /// </summary>
        private readonly Dictionary<string, object> properties;
        private readonly ISignalBus signalBus;
        private readonly CompositeDisposable disposables = new();
        private bool disposed;
        /// <summary>
        /// Volatile, because the signal-bus handler can replace the identifier while other threads
        /// read it.
        /// </summary>
        private volatile string identifier;
        private readonly object propertiesLock;

        public RTASessionSummary(Uri serviceUri, Session session, ISignalBus signalBus)
        {
            if (serviceUri == null)
            {
                throw new ArgumentNullException(nameof(serviceUri));
            }
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }
            ServiceUri = serviceUri;
            Identity = session.Identity;
            // The key is derived from the identity, so it matches the key that identifier-change
            // signals carry for this session.
            Key = session.GenerateSessionKey();
            this.signalBus = signalBus ?? throw new ArgumentNullException(nameof(signalBus));
            // The subscription is added to disposables, so Dispose ends it.
            SubscribeToSignals();
            identifier = session.Identifier;
            properties = session.Details.ToDictionary(kv => kv.Key, kv => kv.Value);
            SessionType = session.Type;
            TimeOfRecording = session.Timestamp.DateTime;
            State = session.GetAtlasSessionState();
            Laps = session.Markers.ToLaps(Key);
            AssociateKeys = ImmutableList<SessionKey>.Empty;
            ExtendedAssociates = ImmutableList<IExtendedAssociateDetail>.Empty;
            // Ticks are 100-nanosecond units, so multiplying by 100 gives nanoseconds. For
            // example, 10 ticks become 1000. A missing timestamp becomes 0.
            StartTime = session.StartTimestamp.HasValue ? session.StartTimestamp.GetValueOrDefault().Ticks * 100 : 0L;
            EndTime = session.EndTimestamp.HasValue ? session.EndTimestamp.GetValueOrDefault().Ticks * 100 : 0L;
            FileSessionPath = null;
            Group = session.Group;
            Version = session.Version;
            Children = session.Children;
            Alternates = session.Alternates;
            propertiesLock = new object();
        }

        public IEnumerable<string> Alternates { get; set; }
        public IReadOnlyList<SessionKey> AssociateKeys { get; }
        public IEnumerable<string> Children { get; set; }
        /// <summary>
        /// Fixed values. This summary does not point at a stored connection or a recorder version.
        /// </summary>
        public string ConnectionString => "Transient:0";
        public long EndTime { get; private set; }
        public IReadOnlyList<IExtendedAssociateDetail> ExtendedAssociates { get; }
        public string FileSessionPath { get; set; }
        public string Group { get; set; }
        public bool HasAlternates => this.Alternates.Any();
        public bool HasAssociates => this.Children.Any();
        public string Identifier { get => identifier; set => identifier = value; }
        public string Identity { get; }
        public SessionKey Key { get; }
        public IReadOnlyList<ILap> Laps { get; private set; }
        public IDictionary<string, object> Properties => properties;
        public long Score { get; set; }
        public event EventHandler<string> SessionSummaryItemRemoved;
        public event EventHandler SessionSummaryRefreshed;
        public Uri ServiceUri { get; }
        public string SessionType { get; set; }
        public long StartTime { get; private set; }
        public SessionState State { get; set; }
        public DateTime TimeOfRecording { get; }
        public string Version { get; set; }
        public string VersionUsedToRecord => "1.0";

        /// <summary>
        /// The disposed flag turns repeated calls into no-ops.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
            {
                return;
            }

            disposed = true;
            this.disposables.Dispose();
        }

        /// <summary>
        /// Unlike RemoveProperty, this raises the refresh event while still holding the lock, so
        /// refresh handlers run inside it.
        /// </summary>
        public void AddOrUpdateProperty(string propertyName, object value, bool invokeRefreshEvent = true)
        {
            lock (propertiesLock)
            {
                properties[propertyName] = value;
                if (invokeRefreshEvent)
                {
                    this.InvokeRefresh();
                }
            }
        }

        public TValue GetValue<TValue>(string propertyName)
        {
            lock (propertiesLock)
            {
                // A stored value of a different type, a missing key and a null value all give
                // default(TValue).
                if (this.Properties.TryGetValue(propertyName, out var value) && value is TValue tValue)
                {
                    return tValue;
                }
            }
            return default;
        }

        public void InvokeRefresh()
        {
            this.SessionSummaryRefreshed?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Replaces the whole property set with the other summary's properties. No event is raised.
        /// </summary>
        public void RefreshProperties(ISessionSummary sessionSummary)
        {
            lock (propertiesLock)
            {
                this.Properties.Clear();
                foreach (var item in sessionSummary.Properties)
                {
                    this.Properties.Add(item);
                }
            }
        }

        /// <summary>
        /// Takes the properties lock for the change; the events are raised after it is released.
        /// </summary>
        public bool RemoveProperty(string propertyName, bool invokeRefreshEvent = true)
        {
            lock (propertiesLock)
            {
                if (!properties.ContainsKey(propertyName))
                {
                    return false;
                }

                properties.Remove(propertyName);
            }
            if (invokeRefreshEvent)
            {
                this.SessionSummaryItemRemoved?.Invoke(this, propertyName);
                this.InvokeRefresh();
            }
            return true;
        }

        /// <summary>
        /// Reads the dictionary directly, without taking the properties lock.
        /// </summary>
        public bool TryGetValue(string key, out object value)
        {
            return properties.TryGetValue(key, out value);
        }

        /// <summary>
        /// Overwrites both times unconditionally. Laps are replaced only when a list is given, and
        /// a null argument keeps the current laps.
        /// </summary>
        public void UpdateLiveSessionDetails(long startTime, long endTime, IEnumerable<ILap> sessionSummaryLaps = null)
        {
            StartTime = startTime;
            EndTime = endTime;
            if (sessionSummaryLaps != null)
            {
                Laps = sessionSummaryLaps.ToList().AsReadOnly();
            }
        }

        private void HandleSessionIdentifierChanged(SessionIdentifierChanged payload)
        {
            // Every summary on the bus receives every identifier-change signal, so signals for
            // other keys are ignored.
            if (Key != payload.SessionKey)
            {
                return;
            }
            this.Identifier = payload.Identifer;
            this.SessionSummaryRefreshed?.Invoke(this, EventArgs.Empty);
        }
        private void SubscribeToSignals()
        {
            disposables.Add(this.signalBus.Subscribe<SessionIdentifierChanged>(HandleSessionIdentifierChanged));
        }

        /// <summary>
        /// Transient properties are not supported, so callers always get NotSupportedException.
        /// </summary>
        public void AddOrUpdateTransientProperty(string propertyName, object value)
        {
            throw new NotSupportedException();
        }
    }
}
