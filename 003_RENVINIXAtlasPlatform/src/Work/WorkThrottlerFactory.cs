/*
 * Builds WorkThrottler instances, filling any setting an overload leaves out with a default: zero
 * update interval, zero maximum interval, zero initial delay and no catch-up. Every throttler made
 * by one factory reads the same Stopwatch, which starts when the first throttler is created.
 */
using System;
using System.Diagnostics;

using RENVINIX.Atlas.Api.Work;

namespace RENVINIX.Atlas.Platform.Work
{
    internal sealed class WorkThrottlerFactory : IWorkThrottlerFactory
    {
        #region Public

        /// <summary>
        /// Both intervals are zero, so the throttler's interval is zero and CanWorkProceed always
        /// returns true.
        /// </summary>
        public IWorkThrottler CreateWorkThrottler() => new WorkThrottler(stopwatch.Value, DefaultUpdateInterval, DefaultUpdateInterval, DefaultInitialDelay, DefaultCatchUp);

        public IWorkThrottler CreateWorkThrottler(bool catchUp) => new WorkThrottler(stopwatch.Value, DefaultUpdateInterval, DefaultUpdateInterval, DefaultInitialDelay, catchUp);

        /// <summary>
        /// The maximum defaults to zero, so a non-negative updateInterval becomes the interval; 100
        /// ms gives one true answer per 100 ms.
        /// </summary>
        public IWorkThrottler CreateWorkThrottler(TimeSpan updateInterval) => new WorkThrottler(stopwatch.Value, updateInterval, DefaultUpdateInterval, DefaultInitialDelay, DefaultCatchUp);

        public IWorkThrottler CreateWorkThrottler(TimeSpan updateInterval, bool catchUp) => new WorkThrottler(stopwatch.Value, updateInterval, DefaultUpdateInterval, DefaultInitialDelay, catchUp);

        public IWorkThrottler CreateWorkThrottler(TimeSpan updateInterval, TimeSpan maxUpdateInterval) => new WorkThrottler(stopwatch.Value, updateInterval, maxUpdateInterval, DefaultInitialDelay, DefaultCatchUp);

        public IWorkThrottler CreateWorkThrottler(TimeSpan updateInterval, TimeSpan maxUpdateInterval, bool catchUp) => new WorkThrottler(stopwatch.Value, updateInterval, maxUpdateInterval, DefaultInitialDelay, catchUp);

        /// <summary>
        /// The initialDelay overloads take the delay first and otherwise mirror the overloads
        /// above, with the same defaults.
        /// </summary>
        public IWorkThrottler CreateWorkThrottlerWithInitialDelay(TimeSpan initialDelay) => new WorkThrottler(stopwatch.Value, DefaultUpdateInterval, DefaultUpdateInterval, initialDelay, DefaultCatchUp);

        public IWorkThrottler CreateWorkThrottlerWithInitialDelay(TimeSpan initialDelay, bool catchUp) => new WorkThrottler(stopwatch.Value, DefaultUpdateInterval, DefaultUpdateInterval, initialDelay, catchUp);

        public IWorkThrottler CreateWorkThrottlerWithInitialDelay(TimeSpan initialDelay, TimeSpan updateInterval) => new WorkThrottler(stopwatch.Value, updateInterval, DefaultUpdateInterval, initialDelay, DefaultCatchUp);

        public IWorkThrottler CreateWorkThrottlerWithInitialDelay(TimeSpan initialDelay, TimeSpan updateInterval, bool catchUp) => new WorkThrottler(stopwatch.Value, updateInterval, DefaultUpdateInterval, initialDelay, catchUp);

        public IWorkThrottler CreateWorkThrottlerWithInitialDelay(TimeSpan initialDelay, TimeSpan updateInterval, TimeSpan maxUpdateInterval) => new WorkThrottler(stopwatch.Value, updateInterval, maxUpdateInterval, initialDelay, DefaultCatchUp);

        public IWorkThrottler CreateWorkThrottlerWithInitialDelay(TimeSpan initialDelay, TimeSpan updateInterval, TimeSpan maxUpdateInterval, bool catchUp) => new WorkThrottler(stopwatch.Value, updateInterval, maxUpdateInterval, initialDelay, catchUp);

        #endregion

        #region Fields

        private const bool DefaultCatchUp = false;

        /// <summary>
        /// A zero default initial delay lets the first check pass at once when an interval is set.
        /// </summary>
        private static readonly TimeSpan DefaultInitialDelay = TimeSpan.Zero;

        private static readonly TimeSpan DefaultUpdateInterval = TimeSpan.Zero;
        /// <summary>
        /// Lazy creation starts the clock on first use; the default Lazy mode creates one instance
        /// even when first used from several threads.
        /// </summary>
        private readonly Lazy<Stopwatch> stopwatch = new Lazy<Stopwatch>(Stopwatch.StartNew);

        #endregion
    }
}
