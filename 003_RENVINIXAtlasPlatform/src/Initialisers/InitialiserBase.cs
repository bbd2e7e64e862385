/*
 * Base for initialisers that report progress. A status message is first written to the debug log
 * and then published through the shared coordinator's StatusChanged event, so the log keeps every
 * message even when no listener is attached.
 */
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Initialisation;

namespace RENVINIX.Atlas.Platform.Initialisers
{
    internal abstract class InitialiserBase
    {
        private readonly IInitialisationStatusCoordinator initialisationStatusCoordinator;
        private readonly ILogger logger;

        protected InitialiserBase(ILogger logger, IInitialisationStatusCoordinator initialisationStatusCoordinator)
        {
            this.logger = logger;
            this.initialisationStatusCoordinator = initialisationStatusCoordinator;
        }

        protected void RaiseStatusChangedNotification(string message)
        {
            logger.Debug(message);
            initialisationStatusCoordinator.RaiseStatusChanged(new InitialisationStatusEventArgs { Message = message });
        }
    }
}
