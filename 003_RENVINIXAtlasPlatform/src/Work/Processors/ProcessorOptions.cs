/*
 * Immutable bundle of the settings ProcessorBase reads: where work runs, which indexed item in a
 * batch is processed, what happens when other long-running work or the throttler blocks it, and
 * the optional throttler.
 */
using RENVINIX.Atlas.Api.Work;

namespace RENVINIX.Atlas.Platform.Work.Processors
{
    internal class ProcessorOptions : IProcessorOptions
    {
        public ProcessorOptions(ProcessorType processorType, ProcessingMode processingMode, ConcurrencyMode concurrencyMode, IWorkThrottler workThrottler)
        {
            ProcessorType = processorType;
            ProcessingMode = processingMode;
            ConcurrencyMode = concurrencyMode;
            WorkThrottler = workThrottler;
        }

        #region Public

        public ConcurrencyMode ConcurrencyMode { get; }

        public ProcessingMode ProcessingMode { get; }

        public ProcessorType ProcessorType { get; }

        /// <summary>
        /// May be null; ProcessorBase then treats work as allowed to proceed.
        /// </summary>
        public IWorkThrottler WorkThrottler { get; }

        #endregion
    }
}
