/*
 * Runs a combined delegate chain of callbacks on one underlying timer for a single interval, times
 * each run of the chain with a stopwatch, and adapts the timer's interval to the measured
 * duration. The timer is enabled on the first append and disabled once the chain becomes empty.
 * When the chain runs longer than the current interval on three consecutive ticks, the interval is
 * raised. Once it has been raised, three consecutive ticks that finish within the original target
 * bring it back. Tick handling and disposal share one lock.
 */
using RENVINIX.Atlas.Api.Timers;
using ITimer = RENVINIX.Atlas.Api.Timers.ITimer;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Extensions;
using System;
using System.Diagnostics;

namespace RENVINIX.Atlas.Platform.Timers
{
    internal sealed class SharedTimerInstance
        : DisposableBase
    {
        private const long TenMsInNanoseconds = 10000000;
        /// <summary>
        /// A counter must exceed this value, so an adjustment happens on the third consecutive
        /// qualifying tick.
        /// </summary>
        private const long MaximumMonitorEventsBeforeAdjusting = 2;
        private readonly long maximumIntervalInNanoseconds;
        private readonly long targetIntervalInNanoseconds;
        private readonly object locker = new object();
        private long currentIntervalInNanoseconds;
        private long insideTimerInterval;
        private ILogger logger;
        private long outsideTimerInterval;
        private Stopwatch stopwatch;
        private ITimer timer;

        public SharedTimerInstance(
            ILogger logger,
            ITimerFactory timerFactory,
            long intervalInNanoseconds)
        {
            currentIntervalInNanoseconds =
                intervalInNanoseconds;
            targetIntervalInNanoseconds =
                intervalInNanoseconds;
            // Caps a raised interval at five times the requested one, so a 10 ms target cannot
            // grow beyond 50 ms.
            maximumIntervalInNanoseconds =
                intervalInNanoseconds * 5;

            this.logger = logger;

            stopwatch = new Stopwatch();

            // The timer is created without a delayed first tick and starts disabled; it begins
            // ticking only when AppendCallback enables it.
            timer = timerFactory.Create(
                intervalInNanoseconds,
                false);
            timer.Elapsed +=
                HandleTimerElapsed;
        }

        internal Action CallbackChain { get; private set; }

        internal int CallbackCount { get; private set; }

        public void AppendCallback(Action callback)
        {
            // Delegate combination appends to the invocation list, so a callback appended twice
            // runs twice per tick and needs two removals.
            CallbackChain =
                CallbackChain +
                callback;

            CallbackCount++;

            timer.Enabled = true;
        }

        public void RemoveCallback(Action callback)
        {
            if (CallbackChain == null)
            {
                return;
            }

            // Delegate subtraction removes the last matching occurrence and yields null once the
            // list is empty, which is what the null check below relies on.
            CallbackChain =
                CallbackChain -
                callback;

            CallbackCount--;

            if (CallbackChain == null)
            {
                timer.Enabled = false;
            }
        }

        protected override void OnDisposeManagedResources()
        {
            lock (locker)
            {
                timer.Elapsed -=
                    HandleTimerElapsed;
                timer.Dispose();
                timer = null;

                CallbackChain = null;
                stopwatch.Stop();
                stopwatch = null;
                logger = null;
            }
        }

        private void HandleTimerElapsed(
            object sender,
            TimerEventArgs e)
        {
            // Monitor locks are reentrant, so a callback running on this thread can still enter
            // disposal while the lock is held.
            lock (locker)
            {
                if (CallbackChain == null)
                {
                    return;
                }

                // Only the execution time of the chain is measured, not the time between ticks.
                stopwatch.Restart();
                CallbackChain?.Invoke();

                // A callback may have disposed this instance on the same thread during the chain.
                if (stopwatch == null)
                {
                    return;
                }

                stopwatch.Stop();

                MonitorTimerInterval(
                    stopwatch.ElapsedNanoseconds());
            }
        }

        private void MonitorTimerInterval(
            long elapsedTimeInNanoseconds)
        {
            // A current interval above the target means it has already been raised. This branch
            // can only restore the target, so a raised interval is not raised further until it has
            // come back down.
            if (currentIntervalInNanoseconds >
                targetIntervalInNanoseconds)
            {
                // Because the current interval exceeds the target here, this test amounts to the
                // chain taking longer than the target. Any such tick restarts the count of ticks
                // that fit.
                if (elapsedTimeInNanoseconds >
                    currentIntervalInNanoseconds
                    ||
                    elapsedTimeInNanoseconds >
                    targetIntervalInNanoseconds)
                {
                    ResetMonitorValues();
                    return;
                }

                insideTimerInterval++;

                if (insideTimerInterval <=
                    MaximumMonitorEventsBeforeAdjusting)
                {
                    return;
                }

                if (logger.IsTraceEnabled)
                {
                    logger.Trace(
                        $"Shared Timer Elapsed event took {elapsedTimeInNanoseconds}ns to process which " +
                        $"is within the target allotted time of {targetIntervalInNanoseconds}ns and " +
                        $"is less than the current allotted time of {currentIntervalInNanoseconds}ns - " +
                        $"decreasing the interval time back to {targetIntervalInNanoseconds}ns");
                }

                currentIntervalInNanoseconds =
                    targetIntervalInNanoseconds;
                timer.Interval =
                    targetIntervalInNanoseconds;

                ResetMonitorValues();
            }
            else
            {
                // Any tick that finishes within the current interval breaks the run of overlong
                // ticks.
                if (elapsedTimeInNanoseconds <
                    currentIntervalInNanoseconds)
                {
                    ResetMonitorValues();
                    return;
                }

                outsideTimerInterval++;

                if (outsideTimerInterval <=
                    MaximumMonitorEventsBeforeAdjusting)
                {
                    return;
                }

                // Adds 10 ms to the elapsed time and rounds to the nearest 10 ms, using decimal
                // Math.Round's default to-even rule at midpoints. For example, 23.4 ms gives 33.4
                // / 10 = 3.34, which rounds to 3, giving 30 ms.
                var additionalIntervalTimeInNanoseconds = TenMsInNanoseconds * (long)
                    Math.Round((decimal)(elapsedTimeInNanoseconds + TenMsInNanoseconds) /
                        TenMsInNanoseconds);

                // With a 10 ms target, a 60 ms run yields 70 ms, which is cut to 50 ms here.
                if (additionalIntervalTimeInNanoseconds >
                    maximumIntervalInNanoseconds)
                {
                    additionalIntervalTimeInNanoseconds =
                        maximumIntervalInNanoseconds;
                }

                if (logger.IsTraceEnabled)
                {
                    logger.Trace(
                        $"Shared Timer Elapsed event took {elapsedTimeInNanoseconds}ns to process which " +
                        $"is longer than the allotted time of {currentIntervalInNanoseconds}ns - " +
                        $"increasing the interval time to {additionalIntervalTimeInNanoseconds}ns");
                }

                currentIntervalInNanoseconds =
                    additionalIntervalTimeInNanoseconds;
                timer.Interval =
                    additionalIntervalTimeInNanoseconds;

                ResetMonitorValues();
            }
        }

        private void ResetMonitorValues()
        {
            insideTimerInterval = 0;
            outsideTimerInterval = 0;
        }
    }
}
