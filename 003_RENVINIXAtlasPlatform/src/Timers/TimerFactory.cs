/*
 * Creates a TimerAdapter for each request, sharing this factory's logger and taking an exception
 * handler from the handler factory.
 */
using RENVINIX.Atlas.Api.Timers;
using ITimer = RENVINIX.Atlas.Api.Timers.ITimer;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Platform.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace RENVINIX.Atlas.Platform.Timers
{
    [ExcludeFromCodeCoverage]
    internal sealed class TimerFactory
        : ITimerFactory
    {
        private readonly IExceptionHandlerFactory exceptionHandlerFactory;
        private readonly ILogger logger;

        public TimerFactory(
            ILogger logger,
            IExceptionHandlerFactory exceptionHandlerFactory)
        {
            this.logger = logger;
            this.exceptionHandlerFactory = exceptionHandlerFactory;
        }

        public ITimer Create(
            long intervalInNanoseconds,
            bool delayFirstTick = false)
        {
            // The handler factory is called once for each created timer, and each timer reports
            // its outcomes to the handler that call returned.
            return new TimerAdapter(
                logger,
                exceptionHandlerFactory.Create(),
                intervalInNanoseconds,
                delayFirstTick);
        }
    }
}
