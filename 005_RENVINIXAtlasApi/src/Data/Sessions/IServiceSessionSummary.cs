using RENVINIX.Atlas.Api.Search;
using System;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Session summary from a remote service, adding the identity and URI used to fetch it
    /// directly.
    /// </summary>
    public interface IServiceSessionSummary : ISessionSummary, IFilterable
    {
        /// <summary>
        /// Gets the Service's canonical identity for this session.
        /// This is typically a path like "/team-code/session-name" and is used for direct fetch endpoints.
        /// </summary>
        string Identity { get; }

        /// <summary>
        /// Gets the Service surface URI through which this session is exposed.
        /// All sessions always appear at the service connection root.
        /// </summary>
        Uri ServiceUri { get; }
    }
}
