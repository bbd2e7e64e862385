/*
 * Creates session load requests for three cases: a load addressed by composite container and
 * composite session identifiers, a load into an existing composite container model, and a bare
 * request with only a context. The first two take the session summary, so the session key is set,
 * and both default to loading all child sessions.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Data.Workflows;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Platform.Data.Workflows
{
    [ExcludeFromCodeCoverage]
    internal sealed class SessionLoadRequestFactory : ISessionLoadRequestFactory
    {
        /// <summary>
        /// When appendBatchIdentifier is not given, it defaults to Guid.Empty.
        /// </summary>
        public ISessionLoadRequest Create(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionIdentifier compositeSessionInstanceIdentifier, ISessionSummary sessionSummary, ISessionLoadRequestContext context, SessionLoadStrategy loadStrategy = SessionLoadStrategy.AllChildSessions, Guid appendBatchIdentifier = default)
        {
            return new SessionLoadRequest(context, sessionSummary)
                {
                    CompositeSessionContainerInstanceIdentifier = compositeSessionContainerInstanceIdentifier,
                    CompositeSessionInstanceIdentifier = compositeSessionInstanceIdentifier,
                    LoadStrategy = loadStrategy,
                    AppendBatchIdentifier = appendBatchIdentifier
                };
        }

        /// <summary>
        /// Sets the container model instead of the composite identifiers, which stay at their
        /// defaults.
        /// </summary>
        public ISessionLoadRequest Create(ISessionSummary sessionSummary, ISessionLoadRequestContext context, CompositeSessionContainerModel compositeSessionContainerModel, SessionLoadStrategy loadStrategy = SessionLoadStrategy.AllChildSessions)
        {
            return new SessionLoadRequest(context, sessionSummary)
                {
                    CompositeSessionContainerModel = compositeSessionContainerModel,
                    LoadStrategy = loadStrategy
                };
        }

        public ISessionLoadRequest Create(ISessionLoadRequestContext context)
        {
            // Leaves SessionSummary null and SessionKey at its default value.
            return new SessionLoadRequest(context);
        }
    }
}
