/*
 * Creates a session state monitor for a given provider and hands each one the timer factory held
 * here, so every monitor builds its own poll timer. Each monitor subscribes to its provider and
 * starts polling as soon as it is constructed.
 */
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Timers;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;
using System.Diagnostics.CodeAnalysis;

namespace RENVINIX.Atlas.Platform.Data.Sessions
{
    [ExcludeFromCodeCoverage]
    internal sealed class SessionStateMonitorFactory : ISessionStateMonitorFactory
    {
        private readonly ITimerFactory timerFactory;

        public SessionStateMonitorFactory(ITimerFactory timerFactory)
        {
            this.timerFactory = timerFactory;
        }

        public ISessionStateMonitor<T> Create<T>(T sessionStateProvider)
            where T : ISessionStateProvider
        {
            return new SessionStateMonitor<T>(this.timerFactory, sessionStateProvider);
        }
    }
}
