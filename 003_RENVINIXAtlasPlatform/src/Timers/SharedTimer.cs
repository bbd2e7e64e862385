/*
 * Represents one callback registered with a shared timer factory under a nanosecond interval.
 * Enabling, disabling, changing the interval and disposing each become AddCallback or
 * RemoveCallback calls on that factory, so the factory does the actual ticking. The interval is
 * stored in nanoseconds and converted only at the TimeSpan property.
 */
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Timers;
using RENVINIX.Atlas.Api.Core.System;
using System;

namespace RENVINIX.Atlas.Platform.Timers
{
    internal sealed class SharedTimer
        : DisposableBase, ISharedTimer
    {
        private Action callback;
        private bool enabled;
        private long intervalInNanoseconds;
        private SharedTimerFactory sharedTimerFactory;

        public SharedTimer(
            ISharedTimerFactory sharedTimerFactory,
            long intervalInNanoseconds,
            Action callback)
        {
            this.callback = callback;
            // The cast to the concrete SharedTimerFactory throws InvalidCastException if any other
            // ISharedTimerFactory implementation is passed in.
            this.sharedTimerFactory = (SharedTimerFactory)sharedTimerFactory;
            this.intervalInNanoseconds = intervalInNanoseconds;
        }

        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                // Ignoring unchanged values keeps Add and Remove calls paired, so the callback is
                // not registered twice under one interval.
                if (IsDisposed || enabled == value)
                {
                    return;
                }

                enabled = value;
                UpdateFactoryCallbackRegister(enabled);
            }
        }

        public TimeSpan Interval
        {
            get
            {
                // One tick is 100 ns, so 10,000,000 ns becomes 100,000 ticks, which is 10 ms;
                // integer division drops any remainder below 100 ns.
                return TimeSpan.FromTicks(intervalInNanoseconds / 100);
            }
            set
            {
                var newInterval = value.ToNanoseconds();

                if (newInterval == intervalInNanoseconds)
                {
                    return;
                }

                var oldInterval = intervalInNanoseconds;
                // The field is updated before re-registering, so later enable, disable or dispose
                // calls use the new interval as the factory key.
                intervalInNanoseconds = newInterval;

                sharedTimerFactory.RemoveCallback(oldInterval, callback);
                if (Enabled)
                {
                    sharedTimerFactory.AddCallback(newInterval, callback);
                }
            }
        }

        protected override void OnDisposeManagedResources()
        {
            if (enabled)
            {
                enabled = false;
                UpdateFactoryCallbackRegister(enabled);
            }

            sharedTimerFactory = null;
            callback = null;
        }

        private void UpdateFactoryCallbackRegister(
            bool sharedTimerEnabledState)
        {
            if (sharedTimerEnabledState)
            {
                sharedTimerFactory.AddCallback(
                    intervalInNanoseconds,
                    callback);
                return;
            }

            sharedTimerFactory.RemoveCallback(
                intervalInNanoseconds,
                callback);
        }
    }
}
