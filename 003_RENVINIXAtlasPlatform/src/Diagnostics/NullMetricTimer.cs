/*
 * Timer that does nothing: Cancel, Pause, Resume, Stop and Dispose are empty, and IsCompleted is
 * always true. Definition is one NullMetricDefinition made in the constructor.
 */
namespace RENVINIX.Atlas.Platform.Diagnostics
{
    using RENVINIX.Atlas.Api.Diagnostics;

    internal sealed class NullMetricTimer : IMetricTimer
    {
        private readonly IMetricDefinition nullDefinition;

        public NullMetricTimer()
        {
            this.nullDefinition = new NullMetricDefinition();
        }

        /// <summary>
        /// Stored as set, but never read by this class.
        /// </summary>
        public string[] AdditionalInformation { get; set; }

        public IMetricDefinition Definition
        {
            get { return this.nullDefinition; }
        }

        public bool IsCompleted
        {
            get { return true; }
        }

        public void Cancel()
        {
        }

        public void Dispose()
        {
        }

        public void Pause()
        {
        }

        public void Resume()
        {
        }

        public void Stop()
        {
        }
    }
}
