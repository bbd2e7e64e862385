namespace RENVINIX.Atlas.Platform.Diagnostics
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using RENVINIX.Atlas.Api.Diagnostics;

    /// <summary>
    /// An implementation of metrics counting to abstract the underlying service being used.
    /// </summary>
    internal sealed class MetricCounter : IMetricCounter
    {
        /// <summary>
        /// A list of counter values, these are dynamically created
        /// so we are careful to lock this dictionary during any operations
        /// on it.
        /// </summary>
        private static readonly Dictionary<string, double> CounterValues = new Dictionary<string, double>();

        /// <summary>
        /// An update lock for metric counters.
        /// </summary>
        private static readonly object UpdateLock = new object();

        /// <summary>
        /// The providers performance counter instance
        /// </summary>
        private readonly IMetricRecordProvider[] providers;

        /// <summary>
        /// A unique name for this instance. Used to set the static CounterValues dictionary.
        /// </summary>
        private readonly string uniqueName;

        /// <summary>
        /// If we've been disposed.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="MetricCounter"/> class.
        /// </summary>
        /// <param name="providers">The provider instance.</param>
        /// <param name="definition">The definition.</param>
        internal MetricCounter(IEnumerable<IMetricRecordProvider> providers, IMetricCounterDefinition definition)
        {
            // The providers are copied to an array, so later changes to the source sequence do not
            // affect this counter.
            this.providers = providers.ToArray();
            this.Definition = definition;
            // Values are shared through the static dictionary by this concatenated key. Every
            // instance built from the same category and name reads and writes one value, and the
            // concatenation has no separator, so pairs like "AB"+"C" and "A"+"BC" also share. A
            // null definition throws here.
            this.uniqueName = definition.Category + definition.Name;

            lock (UpdateLock)
            {
                // An existing value is kept, so creating another instance for a counter never
                // resets it to zero.
                if (!CounterValues.ContainsKey(this.uniqueName))
                {
                    CounterValues.Add(this.uniqueName, 0);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MetricCounter" /> class.
        /// </summary>
        /// <remarks>Used for the IMetricCounter.None.</remarks>
        internal MetricCounter()
        {
            // An empty name marks the inert counter. Every operation returns early,
            // GetCurrentValue gives NaN, and providers and Definition stay null.
            this.uniqueName = string.Empty;
        }

        /// <summary>
        /// Gets the definition.
        /// </summary>
        public IMetricCounterDefinition Definition { get; }

        /// <summary>
        /// Decrement the counter.
        /// </summary>
        public void Decrement()
        {
            if (string.IsNullOrEmpty(this.uniqueName))
            {
                return;
            }

            lock (UpdateLock)
            {
                // The providers are called while the global lock is held, so updates to all
                // counters wait on the slowest provider.
                CounterValues[this.uniqueName]--;
                this.Write();
            }
        }

        /// <summary>
        /// Decrement a counter by some amount.
        /// </summary>
        /// <param name="count"> The amount to decrement.
        /// </param>
        public void DecrementBy(int count)
        {
            if (string.IsNullOrEmpty(this.uniqueName))
            {
                return;
            }

            lock (UpdateLock)
            {
                CounterValues[this.uniqueName] -= count;
                this.Write();
            }
        }

        /// <summary>
        /// Dispose of the instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Get the current value of the counter.
        /// </summary>
        /// <returns> The current value of the counter. </returns>
        public double GetCurrentValue()
        {
            if (string.IsNullOrEmpty(this.uniqueName))
            {
                // NaN distinguishes the inert counter from a genuine zero.
                return double.NaN;
            }

            lock (UpdateLock)
            {
                return CounterValues[this.uniqueName];
            }
        }

        /// <summary>
        /// Increment the counter.
        /// </summary>
        public void Increment()
        {
            if (string.IsNullOrEmpty(this.uniqueName))
            {
                return;
            }

            lock (UpdateLock)
            {
                CounterValues[this.uniqueName]++;
                this.Write();
            }
        }

        /// <summary>
        /// Increment a counter by some amount.
        /// </summary>
        /// <param name="count"> The amount to increment.
        /// </param>
        public void IncrementBy(int count)
        {
            if (string.IsNullOrEmpty(this.uniqueName))
            {
                return;
            }

            lock (UpdateLock)
            {
                CounterValues[this.uniqueName] += count;
                this.Write();
            }
        }

        /// <summary>
        /// Increment by a given amount. Suppress syncing to the performance counter.
        /// </summary>
        /// <param name="count"> The amount to increment the performance counter by</param>
        public void IncrementBySuppressWrite(int count)
        {
            if (string.IsNullOrEmpty(this.uniqueName))
            {
                return;
            }

            lock (UpdateLock)
            {
                // The new value reaches the providers only on the next call that writes, such as
                // Increment or SetValue, or on Dispose.
                CounterValues[this.uniqueName] += count;
            }
        }

        /// <summary>
        /// Sets the value of the counter.
        /// </summary>
        /// <param name="count">
        /// The value to set the counter to.
        /// </param>
        public void SetValue(int count)
        {
            if (string.IsNullOrEmpty(this.uniqueName))
            {
                return;
            }

            lock (UpdateLock)
            {
                CounterValues[this.uniqueName] = count;
                this.Write();
            }
        }

        /// <summary>
        /// Dispose (or not) of the instance.
        /// </summary>
        /// <param name="disposing"> If we're disposing
        /// </param>
        private void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // The final value is pushed once on disposal. The dictionary entry is kept, so
                // other instances and later ones continue from it.
                this.Write();
            }

            this.disposed = true;
        }

        /// <summary>
        /// Write metrics to logger
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void Write()
        {
            // The inert counter has neither providers nor a definition, so it publishes nothing.
            if (this.providers == null || this.Definition == null)
            {
                return;
            }

            // This value is what all providers receive for this definition.
            double value = CounterValues[this.uniqueName];

            foreach (var _provider in this.providers)
            {
                _provider.LogCounter(this.Definition, value);
            }
        }
    }
}
