using RENVINIX.Atlas.Api.Core.Signals;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

using System;

namespace RENVINIX.Atlas.Platform.Signals
{
    /// <summary>
    /// SignalBus provides a central location for sending and receiving messages in an application.
    /// It uses Reactive, and is inspired by the Mediator pattern.
    ///
    /// These messages, aka signals, are best sent asynchronously, but can be sent synchronously as well.
    ///
    /// To send a message, call SendAsync(T signal) where T : ISignal. Pass in a signal object.
    ///
    /// To listen for messages, call Subscribe() passing in a Lambda
    /// expression. It will get executed when a signal of the type requested is detected. There are
    /// several overloaded version of subscribe that take as their second parameter a "Filter" - that is defined
    /// as a Predicate of the object type you are listening for, allowing you to request only signals that
    /// meet some additional criteria.
    /// </summary>
    internal sealed class SignalBus
        : ISignalBus
    {
        /// <summary>
        /// The single subject that every signal passes through. Each subscription filters it by
        /// type.
        /// </summary>
        private readonly Subject<ISignal> signals;
        private bool disposed;

        /// <summary>
        /// Creates the Signal Bus with an empty subject for the signals.
        /// </summary>
        public SignalBus()
        {
            signals = new Subject<ISignal>();
        }

        public IObservable<ISignal> Signals => signals;

        /// <summary>
        /// Resolved on each read from the calling thread's dispatcher, so read it on the UI thread.
        /// </summary>
        public IScheduler UiScheduler => DispatcherScheduler.Current;

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Send a signal synchronously.
        /// </summary>
        /// <typeparam name="T">A Signal object </typeparam>
        /// <param name="signal">Signal to send.</param>
        public void Send<T>(T signal) where T : ISignal
        {
            // OnNext runs every subscriber without a scheduler on the caller's thread before
            // returning. An exception from such a subscriber reaches the sender.
            signals.OnNext(signal);
        }

        /// <summary>
        /// Send a signal asynchronously
        /// </summary>
        /// <typeparam name="T">A Signal object </typeparam>
        /// <param name="signal">Signal to send.</param>
        public async Task SendAsync<T>(T signal) where T : ISignal
        {
            // Publishes from a thread-pool thread. Subscribers without a scheduler run there, and
            // the task completes after they return. Concurrent calls can reach the same subscriber
            // at the same time.
            await Task.Factory.StartNew(() => { signals.OnNext(signal); });
        }

        /// <summary>
        /// Subscribe to a Signal, executing 'action' callback when a Signal is detected.
        /// </summary>
        /// <typeparam name="T">A Signal object </typeparam>
        /// <param name="action">Callback to execute</param>
        public IDisposable Subscribe<T>(Action<T> action) where T : ISignal
        {
            // The type test runs before the cast. A subscription to a base or interface type also
            // receives derived signals.
            return Signals.Where(s => s is T).Subscribe(n => { action((T)n); });
        }

        /// <summary>
        /// Subscribe to a Signal, executing 'action' callback in ObserveOnScheduler Thread when a Signal is detected.
        /// </summary>
        /// <typeparam name="T">A Signal object </typeparam>
        /// <param name="action">Callback to execute</param>
        /// <param name="observeOnScheduler">stype is IScheduler</param>
        public IDisposable Subscribe<T>(Action<T> action, IScheduler observeOnScheduler) where T : ISignal
        {
            // The type test runs on the sender's thread. Only the action moves to the scheduler.
            return Signals.Where(s => s is T).ObserveOn(observeOnScheduler).Subscribe(n => { action((T)n); });
        }

        /// <summary>
        /// Subscribe to a Signal, executing 'action' callback on the observe scheduler and subscribing on the subscribe scheduler.
        /// </summary>
        /// <typeparam name="T">A Signal object </typeparam>
        /// <param name="action">Callback to execute</param>
        /// <param name="observeOnScheduler">stype is IScheduler</param>
        /// <param name="subscribeOnScheduler">stype is IScheduler</param>
        public IDisposable Subscribe<T>(Action<T> action, IScheduler observeOnScheduler, IScheduler subscribeOnScheduler)
            where T : ISignal
        {
            // SubscribeOn moves only the subscribe and unsubscribe calls to that scheduler. The
            // action still runs on observeOnScheduler.
            return Signals.Where(s => s is T).ObserveOn(observeOnScheduler).SubscribeOn(subscribeOnScheduler)
                .Subscribe(n => { action((T)n); });
        }

        /// <summary>
        /// Subscribe to a Signal, executing 'action' callback when a Signal is detected that matches the filter criteria.
        /// </summary>
        /// <typeparam name="T">A Signal object </typeparam>
        /// <param name="action">Callback to execute</param>
        /// <param name="filter">Filter to apply.</param>
        public IDisposable Subscribe<T>(Action<T> action, Predicate<T> filter) where T : ISignal
        {
            // The filter runs on the sender's thread, after the type test, so it only ever sees T.
            return Signals.Where(s => s is T && filter((T)s)).Subscribe(n => { action((T)n); });
        }

        /// <summary>
        /// Subscribe to a Signal, executing 'action' callback on the observe scheduler when a Signal matches the filter criteria.
        /// </summary>
        /// <typeparam name="T">A Signal object </typeparam>
        /// <param name="action">Callback to execute</param>
        /// <param name="filter">Filter to apply.</param>
        /// <param name="observeOnScheduler">stype is IScheduler</param>
        public IDisposable Subscribe<T>(Action<T> action, Predicate<T> filter, IScheduler observeOnScheduler)
            where T : ISignal
        {
            return Signals.Where(s => s is T && filter((T)s)).ObserveOn(observeOnScheduler)
                .Subscribe(n => { action((T)n); });
        }

        /// <summary>
        /// Subscribe to a Signal matching the filter criteria, executing 'action' callback on the observe scheduler and subscribing on the subscribe scheduler.
        /// </summary>
        /// <typeparam name="T">A Signal object </typeparam>
        /// <param name="action">Callback to execute</param>
        /// <param name="filter">Filter to apply.</param>
        /// <param name="observeOnScheduler">stype is IScheduler</param>
        /// <param name="subscribeOnScheduler">stype is IScheduler</param>
        public IDisposable Subscribe<T>(Action<T> action, Predicate<T> filter, IScheduler observeOnScheduler,
            IScheduler subscribeOnScheduler)
            where T : ISignal
        {
            return Signals.Where(s => s is T && filter((T)s)).ObserveOn(observeOnScheduler)
                .SubscribeOn(subscribeOnScheduler).Subscribe(n => { action((T)n); });
        }

        /// <summary>
        /// Once the subject is disposed, later Send and Subscribe calls throw
        /// ObjectDisposedException.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    signals.Dispose();
                }

                disposed = true;
            }
        }
    }
}
