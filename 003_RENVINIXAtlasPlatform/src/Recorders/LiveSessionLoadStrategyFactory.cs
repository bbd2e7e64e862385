/*
 * Maps each recorder mode to one live session load strategy, all built once in the constructor
 * from the shared load, unload, session and colour services. GetStrategy only looks the mode up,
 * so every call for a given mode returns the same strategy instance.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Model;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.Recorders
{
    /// <summary>
    /// Factory class for generating <see cref="ILiveSessionLoadStrategy"/>
    /// </summary>
    internal class LiveSessionLoadStrategyFactory : ILiveSessionLoadStrategyFactory
    {
        private readonly IDictionary<RecorderMode, ILiveSessionLoadStrategy> strategies;
        public LiveSessionLoadStrategyFactory(ISessionLoadRequestFactory sessionLoadRequestFactory,
            ISessionUnloadRequestFactory sessionUnloadRequestFactory,
            Interfaces.Data.Sessions.ISessionManager sessionManager,
            ISessionService sessionService,
            ICompositeSessionColorProvider compositeSessionColorProvider)
        {
            // Only REPLACE receives the unload request factory and session manager, and only ADD
            // receives the colour provider.
            strategies = new Dictionary<RecorderMode, ILiveSessionLoadStrategy>()
                {
                    { RecorderMode.ADD, new AddLiveSessionLoadStrategy(sessionLoadRequestFactory, sessionService, compositeSessionColorProvider) },
                    { RecorderMode.APPEND, new AppendLiveSessionLoadStrategy(sessionLoadRequestFactory, sessionService) },
                    { RecorderMode.REPLACE, new ReplaceLiveSessionLoadStrategy(sessionLoadRequestFactory, sessionUnloadRequestFactory, sessionManager, sessionService) }
                };
        }

        public ILiveSessionLoadStrategy GetStrategy(RecorderMode recorderMode)
        {
            // The dictionary indexer throws KeyNotFoundException for any mode other than ADD,
            // APPEND or REPLACE.
            return strategies[recorderMode];
        }
    }
}
