/*
 * Holds the summary of one session: timing, identity, associates, laps and a property bag that
 * several threads can read and change. A summary built from an adapter copies the adapter's
 * fields, takes its Properties dictionary from it and pushes later property writes and removals
 * back to it. The other constructors start with an empty bag, no adapter and a subscription to
 * identifier-change signals on the bus. Properties set as transient are also kept locally and
 * survive RefreshProperties, which otherwise replaces the whole bag from another summary. Changes
 * are announced through SessionSummaryRefreshed and SessionSummaryItemRemoved.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Search;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;
using SELNEVO.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;

namespace RENVINIX.Atlas.Platform.Data.Sessions
{
    internal sealed class SessionSummary : ISessionSummary, IFilterable, IDisposable
    {
        /// <summary>
        /// Holds the signal-bus subscription so that Dispose can end it; it stays empty for
        /// adapter-built summaries.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private readonly ISessionSummaryAdapter sessionSummaryAdapter;
        private readonly ISignalBus signalBus;
        /// <summary>
        /// Entries set through AddOrUpdateTransientProperty. They are never sent to the adapter,
        /// and RefreshProperties puts them back after it clears the bag.
        /// </summary>
        private readonly Dictionary<string, object> transientProperties = new Dictionary<string, object>();
        private bool disposed;
        private string identifier;
        /// <summary>
        /// Guards Properties and transientProperties; TryGetValue reads under it too.
        /// </summary>
        private readonly object propertiesLock;
        private IReadOnlyList<ILap> laps;

        public SessionSummary(string identifier, ISignalBus signalBus)
        {
            this.signalBus = signalBus;
            this.Properties = new Dictionary<string, object>();
            this.Identifier = identifier;
            this.AssociateKeys = new List<SessionKey>();
            this.ExtendedAssociates = new List<IExtendedAssociateDetail>();
            this.SubscribeToSignals();
            this.propertiesLock = new object();
        }

        /// <summary>
        /// Copies the adapter's fields and keeps the adapter for later property writes. No signal
        /// subscription is made, so identifier changes on the bus do not reach this summary.
        /// </summary>
        public SessionSummary(ISessionSummaryAdapter sessionSummaryAdapter)
        {
            this.sessionSummaryAdapter = sessionSummaryAdapter;

            this.VersionUsedToRecord = sessionSummaryAdapter.VersionUsedToRecord;
            this.TimeOfRecording = sessionSummaryAdapter.TimeOfRecording;
            this.State = sessionSummaryAdapter.State;
            this.SessionType = sessionSummaryAdapter.SessionType;
            this.StartTime = sessionSummaryAdapter.StartTime;
            this.EndTime = sessionSummaryAdapter.EndTime;
            this.FileSessionPath = sessionSummaryAdapter.FileSessionPath;
            this.ConnectionString = sessionSummaryAdapter.GetConnectionString();
            // Properties must be set before Laps below, because the Laps setter writes LapCount
            // into this dictionary.
            this.Properties = sessionSummaryAdapter.Properties;
            this.Key = sessionSummaryAdapter.Key;
            this.Identifier = sessionSummaryAdapter.Identifier;
            // Without an identifier, the file name is taken from the path. For C:\data\run1.ssn
            // the last backslash is at index 7, so the identifier becomes run1.ssn; a path with no
            // backslash leaves the identifier as it was.
            if (string.IsNullOrEmpty(this.Identifier) && !string.IsNullOrEmpty(this.FileSessionPath))
            {
                var slashIndex = this.FileSessionPath.LastIndexOf(@"\", StringComparison.Ordinal);
                if (slashIndex >= 0)
                {
                    this.Identifier = this.FileSessionPath.Substring(slashIndex + 1, this.FileSessionPath.Length - slashIndex - 1);
                }
            }
            this.AssociateKeys = sessionSummaryAdapter.AssociateKeys;
            this.ExtendedAssociates = sessionSummaryAdapter.ExtendedAssociates;
            this.Laps = sessionSummaryAdapter.Laps;

            // Null associate lists from the adapter become empty lists, so HasAssociates can call
            // Any without a null check.
            if (this.AssociateKeys == null)
            {
                this.AssociateKeys = new List<SessionKey>();
            }

            if (this.ExtendedAssociates == null)
            {
                this.ExtendedAssociates = new List<IExtendedAssociateDetail>();
            }

            this.propertiesLock = new object();
        }

        public SessionSummary(SessionKey sessionKey, string identifier, ISignalBus signalBus)
            : this(identifier, signalBus)
        {
            this.Key = sessionKey;
        }

        public SessionSummary(IDashboardLiveSession liveSession, ISignalBus signalBus)
            : this(liveSession.Identifier, signalBus)
        {
            this.Key = new SessionKey(liveSession.Key);
            this.ConnectionString = liveSession.ConnectionString;
        }

        public event EventHandler<string> SessionSummaryItemRemoved;

        public event EventHandler SessionSummaryRefreshed;

        public IReadOnlyList<SessionKey> AssociateKeys { get; }

        public string ConnectionString { get; }

        public long EndTime { get; private set; }

        public IReadOnlyList<IExtendedAssociateDetail> ExtendedAssociates { get; }

        public string FileSessionPath { get; set; }

        /// <summary>
        /// Group and Version are always null and HasAlternates is always false for this type.
        /// </summary>
        public string Group => null;

        public bool HasAlternates => false;

        public bool HasAssociates => AssociateKeys.Any();

        public string Identifier
        {
            get => this.identifier;
            private set
            {
                if (this.identifier == value) return;
                this.identifier = value;
            }
        }

        public SessionKey Key { get; }

        public IReadOnlyList<ILap> Laps
        {
            get => this.laps;
            // Keeps LapCount in Properties in step with the list and writes 0 for null; for
            // example, five laps store 5.
            set
            {
                this.laps = value;
                this.Properties["LapCount"] = this.laps?.Count ?? 0;
            }
        }

        public IDictionary<string, object> Properties { get; }

        public long Score { get; set; }

        public string SessionType { get; set; }

        public long StartTime { get; private set; }

        public SessionState State { get; set; }

        public DateTime TimeOfRecording { get; }

        public string Version => null;

        public string VersionUsedToRecord { get; }

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// The local bag is changed under the lock. The adapter, if there is one, then gets the
        /// same value and the refresh event is raised, both outside the lock.
        /// </summary>
        public void AddOrUpdateProperty(string propertyName, object value, bool invokeRefreshEvent = true)
        {
            lock (this.propertiesLock)
            {
                if (this.Properties.ContainsKey(propertyName))
                {
                    this.Properties[propertyName] = value;
                }
                else
                {
                    this.Properties.Add(propertyName, value);
                }
            }

            this.sessionSummaryAdapter?.AddOrUpdateProperty(propertyName, value);

            if (invokeRefreshEvent)
            {
                this.InvokeRefresh();
            }
        }

        /// <summary>
        /// Writes to both the bag and transientProperties but not to the adapter, and raises no
        /// refresh event.
        /// </summary>
        public void AddOrUpdateTransientProperty(string propertyName, object value)
        {
            lock (this.propertiesLock)
            {
                if (this.Properties.ContainsKey(propertyName))
                {
                    this.Properties[propertyName] = value;
                }
                else
                {
                    this.Properties.Add(propertyName, value);
                }

                if (this.transientProperties.ContainsKey(propertyName))
                {
                    this.transientProperties[propertyName] = value;
                }
                else
                {
                    this.transientProperties.Add(propertyName, value);
                }
            }
        }

        /// <summary>
        /// Returns default when the key is missing or the stored value is not a TValue. A boxed int
        /// read as long gives 0, because the is check does no conversion.
        /// </summary>
        public TValue GetValue<TValue>(string propertyName)
        {
            lock (this.propertiesLock)
            {
                if (this.Properties.TryGetValue(propertyName, out var value) && value is TValue typedValue)
                {
                    return typedValue;
                }
            }

            return default;
        }

        public void InvokeRefresh()
        {
            this.SessionSummaryRefreshed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Replaces the bag with the other summary's entries, then re-adds transient entries whose
        /// keys the source lacks. A key present in both keeps the source value, and no event is
        /// raised.
        /// </summary>
        public void RefreshProperties(ISessionSummary sessionSummary)
        {
            lock (this.propertiesLock)
            {
                this.Properties.Clear();
                foreach (var i in sessionSummary.Properties)
                {
                    this.Properties.Add(i);
                }

                foreach (var i in this.transientProperties)
                {
                    if (!this.Properties.ContainsKey(i.Key))
                    {
                        this.Properties.Add(i);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false without changes when the key is absent or the adapter refuses the removal.
        /// On success the entry leaves both the bag and transientProperties, and the events fire
        /// after the lock is released.
        /// </summary>
        public bool RemoveProperty(string propertyName, bool invokeRefreshEvent = true)
        {
            lock (this.propertiesLock)
            {
                if (!this.Properties.ContainsKey(propertyName))
                {
                    return false;
                }

                if (this.sessionSummaryAdapter != null && (!this.sessionSummaryAdapter.RemoveValue(propertyName)))
                {
                    return false;
                }

                this.Properties.Remove(propertyName);

                if (this.transientProperties.ContainsKey(propertyName))
                {
                    this.transientProperties.Remove(propertyName);
                }
            }

            if (invokeRefreshEvent)
            {
                this.SessionSummaryItemRemoved?.Invoke(this, propertyName);
                this.InvokeRefresh();
            }

            return true;
        }

        public bool TryGetValue(string key, out object value)
        {
            lock (this.propertiesLock)
            {
                return this.Properties.TryGetValue(key, out value);
            }
        }

        /// <summary>
        /// Null laps keep the existing list. Otherwise the sequence is turned into a list, which
        /// also updates LapCount.
        /// </summary>
        public void UpdateLiveSessionDetails(long startTime, long endTime, IEnumerable<ILap> sessionSummaryLaps = null)
        {
            this.StartTime = startTime;
            this.EndTime = endTime;
            if (sessionSummaryLaps != null)
            {
                this.Laps = sessionSummaryLaps.ToList();
            }
        }

        /// <summary>
        /// Runs only once; later calls do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    this.disposables.Dispose();
                }

                disposed = true;
            }
        }

        /// <summary>
        /// Ignores signals for other session keys. For a match, the refresh event is raised even
        /// when the identifier is unchanged.
        /// </summary>
        private void HandleSessionIdentifierChanged(SessionIdentifierChanged payload)
        {
            if (this.Key != payload.SessionKey)
            {
                return;
            }

            this.Identifier = payload.Identifer;
            this.SessionSummaryRefreshed?.Invoke(this, EventArgs.Empty);
        }

        private void SubscribeToSignals()
        {
            this.disposables.Add(this.signalBus.Subscribe<SessionIdentifierChanged>(this.HandleSessionIdentifierChanged));
        }
    }
}
