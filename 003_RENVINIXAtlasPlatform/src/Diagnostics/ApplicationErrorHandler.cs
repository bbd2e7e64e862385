/*
 * Logs a reported exception and then re-throws it, drops it, or sends a HandledException signal on
 * the bus. A volatile flag links OnException and OnSuccess. Once an exception has been taken, the
 * next one is re-thrown until OnSuccess is called, so callers must report success after each run
 * that recovers.
 */
using System;
using System.Threading;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Signals;

namespace RENVINIX.Atlas.Platform.Diagnostics
{
    internal sealed class ApplicationErrorHandler : IExceptionHandler
    {
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;
        /// <summary>
        /// Starts true so the first exception is handled. It is cleared by each handling attempt
        /// and set again only by OnSuccess.
        /// </summary>
        private volatile bool wasPreviousInvocationSuccessfull = true;

        public ApplicationErrorHandler(ISignalBus signalBus, ILogger logger)
        {
            this.signalBus = signalBus;
            this.logger = logger;
        }

        public void OnException(Exception exception)
        {
            var exceptionType = exception.GetType().Name;

            logger.Error("Critical Error", exception);
            logger.Information("Attempting to handle exception of type '{0}'", exceptionType);

            if (!wasPreviousInvocationSuccessfull)
            {
                logger.Error("Cannot handle a consecutive exception, re-throwing!");
                throw exception;
            }

            // Cleared before the type checks, so an exception that is re-thrown or dropped below
            // still makes the next one re-throw until OnSuccess runs.
            wasPreviousInvocationSuccessfull = false;

            switch (exception)
            {
                case OutOfMemoryException _:
                    logger.Error("Cannot handle exception of type '{0}', re-throwing!", exceptionType);
                    throw exception;
                // These two types are logged and then dropped without sending any signal.
                case ThreadAbortException _:
                case StackOverflowException _:
                    logger.Error("Cannot handle exception of type '{0}'!", exceptionType);
                    return;
            }

            logger.Information("Sending '{0}' signal to handle exception of type '{1}'",
                               nameof(HandledException), exceptionType);
            signalBus.Send(new HandledException(exception));
        }

        public void OnSuccess()
        {
            wasPreviousInvocationSuccessfull = true;
        }
    }
}
