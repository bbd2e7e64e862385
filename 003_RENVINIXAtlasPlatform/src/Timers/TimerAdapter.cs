/*
 * Wraps a System.Threading.Timer behind ITimer. Enabled starts and stops it, and each callback
 * raises Elapsed with the nanoseconds a stopwatch measured since the previous notification.
 * Handler exceptions are caught and passed to the exception handler, and successful runs are
 * reported to it as well. Changing the interval while the timer is running restarts it with the
 * new period.
 */
using RENVINIX.Atlas.Api.Timers;
using ITimer = RENVINIX.Atlas.Api.Timers.ITimer;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Platform.Diagnostics;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace RENVINIX.Atlas.Platform.Timers
{
    [ExcludeFromCodeCoverage]
    internal class TimerAdapter
        : DisposableBase, ITimer
    {
        private readonly bool delayFirstTick;
        private readonly IExceptionHandler exceptionHandler;
        private readonly ILogger logger;
        private readonly Stopwatch stopwatch;
        private readonly Timer timer;
        private long currentTime;
        private bool enabled;
        private long intervalInNanoseconds;
        private TimeSpan intervalTimeSpan;
        private long lastNotification;

        public TimerAdapter(
            ILogger logger,
            IExceptionHandler exceptionHandler,
            long intervalInNanoseconds,
            bool delayFirstTick = false)
        {
            ArgumentNullException.ThrowIfNull(exceptionHandler, nameof(exceptionHandler));

            stopwatch = new Stopwatch();
            // Interval is assigned before the timer exists. This works only because enabled is
            // still false, so OnIntervalChanged does not reach the timer.
            Interval = intervalInNanoseconds;
            this.logger = logger;
            this.delayFirstTick = delayFirstTick;
            this.exceptionHandler = exceptionHandler;
            // Created without a due time, the timer does not fire until Change is called when
            // Enabled becomes true.
            timer = new Timer(TimerCallback);
        }

        public event EventHandler<TimerEventArgs> Elapsed;

        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                if (enabled == value)
                {
                    return;
                }

                enabled = value;
                OnEnabledChanged();
            }
        }

        public long Interval
        {
            get
            {
                return intervalInNanoseconds;
            }
            set
            {
                if (intervalInNanoseconds == value)
                {
                    return;
                }

                intervalInNanoseconds = value;
                intervalTimeSpan = value.ToTimeSpan();
                OnIntervalChanged();
            }
        }

        protected override void OnDisposeManagedResources()
        {
            Enabled = false;
            timer.Dispose();
        }

        private void OnEnabledChanged()
        {
            if (IsDisposed)
            {
                return;
            }

            if (enabled)
            {
                // Start resumes a stopped stopwatch without resetting it, so readings keep growing
                // across disable and enable. Recording the reading here makes the first Elapsed
                // measure from the moment of enabling.
                stopwatch.Start();

                var elapsedNanoseconds = stopwatch.ElapsedNanoseconds();
                lastNotification = elapsedNanoseconds;

                // Without delayFirstTick the first callback fires immediately, then once every
                // interval.
                var firstTick = delayFirstTick ? intervalTimeSpan : TimeSpan.Zero;
                timer.Change(firstTick, intervalTimeSpan);
            }
            else
            {
                stopwatch.Stop();
                // Passing -1 is Timeout.Infinite for both due time and period, which stops further
                // callbacks.
                timer.Change(-1, -1);
            }
        }

        private void OnIntervalChanged()
        {
            if (enabled)
            {
                // Toggling off and on reapplies Change with the new period and restarts the
                // first-tick timing.
                Enabled = false;
                Enabled = true;
            }
        }

        private void TimerCallback(
            object state)
        {
            if (IsDisposed)
            {
                return;
            }

            // lastNotification advances even when no handler is attached, so a late subscriber
            // sees only the time since the last tick.
            currentTime = stopwatch.ElapsedNanoseconds();
            var elapsedTime = currentTime - lastNotification;
            lastNotification = currentTime;

            // Copying the event to a local stops a concurrent unsubscribe from nulling it between
            // the check and the call.
            var eventHandler = Elapsed;
            if (eventHandler == null)
            {
                return;
            }

            try
            {
                eventHandler(
                    this,
                    new TimerEventArgs(
                        state,
                        elapsedTime));

                exceptionHandler.OnSuccess();
            }
            catch (Exception e)
            {
                exceptionHandler.OnException(e);
            }
        }
    }
}
