/*
 * Builds SessionController instances by combining the per-call adapter, identifiers and optional
 * model and summary with the logger, metrics, parameter group cache factory, formatting,
 * scheduling, aliasing and signal services given to the constructor. Every controller made by one
 * factory shares those same service instances; only the arguments to Create differ between them.
 * The factory keeps no other state and keeps no reference to what it creates.
 */
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Platform.Aliasing;
using RENVINIX.Atlas.Platform.Controllers;
using RENVINIX.Atlas.Platform.Interfaces;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Parameters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;

namespace RENVINIX.Atlas.Platform.Data.Sessions
{
    /// <summary>
    /// Leaves this class out of coverage measurement; it holds only constructor assignments and one
    /// forwarding call.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class SessionControllerFactory : ISessionControllerFactory
    {
        /// <summary>
        /// Each of these dependencies is captured once and passed unchanged to every
        /// SessionController that Create builds.
        /// </summary>
        private readonly IFormatStringConverter formatStringConverter;
        private readonly ILogger logger;
        private readonly IAtlasMetrics metrics;
        private readonly IParameterGroupCacheFactory parameterGroupProviderFactory;
        private readonly ISessionStateMonitorFactory sessionStateMonitorFactory;
        private readonly ISchedulerProvider schedulerProvider;
        private readonly IDataValueFormattingService dataValueFormattingService;
        private readonly IAliasingController aliasingController;
        private readonly ISignalBus signalBus;

        public SessionControllerFactory(ILogger logger,
                                        IAtlasMetrics metrics,
                                        IParameterGroupCacheFactory parameterGroupProviderFactory,
                                        IFormatStringConverter formatStringConverter,
                                        ISessionStateMonitorFactory sessionStateMonitorFactory,
                                        ISchedulerProvider schedulerProvider,
                                        IDataValueFormattingService dataValueFormattingService,
                                        IAliasingController aliasingController,
                                        ISignalBus signalbus)
        {
            this.logger                     = logger;
            this.metrics                    = metrics;
            this.parameterGroupProviderFactory = parameterGroupProviderFactory;
            this.formatStringConverter      = formatStringConverter;
            this.sessionStateMonitorFactory = sessionStateMonitorFactory;
            this.schedulerProvider          = schedulerProvider;
            this.dataValueFormattingService = dataValueFormattingService;
            this.aliasingController         = aliasingController;
            this.signalBus                  = signalbus;
        }

        /// <summary>
        /// sessionModel and sessionSummary default to null and are forwarded as given, so the
        /// controller receives null when a caller omits them. Each call returns a new controller.
        /// </summary>
        public ISessionController Create(ISessionAdapter sessionAdapter,
                                         CompositeSessionContainerIdentifier containerInstanceIdentifier,
                                         CompositeSessionIdentifier compositeSessionInstanceIdentifier,
                                         SessionModel? sessionModel = null,
                                         ISessionSummary? sessionSummary = null)
        {
            // Arguments are positional, and several neighbours are interface types that would
            // still compile if swapped, so any change to SessionController's parameter order must
            // be matched in this list.
            return new SessionController(
                sessionAdapter,
                this.logger,
                this.metrics,
                containerInstanceIdentifier,
                compositeSessionInstanceIdentifier,
                this.parameterGroupProviderFactory,
                this.formatStringConverter,
                this.sessionStateMonitorFactory,
                this.schedulerProvider,
                this.dataValueFormattingService,
                this.aliasingController,
                this.signalBus,
                sessionModel,
                sessionSummary);
        }
    }
}
