/*
 * Creates the load-action strategy for a session service: always a
 * SubstituteActiveContainerOnlyIfNotLockedByRecorderStrategy built from that service and the set
 * number provider injected at construction.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Platform.Data.Sessions
{
    internal class SessionLoadActionStrategyFactory : ISessionLoadActionStrategyFactory
    {
        private readonly ISetNumberProvider setNumberProvider;

        public SessionLoadActionStrategyFactory(ISetNumberProvider setNumberProvider)
        {
            this.setNumberProvider = setNumberProvider;
        }

        public ISessionLoadActionStrategy Create(ISessionService sessionService)
        {
            return new SubstituteActiveContainerOnlyIfNotLockedByRecorderStrategy(sessionService, setNumberProvider);
        }
    }
}
