namespace RENVINIX.Atlas.Platform
{
    using System;
    using System.Diagnostics;

    /// <summary>
    /// Used to throttle execution to an update interval, measured against the elapsed time on
    /// the system wall clock.
    /// </summary>
    public sealed class WallClockThrottler
    {
        private readonly bool catchUp;
        private readonly Stopwatch stopwatch;
        private TimeSpan interval;
        private TimeSpan maximumUpdateInterval;
        private TimeSpan nextUpdate;
        private TimeSpan updateInterval;

        /// <summary>
        /// Instantiates a new <see cref="WallClockThrottler"/>, using a default <see cref="TimeSpan.Zero"/> update interval.
        /// </summary>
        public WallClockThrottler() : this(null, TimeSpan.Zero) { }

        /// <summary>
        /// Instantiates a new <see cref="WallClockThrottler"/>, using the given <see cref="Stopwatch"/>,
        /// and a default <see cref="TimeSpan.Zero"/> update interval.
        /// </summary>
        public WallClockThrottler(Stopwatch stopwatch) : this(stopwatch, TimeSpan.Zero) { }

        /// <summary>
        /// Instantiates a new <see cref="WallClockThrottler"/>, using a default <see cref="TimeSpan.Zero"/> update interval
        /// and specify whether the execution should attempt to catch up using the <paramref name="catchUp"/> parameter.
        /// </summary>
        public WallClockThrottler(bool catchUp) : this(null, TimeSpan.Zero, TimeSpan.Zero, catchUp) { }

        /// <summary>
        /// Instantiates a new <see cref="WallClockThrottler"/>, using the given <see cref="Stopwatch"/>
        /// and a default <see cref="TimeSpan.Zero"/> update interval and specify whether the execution
        /// should attempt to catch up using the <paramref name="catchUp"/> parameter.
        /// </summary>
        public WallClockThrottler(Stopwatch stopwatch, bool catchUp) : this(stopwatch, TimeSpan.Zero, TimeSpan.Zero, catchUp) { }

        /// <summary>
        /// Instantiates a new <see cref="WallClockThrottler"/>, using a the given <paramref name="updateInterval"/>.
        /// </summary>
        public WallClockThrottler(TimeSpan updateInterval) : this(null, updateInterval) { }

        /// <summary>
        /// Instantiates a new <see cref="WallClockThrottler"/>, using the given <see cref="Stopwatch"/>
        /// and a the given <paramref name="updateInterval"/>.
        /// </summary>
        public WallClockThrottler(Stopwatch stopwatch, TimeSpan updateInterval) : this(stopwatch, updateInterval, TimeSpan.Zero) { }

        /// <summary>
        /// Instantiates a new <see cref="WallClockThrottler"/>, using a the given <paramref name="updateInterval"/> and
        /// specify whether the execution  should attempt to catch up using the <paramref name="catchUp"/> parameter.
        /// </summary>
        public WallClockThrottler(TimeSpan updateInterval, bool catchUp) : this(null, updateInterval, TimeSpan.Zero, catchUp) { }

        /// <summary>
        /// Instantiates a new <see cref="WallClockThrottler"/>, using a the given <see cref="Stopwatch"/>
        /// and a the given <paramref name="updateInterval"/> and specify whether the execution should
        /// attempt to catch up using the <paramref name="catchUp"/> parameter.
        /// </summary>
        public WallClockThrottler(Stopwatch stopwatch, TimeSpan updateInterval, bool catchUp) : this(stopwatch, updateInterval, TimeSpan.Zero, catchUp) { }

        /// <summary>
        /// Instantiates a new <see cref="WallClockThrottler"/>, using a the given <paramref name="updateInterval"/>
        /// and a the given <paramref name="maxUpdateInterval"/>.
        /// </summary>
        public WallClockThrottler(TimeSpan updateInterval, TimeSpan maxUpdateInterval) : this(null, updateInterval, maxUpdateInterval) { }

        /// <summary>
        /// Instantiates a new <see cref="WallClockThrottler"/>, using the given <see cref="Stopwatch"/>,
        /// and a the given <paramref name="updateInterval"/> and a the given <paramref name="maxUpdateInterval"/>.
        /// </summary>
        public WallClockThrottler(Stopwatch stopwatch, TimeSpan updateInterval, TimeSpan maxUpdateInterval) : this(stopwatch, updateInterval, maxUpdateInterval, true) { }

        /// <summary>
        /// Instantiates a new <see cref="WallClockThrottler"/>, using the given <paramref name="updateInterval"/>,
        /// and the given <paramref name="maxUpdateInterval"/> and specify whether the execution should
        /// attempt to catch up using the <paramref name="catchUp"/> parameter.
        /// </summary>
        public WallClockThrottler(TimeSpan updateInterval, TimeSpan maxUpdateInterval, bool catchUp) : this(null, updateInterval, maxUpdateInterval, catchUp) { }

        /// <summary>
        /// Instantiates a new <see cref="WallClockThrottler"/>, using the given <see cref="Stopwatch"/>,
        /// the given <paramref name="updateInterval"/> and the given <paramref name="maxUpdateInterval"/>
        /// and specify whether the execution should attempt to catch up using the <paramref name="catchUp"/> parameter.
        /// </summary>
        public WallClockThrottler(Stopwatch stopwatch, TimeSpan updateInterval, TimeSpan maxUpdateInterval, bool catchUp)
        {
            this.stopwatch = stopwatch ?? Stopwatch.StartNew();
            this.updateInterval = updateInterval;
            this.maximumUpdateInterval = maxUpdateInterval;
            this.catchUp = catchUp;
            CalculateInterval();
        }

        public bool CanUpdate
        {
            get
            {
                // nothing to throttle because our interval is zero
                if (this.interval == TimeSpan.Zero)
                {
                    return true;
                }

                var elapsed = this.stopwatch.Elapsed;

                // not time to update just yet
                if (this.nextUpdate > elapsed)
                {
                    return false;
                }

                var updateNext = this.interval;

                // we're catching up using our interval and keeping the overall step elapsed to a maximum of our interval
                if (this.catchUp)
                {
                    var elapsedSinceLastUpdate = elapsed - this.nextUpdate;

                    if (elapsedSinceLastUpdate < this.interval)
                    {
                        updateNext = this.interval - elapsedSinceLastUpdate;
                    }
                }
                
                // Reading CanUpdate has a side effect: a true result moves the schedule forward.
                // Each read should therefore be treated as consuming an update.
                this.nextUpdate = elapsed + updateNext;

                return true;
            }
        }
        
        public TimeSpan MaximumUpdateInterval
        {
            get
            {
                return this.maximumUpdateInterval;
            }
            set
            {
                if (this.maximumUpdateInterval != value)
                {
                    this.maximumUpdateInterval = value;
                    this.CalculateInterval();
                }
            }
        }

        public TimeSpan UpdateInterval
        {
            get
            {
                return this.updateInterval;
            }
            set
            {
                if (this.updateInterval != value)
                {
                    this.updateInterval = value;
                    this.CalculateInterval();
                }
            }
        }

        /// <summary>
        /// The larger of the two values wins. Despite its name, MaximumUpdateInterval acts as a
        /// lower bound on the effective interval.
        /// </summary>
        private void CalculateInterval()
        {
            this.interval = this.UpdateInterval < this.MaximumUpdateInterval ? this.MaximumUpdateInterval : this.UpdateInterval;
        }
    }
}
