/*
 * Describes a data source identified by name, key and instance Guid that can be checked and
 * enabled, tracks a DataSourceConnectionState, and answers session queries. IsChecked, IsEnabled
 * and State each have a ValueChangedEventArgs event typed to match their value. SetConnectionState
 * sets the state directly, while RefreshConnectionState is the asynchronous, cancellable path.
 */
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Filter;
using RENVINIX.Atlas.Api.Search;
using SELNEVO.Core;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace RENVINIX.Atlas.Api.Data.DataSource
{
    public interface IDataSource
    {
        event EventHandler<ValueChangedEventArgs<bool>> IsCheckedChanged;
        event EventHandler<ValueChangedEventArgs<bool>> IsEnabledChanged;
        event EventHandler<ValueChangedEventArgs<DataSourceConnectionState>> StateChanged;

        string FriendlyName { get; }
        Guid InstanceIdentifier { get; }
        bool IsChecked { get; set; }
        bool IsEnabled { get; set; }
        string Name { get; }
        DataSourceConnectionState State { get; }
        Type Type { get; }
        string Value { get; }

        /// <summary>
        /// Given one session summary, these return related summaries as read-only collections; the
        /// token defaults to CancellationToken.None when omitted.
        /// </summary>
        Task<IReadOnlyCollection<ISessionSummary>> GetAlternatesOf(ISessionSummary sessionSummary, CancellationToken token = default(CancellationToken));
        Task<IReadOnlyCollection<ISessionSummary>> GetChildrenOf(ISessionSummary sessionSummary, CancellationToken token = default(CancellationToken));
        string GetConnectionString();
        string GetDataSourceKey();
        string GetDataSourceName();
        Task<IReadOnlyCollection<FilterGroup>> GetFilterGroups(CancellationToken token);
        /// <summary>
        /// Both query methods take a search Expression, a required token and a progress reporter.
        /// Here the token comes before progress, unlike the optional trailing tokens above.
        /// </summary>
        Task<IReadOnlyCollection<ISessionSummary>> GetRootSessionSummaries(Expression expression, CancellationToken cancellationToken, IProgressSessionProcessingStatusUpdate progress);
        Task<IReadOnlyCollection<ISessionSummary>> GetSessionSummariesAsync(Expression expression, CancellationToken cancellationToken, IProgressSessionProcessingStatusUpdate progress);
        ISessionSummary GetSessionSummary(SessionKey sessionKey);
        Task RefreshConnectionState(CancellationToken token);
        void SetConnectionState(DataSourceConnectionState newState);
    }
}
