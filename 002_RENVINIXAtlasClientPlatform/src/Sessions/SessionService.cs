/*
 * Looks up the parameters of a composite session by key through the Atlas API session service.
 * Each public method first finds the container controller that holds a composite session with that
 * key. It then searches that container's composite sessions for the matching controller and wraps
 * its parameters as SessionParameter.
 */
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Client.Platform.Parameters;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Client.Platform.Sessions
{
    internal sealed class SessionService : ISessionService
    {
        public SessionService(Api.Data.Sessions.ISessionService sessionService)
        {
            this.sessionService = sessionService;
        }

        public ISessionParameter GetParameter(CompositeSessionKey key, string identifier)
        {
            var compositeSessionController = FindCompositeSessionController(key)?.CompositeSessions
                .FirstOrDefault(a => a.Key == key);

            var parameter = compositeSessionController?.Parameters
                .FirstOrDefault(a => a.Identifier == identifier);

            // When no session or parameter matches, a SessionParameter is still returned, built
            // around a null parameter, rather than null.
            return new SessionParameter(parameter);
        }

        public IReadOnlyList<ISessionParameter> GetParameters(CompositeSessionKey key)
        {
            var compositeSessionController = FindCompositeSessionController(key)?.CompositeSessions
                .FirstOrDefault(a => a.Key == key);

            // An unknown key returns null here, whereas GetParametersCount signals the same case
            // with -1.
            if (compositeSessionController == null)
            {
                return null;
            }

            return compositeSessionController.Parameters
                .Select(a => new SessionParameter(a))
                .ToList();
        }

        public int GetParametersCount(CompositeSessionKey key)
        {
            var compositeSessionController = FindCompositeSessionController(key)?.CompositeSessions
                .FirstOrDefault(a => a.Key == key);

            return compositeSessionController?.Parameters.Count ?? -1;
        }

        private Api.Data.Sessions.ICompositeSessionContainerController FindCompositeSessionController(CompositeSessionKey key)
        {
            // Returns the first container holding the key, or null when none does or when the
            // service has no container list.
            return this.sessionService.CompositeSessionContainerControllers?.FirstOrDefault(a => a.CompositeSessions.Any(k => k.Key == key));
        }

        private readonly Api.Data.Sessions.ISessionService sessionService;
    }
}
