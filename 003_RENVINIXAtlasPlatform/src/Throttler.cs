/*
 * Decides whether a periodic update is due, based on elapsed time fed in through Update. Reading
 * CanUpdate has a side effect: a true result uses up one interval of the stored time.
 */
using System;

namespace RENVINIX.Atlas.Platform
{
    public sealed class Throttler
    {
        private readonly bool catchUp;
        private TimeSpan timeSinceLastCheck;

        public Throttler() : this(TimeSpan.Zero, TimeSpan.Zero, true) { }
        public Throttler(bool catchUp) : this(TimeSpan.Zero, TimeSpan.Zero, catchUp) { }
        public Throttler(TimeSpan updateInterval) : this(updateInterval, TimeSpan.Zero, true) { }
        public Throttler(TimeSpan updateInterval, TimeSpan maxUpdateInterval) : this(updateInterval, maxUpdateInterval, true) { }

        public Throttler(TimeSpan updateInterval, TimeSpan maxUpdateInterval, bool catchUp)
        {
            UpdateInterval = updateInterval;
            MaxUpdateInterval = maxUpdateInterval;
            this.catchUp = catchUp;
        }

        public bool CanUpdate
        {
            get
            {
                // A zero UpdateInterval, which the shorter constructors set by default, turns
                // updates off until a value is assigned.
                if (UpdateInterval == TimeSpan.Zero)
                {
                    return false;
                }

                // The larger of the two intervals applies; for example, 50 ms with a
                // MaxUpdateInterval of 200 ms waits 200 ms.
                var effectiveUpdateInterval = UpdateInterval < MaxUpdateInterval
                    ? MaxUpdateInterval
                    : UpdateInterval;

                if (timeSinceLastCheck < effectiveUpdateInterval)
                {
                    return false;
                }

                // With catch-up, leftover time carries over: 250 ms stored against a 100 ms
                // interval gives true, true, then false. Without catch-up it gives true once and
                // resets the stored time to zero.
                if (catchUp)
                {
                    timeSinceLastCheck -= effectiveUpdateInterval;
                }
                else
                {
                    timeSinceLastCheck = TimeSpan.Zero;
                }

                return true;
            }
        }

        public TimeSpan MaxUpdateInterval { get; set; }
        public TimeSpan UpdateInterval { get; set; }

        public void Update(TimeSpan elapsedTime)
        {
            timeSinceLastCheck += elapsedTime;
        }
    }
}
