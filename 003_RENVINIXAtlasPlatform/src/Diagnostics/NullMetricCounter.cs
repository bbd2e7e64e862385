/*
 * Stands in for an IMetricCounter: every change is ignored, and Definition is a placeholder
 * definition created once per instance.
 */
namespace RENVINIX.Atlas.Platform.Diagnostics
{
    using RENVINIX.Atlas.Api.Diagnostics;

    internal sealed class NullMetricCounter : IMetricCounter
    {
        public NullMetricCounter()
        {
            Definition = new NullMetricCounterDefinition();
        }

        public IMetricCounterDefinition Definition { get; private set; }

        public void Decrement()
        {
        }

        public void DecrementBy(int count)
        {
        }

        /// <summary>
        /// Returns zero whatever was earlier passed to Increment, SetValue or the other methods.
        /// </summary>
        public double GetCurrentValue()
        {
            return 0;
        }

        public void Increment()
        {
        }

        public void IncrementBy(int count)
        {
        }

        public void IncrementBySuppressWrite(int count)
        {
        }

        public void SetValue(int count)
        {
        }
    }
}
