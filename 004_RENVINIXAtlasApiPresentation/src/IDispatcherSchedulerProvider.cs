using System.Reactive.Concurrency;
using System.Windows.Threading;

namespace RENVINIX.Atlas.Api.Presentation
{
    /// <summary>
    /// Represents a provider for multiple dispatchers.
    /// </summary>
    public interface IDispatcherSchedulerProvider : ISchedulerProvider
    {
        /// <summary>
        /// Runs work on a background dispatcher, away from the UI thread.
        /// </summary>
        IScheduler BackgroundDispatcher { get; }

        /// <summary>
        /// Runs work on the UI dispatcher.
        /// </summary>
        IScheduler Dispatcher { get; }

        /// <summary>
        /// Gets a dispatcher that is used for THE RARE cases where you want immediate execution (i.e. IObserveOn(ImmediateDispatcher))
        /// </summary>
        DispatcherSynchronizationContext ImmediateDispatcher { get; }
    }
}
