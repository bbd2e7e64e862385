/*
 * Times one measured operation with a Stopwatch supplied by the caller. On Stop it passes the
 * elapsed milliseconds, the definition and the additional information to every record provider.
 * Cancel clears the stopwatch, definition and providers, so a later Stop logs nothing. Stop nulls
 * the stopwatch, so a second Stop also logs nothing. Dispose runs Stop and then asks the metrics
 * service to cancel the definition, unless Cancel has already cleared it.
 */
namespace RENVINIX.Atlas.Platform.Diagnostics
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    using RENVINIX.Atlas.Api.Core.System;
    using RENVINIX.Atlas.Api.Diagnostics;

    internal sealed class MetricTimer : DisposableBase, IMetricTimer
    {
        private readonly IAtlasMetrics atlasMetrics;
        private readonly object syncLock = new object();

        private IEnumerable<IMetricRecordProvider> providers;
        /// <summary>
        /// This class never starts the stopwatch, so time is counted only if the caller passes a
        /// running one or calls Resume. It is null after Stop or Cancel.
        /// </summary>
        private Stopwatch stopwatch;

        internal MetricTimer(IAtlasMetrics atlasMetrics, IEnumerable<IMetricRecordProvider> providers, IMetricDefinition metricDefinition, Stopwatch stopwatch)
        {
            this.atlasMetrics = atlasMetrics;
            this.providers = providers;
            Definition = metricDefinition;
            this.stopwatch = stopwatch;
        }

        public string[] AdditionalInformation { get; set; }

        public IMetricDefinition Definition { get; private set; }

        private bool IsCancelled
        {
            // True after Cancel, or when null providers or a null definition were passed to the
            // constructor.
            get { return providers == null || Definition == null; }
        }

        public bool IsCompleted { get; private set; }

        public void Cancel()
        {
            lock (this.syncLock)
            {
                this.stopwatch?.Stop();
                this.AdditionalInformation = null;
                this.Definition = null;
                this.providers = null;
                this.stopwatch = null;
            }
        }

        public void Pause()
        {
            this.stopwatch?.Stop();
        }

        public void Resume()
        {
            this.stopwatch?.Start();
        }

        public void Stop()
        {
            lock (this.syncLock)
            {
                // Set even when nothing gets logged, so a cancelled or already stopped timer still
                // reports itself completed.
                this.IsCompleted = true;
                if (this.stopwatch == null)
                {
                    return;
                }
                this.stopwatch.Stop();
                // For example, 1.5 seconds on the stopwatch is logged as 1500.
                TimeSpan elapsed = this.stopwatch.Elapsed;
                if (!this.IsCancelled)
                {
                    foreach (IMetricRecordProvider provider in this.providers)
                    {
                        provider.LogMetric(this.Definition, elapsed.TotalMilliseconds, this.AdditionalInformation);
                    }
                }
                this.stopwatch = null;
            }
        }

        protected override void OnDisposeManagedResources()
        {
            this.Stop();
            if (this.Definition != null)
            {
                this.atlasMetrics.CancelMetric(this.Definition, null);
            }
        }
    }
}
