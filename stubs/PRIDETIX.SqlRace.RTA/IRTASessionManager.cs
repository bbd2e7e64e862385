// Stands in for the outside library PRIDETIX.SqlRace.RTA (IRTASessionManager): working replacement.
namespace PRIDETIX.SqlRace.RTA
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using SELNEVO.Core;
    using SELNEVO.RTA.Model;
    using SELNEVO.RTA.Model.Index;

    /// <summary>The remote session service at one address, and the sessions opened from it.</summary>
    public interface IRTASessionManager : IDisposable
    {
        void SetAccessToken(string accessToken);

        Task<ServiceInfo> GetServiceInfoAsync(CancellationToken cancellationToken = default);

        /// <summary>The session with this identity, or null when the service has none.</summary>
        Task<Session> FindSessionAsync(string identity, SessionOptions sessionOptions = null, CancellationToken cancellationToken = default);

        Task<SessionMetamodel> GetSessionMetamodelAsync(SessionOptions sessionOptions = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Sessions meeting the filter query (SessionFilterQuery.ToQuery; null for all) in the group
        /// (null for all), in the sorts' order, from the offset, at most limit of them (0: no limit).
        /// </summary>
        Task<SessionsPage> QuerySessionsAsync(string filterQuery, string group, IList<PropertySort> sorts, int offset, int limit,
                                              SessionOptions sessionOptions, CancellationToken cancellationToken = default);

        /// <summary>Fetches the session and opens it under the key given.</summary>
        Task<IRTAClientSession> OpenSessionAsync(SessionKey sessionKey, string identity, CancellationToken cancellationToken = default);

        /// <summary>Fetches the session and its associates and opens the session under the key given.</summary>
        Task<IRTAClientSession> OpenSessionsAsync(SessionKey sessionKey, string identity, IReadOnlyList<string> associateIdentities,
                                                  CancellationToken cancellationToken = default);
    }
}
