/*
 * Supplies exception handlers that share this factory's signal bus and logger.
 */
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Platform.Diagnostics
{
    [ExcludeFromCodeCoverage]
    internal sealed class ApplicationErrorHandlerFactory : IExceptionHandlerFactory
    {
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;

        public ApplicationErrorHandlerFactory(ISignalBus signalBus, ILogger logger)
        {
            this.signalBus = signalBus;
            this.logger = logger;
        }

        /// <summary>
        /// Returns a new handler on every call, so each handler keeps its own consecutive-exception
        /// flag.
        /// </summary>
        public IExceptionHandler Create()
        {
            return new ApplicationErrorHandler(signalBus, logger);
        }
    }
}
