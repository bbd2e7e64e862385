/*
 * Processor settings: concurrency and processing modes, the processor type and a work throttler;
 * ConcurrencyMode defaults to Allowed.
 */
namespace RENVINIX.Atlas.Api.Work
{
    public interface IProcessorOptions
    {
        ConcurrencyMode ConcurrencyMode { get; }

        ProcessingMode ProcessingMode { get; }

        ProcessorType ProcessorType { get; }

        IWorkThrottler WorkThrottler { get; }
    }
}
