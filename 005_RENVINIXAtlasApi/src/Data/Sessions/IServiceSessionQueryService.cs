using System.Collections.Generic;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Filter;
using RENVINIX.Atlas.Api.Search;
using System.Threading;
using System.Threading.Tasks;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Defines the contract for querying a Service SaaS session catalog endpoint.
    /// The service exposes a single control-plane surface; dataset discovery and storage routing are server-owned.
    /// </summary>
    public interface IServiceSessionQueryService
    {
        /// <summary>
        /// Looks up a single session by the service's canonical identity rather than by listing all
        /// sessions.
        /// </summary>
        Task<IServiceSessionSummary> FindSessionByIdentityAsync(IServiceConnection connection, string identity, CancellationToken cancellationToken = default);
        Task<IReadOnlyCollection<FilterGroup>> GetFilterGroupsAsync(IServiceConnection connection, CancellationToken cancellationToken = default);
        /// <summary>
        /// Checks reachability of the service before any query is attempted.
        /// </summary>
        Task<bool> IsServiceAvailableAsync(IServiceConnection connection, CancellationToken cancellationToken = default);

        /// <summary>
        /// Lists sessions available from the service.
        /// </summary>
        /// <param name="connection">The settings used to connect to the service.</param>
        /// <param name="resultLimit">Maximum number of results, 0 for unlimited.</param>
        /// <param name="expression">Optional filter expression for narrowing results.</param>
        /// <returns>
        /// The collection of Service session summaries.
        /// </returns>
        Task<IReadOnlyCollection<IServiceSessionSummary>> ListSessionsAsync(IServiceConnection connection, int resultLimit = default, Expression expression = null, CancellationToken cancellationToken = default);
    }
}
