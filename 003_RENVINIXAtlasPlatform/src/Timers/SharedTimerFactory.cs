using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Timers;
using Timer = System.Timers.Timer;

namespace RENVINIX.Atlas.Platform.Timers
{
    /// <summary>
    /// Creates shared timers out of a concrete timer factory. This class is not thread-safe and therefore
    /// needs to be synced via lock
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class SharedTimerFactory : ISharedTimerFactory
    {
        // dictionary of timers that have already been created. This dictionary's key is a unique value representing
        // the timer interval. We are associating a timer with its interval not its callback. We are basically
        // limiting one timer per interval and adding multiple callbacks to the same timer. This is important because
        // we shouldn't create more timers that what we really need to save on resources.
        private readonly Dictionary<long, SharedTimerInstance> sharedTimers;

        private readonly object sharedTimersLock = new object();

        private readonly ITimerFactory timerFactory;

        private readonly ILogger logger;

        public SharedTimerFactory(ILogger logger, ITimerFactory timerFactory)
        {
            this.sharedTimers  = new Dictionary<long, SharedTimerInstance>();
            this.timerFactory = timerFactory;
            this.logger = logger;
        }

        public int NumberOfTimers
        {
            get
            {
                // Taken because the dictionary itself is not thread-safe and may be changed by
                // AddCallback or RemoveCallback on another thread.
                lock (sharedTimersLock)
                {
                    return sharedTimers.Keys.Count;
                }
            }
        }

        public ISharedTimer CreateAndStartTimer(TimeSpan interval, Action callBackAction)
        {
            return CreateInternal(interval, callBackAction, true);
        }

        /// <summary>
        /// Creates a new shared timer
        /// </summary>
        /// <param name="interval">the shared timer interval</param>
        /// <param name="callBackAction">the call back to use for this shared timer</param>
        /// <remarks>does not expose timer enabled property</remarks>
        /// <returns>a new shared timer</returns>
        public ISharedTimer CreateTimer(TimeSpan interval, Action callBackAction)
        {
            return CreateInternal(interval, callBackAction, false);
        }

        internal void AddCallback(long intervalInNanoseconds, Action callBackAction)
        {
            lock (sharedTimersLock)
            {
                SharedTimerInstance timerInfoNew;

                // One instance per interval: callbacks with the same interval in nanoseconds join
                // the same timer, so two intervals differing by even one nanosecond get separate
                // timers.
                if (!this.sharedTimers.TryGetValue(intervalInNanoseconds, out timerInfoNew))
                {
                    logger.Trace($"Creating new {intervalInNanoseconds}ns shared timer");
                    // create it
                    timerInfoNew = new SharedTimerInstance(logger, this.timerFactory, intervalInNanoseconds);

                    this.sharedTimers.Add(intervalInNanoseconds, timerInfoNew);
                    LogNumberOfTimers();
                }

                timerInfoNew.AppendCallback(callBackAction);
            }
        }

        internal void RemoveCallback(long intervalInNanoseconds, Action callBackAction)
        {
            SharedTimerInstance timerToDispose = null;
            lock (sharedTimersLock)
            {
                SharedTimerInstance timerInfoNew;

                // Removing from an interval that has no shared timer is ignored, so a repeated
                // remove does nothing.
                if (!this.sharedTimers.TryGetValue(intervalInNanoseconds, out timerInfoNew))
                {
                    return;
                }

                timerInfoNew.RemoveCallback(callBackAction);

                // A null chain means the last callback was removed; the entry is taken out of the
                // dictionary before disposal so a later AddCallback for this interval creates a
                // fresh instance instead of reusing a disposed one.
                if (timerInfoNew.CallbackChain == null)
                {
                    logger.Trace($"Removing existing {intervalInNanoseconds}ns shared timer");
                    this.sharedTimers.Remove(intervalInNanoseconds);
                    timerToDispose = timerInfoNew;
                    LogNumberOfTimers();
                }
            }

            timerToDispose?.Dispose();
        }

        private ISharedTimer CreateInternal(TimeSpan interval, Action callBackAction, bool startImmediately)
        {
            // The nanosecond value is the dictionary key, so equal intervals must convert to the
            // same number to share a timer.
            var intervalInNanoseconds = interval.ToNanoseconds();

            var timer = new SharedTimer(this, intervalInNanoseconds, callBackAction);

            // Without this the returned timer stays disabled until the caller enables it.
            if (startImmediately)
            {
                timer.Enabled = true;
            }

            return timer;
        }

        private void LogNumberOfTimers()
        {
            // Checked first so the count is not read and the message not built when tracing is
            // off.
            if (logger.IsTraceEnabled)
            {
                // Safe to call while holding sharedTimersLock because the lock is reentrant on the
                // same thread, so reading NumberOfTimers here does not deadlock.
                logger.Trace($"Total shared timers = {NumberOfTimers}");
            }
        }
    }
}
