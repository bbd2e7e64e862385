using System.Reactive.Concurrency;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// The Rx schedulers the program runs work on.
    /// </summary>
    public interface ISchedulerProvider
    {
        IScheduler CurrentThread { get; }

        IScheduler Default { get; }

        IScheduler Immediate { get; }

        IScheduler NewThread { get; }

        IScheduler TaskPool { get; }
    }
}
