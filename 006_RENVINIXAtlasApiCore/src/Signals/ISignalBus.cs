using System;
using System.Reactive.Concurrency;
using System.Threading.Tasks;

namespace RENVINIX.Atlas.Api.Core.Signals
{
    public interface ISignalBus : IDisposable
    {
        /// <summary>
        /// The observable signals
        /// </summary>
        IObservable<ISignal> Signals { get; }

        /// <summary>
        /// Scheduler used by the Subscribe overloads that have no explicit observe scheduler.
        /// </summary>
        IScheduler UiScheduler { get; }

        /// <summary>
        /// Sends the signal
        /// </summary>
        void Send<T>(T signal) where T : ISignal;

        /// <summary>
        /// Sends the signal asynchronously
        /// </summary>
        Task SendAsync<T>(T signal) where T : ISignal;

        /// <summary>
        /// Convenience method for filtering the signals and preferring subscription on main thread
        /// </summary>
        IDisposable Subscribe<T>(Action<T> action) where T : ISignal;

        /// <summary>
        /// Convenience method for filtering the signals and preferring subscription on main thread
        /// </summary>
        IDisposable Subscribe<T>(Action<T> action, IScheduler observeOnScheduler) where T : ISignal;

        /// <summary>
        /// Convenience method for filtering the signals
        /// </summary>
        IDisposable Subscribe<T>(Action<T> action, Predicate<T> filter, IScheduler observeOnScheduler) where T : ISignal;

        /// <summary>
        /// Convenience method for filtering the signals
        /// </summary>
        IDisposable Subscribe<T>(Action<T> action, IScheduler observeOnScheduler, IScheduler subscribeOnScheduler) where T : ISignal;

        /// <summary>
        /// Convenience method for filtering the signals. Prefers UI scheduler for execution of the Action
        /// </summary>
        IDisposable Subscribe<T>(Action<T> action, Predicate<T> filter) where T : ISignal;

        /// <summary>
        /// Convenience method for filtering the signals
        /// </summary>
        IDisposable Subscribe<T>(Action<T> action, Predicate<T> filter, IScheduler observeOnScheduler,
            IScheduler subscribeOnScheduler) where T : ISignal;
    }
}
