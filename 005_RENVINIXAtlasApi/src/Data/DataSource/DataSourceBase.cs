/*
 * Base for data sources that keeps bindable check, enable, name and connection-state properties
 * and leaves session, filter and key lookups to subclasses. Each setter goes through SetProperty
 * and raises its change event only when that call returns true. A State change raises StateChanged
 * and also publishes a DataSourceStateChanged signal on the injected bus, and unchecking the
 * source resets the state to Unknown through SetConnectionState. GetRootSessionSummaries reuses
 * the subclass's GetSessionSummariesAsync and filters its result with GetMasterSessionSummaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Core.Presentation;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Filter;
using RENVINIX.Atlas.Api.Search;
using RENVINIX.Atlas.Api.Signals;
using SELNEVO.Core;
using FilterGroup = RENVINIX.Atlas.Api.Filter.FilterGroup;

namespace RENVINIX.Atlas.Api.Data.DataSource
{
    public abstract class DataSourceBase : BindableBase, IDataSource
    {
        /// <summary>
        /// Bus on which every state change is published; being protected, subclasses can send on it
        /// too.
        /// </summary>
        protected readonly ISignalBus SignalBus;

        private string friendlyName;
        private bool isChecked;
        private bool isEnabled = true;
        private string name;
        private DataSourceConnectionState state;

        protected DataSourceBase(ISignalBus signalBus)
        {
            this.SignalBus = signalBus;
            // Each instance gets a fresh Guid, so two sources with the same name still differ by
            // InstanceIdentifier.
            InstanceIdentifier = Guid.NewGuid();
        }

        public event EventHandler<ValueChangedEventArgs<bool>> IsCheckedChanged;
        public event EventHandler<ValueChangedEventArgs<bool>> IsEnabledChanged;

        public event EventHandler<ValueChangedEventArgs<DataSourceConnectionState>> StateChanged;

        public string FriendlyName
        {
            get => this.friendlyName;
            protected set => this.SetProperty(ref this.friendlyName, value);
        }

        #region Public properties

        public Guid InstanceIdentifier { get; }

        public bool IsChecked
        {
            get => this.isChecked;
            set
            {
                // IsCheckedChanged fires only when SetProperty returns true, so assigning the
                // current value again raises nothing and does not reset the state.
                if (SetProperty(ref this.isChecked, value))
                {
                    IsCheckedChanged?.Invoke(this, new ValueChangedEventArgs<bool>(value));

                    // Upon disconnection, we can't really tell when the data source goes offline.  So just clear it out and make it unknown.
                    if (!value)
                    {
                        // Going through the virtual SetConnectionState lets a subclass override
                        // see this reset; the State setter then raises StateChanged and the bus
                        // signal.
                        this.SetConnectionState(DataSourceConnectionState.Unknown);
                    }
                }
            }
        }

        public virtual bool IsEnabled
        {
            get => this.isEnabled;
            set
            {
                if (SetProperty(ref this.isEnabled, value))
                {
                    IsEnabledChanged?.Invoke(this, new ValueChangedEventArgs<bool>(value));
                }
            }
        }

        public string Name
        {
            // Falls back to FriendlyName while no explicit name has been set.
            get => this.name ?? FriendlyName;
            protected set => SetProperty(ref this.name, value);
        }

        public DataSourceConnectionState State
        {
            get => this.state;
            protected set
            {
                // An unchanged state returns early, so neither the event nor the bus signal is
                // repeated.
                if (!SetProperty(ref this.state, value))
                {
                    return;
                }

                StateChanged?.Invoke(this, new ValueChangedEventArgs<DataSourceConnectionState>(value));
                // The signal is built from the backing field name, not the Name property, so it
                // carries null when only FriendlyName was set.
                this.SignalBus.Send(new DataSourceStateChanged(new DataSourceStatusChangeArg(this.Type, this.name, this.state)));
            }
        }

        public string Value { get; protected set; }

        #endregion

        public abstract Type Type { get; }

        /// <summary>
        /// Default: no alternates, returned as a completed task holding an empty list.
        /// </summary>
        public virtual Task<IReadOnlyCollection<ISessionSummary>> GetAlternatesOf(ISessionSummary sessionSummary, CancellationToken token = default(CancellationToken))
        {
            return Task.FromResult<IReadOnlyCollection<ISessionSummary>>(new List<ISessionSummary>());
        }

        public abstract Task<IReadOnlyCollection<ISessionSummary>> GetChildrenOf(ISessionSummary sessionSummary, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Connection string and data source name default to empty strings until a subclass
        /// overrides them.
        /// </summary>
        public virtual string GetConnectionString()
        {
            return string.Empty;
        }

        public virtual string GetDataSourceName()
        {
            return string.Empty;
        }

        public abstract string GetDataSourceKey();

        public abstract Task<IReadOnlyCollection<FilterGroup>> GetFilterGroups(CancellationToken token);

        /// <summary>
        /// Waits for the subclass query, then drops associate sessions so only master sessions
        /// remain; cancellation and progress pass straight through to it.
        /// </summary>
        public virtual async Task<IReadOnlyCollection<ISessionSummary>> GetRootSessionSummaries(Expression expression, CancellationToken cancellationToken, IProgressSessionProcessingStatusUpdate progress)
        {
            var x = await GetSessionSummariesAsync(expression, cancellationToken, progress);

            return GetMasterSessionSummaries(x);
        }

        public abstract Task<IReadOnlyCollection<ISessionSummary>> GetSessionSummariesAsync(Expression expression, CancellationToken cancellationToken,
            IProgressSessionProcessingStatusUpdate progress);

        public abstract ISessionSummary GetSessionSummary(SessionKey sessionKey);

        /// <summary>
        /// Hook through which IsChecked resets the state; the base version only assigns State.
        /// </summary>
        public virtual void SetConnectionState(DataSourceConnectionState newState)
        {
            this.State = newState;
        }

        public abstract Task RefreshConnectionState(CancellationToken token);

        protected static FilterGroup CreateFilterGroupFromSessionSummaries(IEnumerable<ISessionSummary> sessionSummaries, Func<ISessionSummary, string> valueSelector, string groupName)
        {
            return new FilterGroup(groupName, CreateFilterItems(sessionSummaries, valueSelector, groupName));
        }

        /// <summary>
        /// Example: A lists B and C as associates and the input is A, B, D; the set holds B and C,
        /// so A and D come back in input order. Keys listed as associates but absent from the input
        /// change nothing.
        /// </summary>
        protected static IReadOnlyCollection<ISessionSummary> GetMasterSessionSummaries(IReadOnlyCollection<ISessionSummary> sessionSummaries)
        {
            // When we handle associates, those are attached to the master session.  The logic behind discovering the master sessions will vary, but
            // depending on the data provider, we can pull out and gather unique information.
            var associateSessionKeys = new HashSet<SessionKey>();

            // The HashSet absorbs duplicates when two summaries list the same associate key.
            foreach (var associateSessionKey in sessionSummaries.SelectMany(sessionSummary =>
                         sessionSummary.AssociateKeys))
            {
                associateSessionKeys.Add(associateSessionKey);
            }

            return sessionSummaries.Where(s => !associateSessionKeys.Contains(s.Key)).ToList();
        }

        /// <summary>
        /// Each distinct selected value becomes one item tagged with the group name, sorted with
        /// the default string comparer, so values b, a, b yield items a then b.
        /// </summary>
        private static IEnumerable<FilterItem> CreateFilterItems(IEnumerable<ISessionSummary> sessionSummaries,
                                                                 Func<ISessionSummary, string> valueSelector, string groupName)
        {
            return sessionSummaries
                .Select(valueSelector)
                .Distinct()
                .OrderBy(s => s)
                .Select(s => new FilterItem(s, groupName))
                .ToList();
        }
    }
}
