/*
 * Coalesces posted values so that an action runs at most once per shared-timer tick, using only
 * the most recent value. Post pushes onto a concurrent stack. Each tick pops the newest value,
 * discards the rest and invokes the action. Pause and Resume toggle the timer and CanDoWork, and
 * disposal clears the action before disposing the timer.
 */
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Timers;
using System;
using System.Collections.Concurrent;

namespace RENVINIX.Atlas.Platform.Data
{
    internal class InvalidateThrottle<T> : DisposableBase, IInvalidateThrottle<T> where T : class
    {
        private readonly ISharedTimer sharedTimer;
        private readonly ConcurrentStack<T> stack = new ConcurrentStack<T>();
        private Action<T> actionToPerform;
    
        public InvalidateThrottle(Action<T> actionToPerform, TimeSpan interval, ISharedTimerFactory sharedTimerFactory, bool startImmediately)
        {
            this.actionToPerform = actionToPerform;
    
            CanDoWork = startImmediately;
            // When not started immediately, the timer is created stopped and CanDoWork stays false
            // until Resume.
            sharedTimer = startImmediately ? sharedTimerFactory.CreateAndStartTimer(interval, OnTimerElapsed) : sharedTimerFactory.CreateTimer(interval, OnTimerElapsed);
        }
    
        public bool CanDoWork { get; private set; }
    
        public void Pause()
        {
            if (IsDisposed)
            {
                return;
            }
    
            sharedTimer.Enabled = false;
            CanDoWork = false;
        }
    
        public void Post(T latestValue)
        {
            stack.Push(latestValue);
            // CanDoWork drops to false on each post and returns to true on the next tick.
            CanDoWork = false;
        }
    
        public void Resume()
        {
            if (IsDisposed)
            {
                return;
            }
    
            sharedTimer.Enabled = true;
            CanDoWork = true;
        }
    
        public void UpdateInterval(TimeSpan interval)
        {
            sharedTimer.Interval = interval;
        }
    
        /// <summary>
        /// Clearing the action makes any tick that has not yet read it return without acting.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            actionToPerform = null;
            sharedTimer.Dispose();
        }
    
        private void OnTimerElapsed()
        {
            var action = actionToPerform;
            if (action == null)
            {
                return;
            }
    
            // Set even when nothing was posted, so an idle tick still reports the throttle as able
            // to work.
            CanDoWork = true;
    
            if (!stack.TryPop(out var nextValue))
            {
                return;
            }
    
            // Values posted before this tick are dropped: posts A, B and C between two ticks
            // invoke the action once, with C.
            stack.Clear();
            action(nextValue);
        }
    }
}
