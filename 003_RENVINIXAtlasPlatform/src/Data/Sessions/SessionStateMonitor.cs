/*
 * Watches a session state provider and re-raises its changes as this monitor's events, always
 * passing the provider rather than the monitor as sender. Provider state changes go through
 * SetCurrentState, which drops repeats, raises StateChanged and then starts or stops a half-second
 * poll timer. Each tick compares the provider's end time with the cached value and raises
 * EndTimeChanged only when it differs. NotAvailable is forwarded unchanged. Disposal stops the
 * timer before unsubscribing and then drops the provider reference.
 */
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Timers;
using ITimer = RENVINIX.Atlas.Api.Timers.ITimer;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;
using SELNEVO.Core;
using System;
using System.Diagnostics.CodeAnalysis;

namespace RENVINIX.Atlas.Platform.Data.Sessions
{
    internal sealed class SessionStateMonitor<T> : DisposableBase, ISessionStateMonitor<T>
        where T : ISessionStateProvider
    {
        /// <summary>
        /// Poll rate in ticks per second, so the period is 1.0 / 2 = 0.5 seconds.
        /// </summary>
        private const long LiveSessionUpdateIntervalHz = 2;
        private readonly ITimerFactory timerFactory;
        private long currentEndTime;
        private SessionState currentState;
        private T sessionStateProvider;
        private ITimer timer;

        public SessionStateMonitor(ITimerFactory timerFactory, T sessionStateProvider)
        {
            this.timerFactory = timerFactory;
            this.sessionStateProvider = sessionStateProvider;

            // The cached state and end time are seeded first. As a result, the Initialise call
            // below finds no difference and raises no StateChanged, and the first tick reports
            // only an end time that moved after construction.
            this.currentState = this.sessionStateProvider.State;
            this.currentEndTime = this.sessionStateProvider.EndTime;

            this.SubscribeToEvents();

            this.Initialise();
            this.CreateTimer();
        }

        public event EventHandler EndTimeChanged;

        public event EventHandler<SessionNotAvailableEventArgs> NotAvailable;

        public event EventHandler<SessionStateChangedEventArgs> StateChanged;

        protected override void OnDisposeManagedResources()
        {
            this.DisposeTimer();
            this.UnsubscribeFromEvents();

            // Cleared only after unsubscribing, because unsubscribing still needs the reference; a
            // tick that arrives later is stopped by the IsDisposed check.
            this.sessionStateProvider = default(T);
        }

        private void CreateTimer()
        {
            if (this.timer != null) return;

            // The poll starts in every state except Unavailable, which leaves the timer null.
            if (this.currentState != SessionState.Unavailable)
            {
                // The 0.5-second period from the 2 Hz constant is converted with ToNanoseconds
                // before it is passed to the factory.
                this.timer = this.timerFactory.Create((TimeSpan.FromSeconds(1.0 / LiveSessionUpdateIntervalHz)).ToNanoseconds(), false);
                this.timer.Elapsed += OnTimerElapsed;
                this.timer.Enabled = true;
            }
        }

        private void DisposeTimer()
        {
            if (this.timer != null)
            {
                this.timer.Elapsed -= this.OnTimerElapsed;
                this.timer.Enabled = false;
                this.timer.Dispose();
                this.timer = null;
            }
        }

        private void HandleSessionStateProviderNotAvailable(object sender, SessionNotAvailableEventArgs eventArgs)
        {
            this.NotAvailable?.Invoke(this.sessionStateProvider, eventArgs);
        }

        private void HandleSessionStateProviderStateChanged(object sender, SessionStateChangedEventArgs eventArgs)
        {
            this.SetCurrentState(eventArgs.NewState, eventArgs.SessionKey);
        }

        private void HandleTimer(SessionState newState)
        {
            // Unavailable stops polling. Any other new state recreates the timer if an earlier
            // Unavailable disposed it, and CreateTimer itself ignores the call when a timer
            // already exists.
            if (newState == SessionState.Unavailable)
            {
                this.DisposeTimer();
                return;
            }

            if (this.timer == null)
            {
                this.CreateTimer();
            }
        }

        private void Initialise()
        {
            this.SetCurrentState(this.sessionStateProvider.State, SessionKey.Empty);
        }

        private void OnTimerElapsed(object sender, TimerEventArgs timerEventArgs)
        {
            // Ticks can still arrive once disposal has begun, when the provider reference may
            // already be cleared.
            if (this.IsDisposed)
            {
                return;
            }

            var updatedEndTime = this.sessionStateProvider.EndTime;
            if (updatedEndTime == this.currentEndTime)
            {
                return;
            }

            this.currentEndTime = updatedEndTime;
            this.EndTimeChanged?.Invoke(this.sessionStateProvider, EventArgs.Empty);
        }

        private void SetCurrentState(SessionState newState, SessionKey sessionKey)
        {
            // Repeated states are dropped, so subscribers and the timer react only to real
            // transitions.
            if (this.currentState == newState)
            {
                return;
            }

            this.currentState = newState;
            this.StateChanged?.Invoke(this.sessionStateProvider, new SessionStateChangedEventArgs(newState, sessionKey));
            this.HandleTimer(newState);
        }

        private void SubscribeToEvents()
        {
            this.sessionStateProvider.SessionStateChanged += this.HandleSessionStateProviderStateChanged;
            this.sessionStateProvider.SessionNotAvailable += this.HandleSessionStateProviderNotAvailable;
        }

        private void UnsubscribeFromEvents()
        {
            this.sessionStateProvider.SessionStateChanged -= this.HandleSessionStateProviderStateChanged;
            this.sessionStateProvider.SessionNotAvailable -= this.HandleSessionStateProviderNotAvailable;
        }
    }
}
