/*
 * Rate-limits work against a shared stopwatch. CanWorkProceed answers true at most once per
 * interval and moves the next allowed time forward each time it does. The interval is recomputed
 * whenever either interval setting changes.
 */
using System;
using System.Diagnostics;

using RENVINIX.Atlas.Api.Work;

namespace RENVINIX.Atlas.Platform.Work
{
    internal sealed class WorkThrottler : IWorkThrottler
    {
        public WorkThrottler(Stopwatch stopwatch, TimeSpan updateInterval, TimeSpan maxUpdateInterval, TimeSpan initialDelay, bool catchUp)
        {
            this.stopwatch = stopwatch;
            // The first true answer comes no sooner than initialDelay after construction.
            nextUpdate = this.stopwatch.Elapsed + initialDelay;
            this.updateInterval = updateInterval;
            this.maximumUpdateInterval = maxUpdateInterval;
            this.catchUp = catchUp;
            CalculateInterval();
        }

        #region Public

        public bool CanWorkProceed
        {
            get
            {
                // A zero interval means no throttling: true is returned before nextUpdate, and so
                // any initial delay, is consulted.
                if (this.interval == TimeSpan.Zero)
                {
                    return true;
                }

                var elapsedTime = stopwatch.Elapsed;

                if (nextUpdate > elapsedTime)
                {
                    return false;
                }

                var interval = this.interval;

                // Catch-up keeps the schedule on its grid. Example: with an interval of 100 ms and
                // nextUpdate at 1000 ms, a check at 1030 ms subtracts the 30 ms lateness, so
                // nextUpdate becomes 1100; without catch-up it is 1130. Lateness of a full
                // interval or more uses the whole interval.
                if (catchUp)
                {
                    var twoUpdatesAgo = elapsedTime - nextUpdate;

                    if (twoUpdatesAgo < interval)
                    {
                        interval = this.interval - twoUpdatesAgo;
                    }
                }

                nextUpdate = elapsedTime + interval;

                return true;
            }
        }

        public TimeSpan MaximumUpdateInterval
        {
            get => maximumUpdateInterval;
            set
            {
                if (maximumUpdateInterval != value)
                {
                    maximumUpdateInterval = value;
                    CalculateInterval();
                }
            }
        }

        public TimeSpan UpdateInterval
        {
            get => updateInterval;
            set
            {
                if (updateInterval != value)
                {
                    updateInterval = value;
                    CalculateInterval();
                }
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// The larger of the two settings wins; for example, 100 ms and 50 ms give an interval of
        /// 100 ms.
        /// </summary>
        private void CalculateInterval() => interval = UpdateInterval >= MaximumUpdateInterval ? UpdateInterval : MaximumUpdateInterval;

        #endregion

        #region Fields

        private readonly bool catchUp;
        private readonly Stopwatch stopwatch;
        private TimeSpan interval;
        private TimeSpan maximumUpdateInterval;
        private TimeSpan nextUpdate;
        private TimeSpan updateInterval;

        #endregion
    }
}
