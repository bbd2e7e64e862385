/*
 * Publishes signals through one Rx subject and lets callers subscribe by signal type, optionally
 * with a predicate and with schedulers for delivery and for subscription. Every Subscribe overload
 * passes its subscription through TrackSubscription. That method counts live subscriptions per
 * handler method in a lock-guarded dictionary, and disposing the returned handle also lowers that
 * count. Send delivers on the caller's thread, while SendAsync delivers inside a started task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Signals;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace RENVINIX.Atlas.Platform.Signals
{
    /// <summary>
    /// <see cref="ISubscriptionTrackingSignalBus"/> implementation based on <see cref="Subject{T}"/>.
    /// [Semantics]
    /// - Late subscribers (i.e. subscription after <see cref="Send{T}(T)"/>)
    /// will NOT receive messages, since <see cref="Subject{T}"/> does not cache/replay messages
    /// 
    /// This implementation also keeps track of subscribers
    /// </summary>
    internal sealed class SubscriptionTrackingSignalBus : ISubscriptionTrackingSignalBus
    {
        /// <summary>
        /// All subscribers share this one hot subject, and each Subscribe chain filters the stream
        /// by type.
        /// </summary>
        private readonly Subject<ISignal> signals;
        private readonly IScheduler uiScheduler;
        private bool disposed;

        public IObservable<ISignal> Signals => signals;

        private readonly object subscriptionCountLock = new object();
        /// <summary>
        /// Maps each key from GenerateSubscriptionKey to its live count. Every read and write
        /// happens under subscriptionCountLock.
        /// </summary>
        private readonly Dictionary<string, SubscriberCount> subscriptionCounts = new Dictionary<string, SubscriberCount>();

        public SubscriptionTrackingSignalBus()
        {
            signals = new Subject<ISignal>();
            // UiScheduler runs work on the dispatcher of the thread that constructs the bus.
            uiScheduler = new DispatcherScheduler(System.Windows.Threading.Dispatcher.CurrentDispatcher);
        }

        /// <summary>
        /// The scheduler is bound once to the dispatcher of the thread that built the bus,
        /// so it is the same whichever thread reads it.
        /// </summary>
        public IScheduler UiScheduler => uiScheduler;

        public void Dispose()
        {
            Dispose(true);
        }

        public void Send<T>(T signal) where T : ISignal
        {
            // Subscribers without ObserveOn run synchronously inside OnNext, so Send returns only
            // after their handlers finish.
            signals.OnNext(signal);
        }

        public async Task SendAsync<T>(T signal) where T : ISignal
        {
            // The awaited task completes once OnNext returns, which is after handlers without
            // ObserveOn have run on the task's thread.
            await Task.Factory.StartNew(() => signals.OnNext(signal));
        }

        public IDisposable Subscribe<T>(Action<T> action) where T : ISignal
        {
            // Because the type is checked before the cast, signals of other types are skipped and
            // the cast cannot fail.
            var subscription = Signals
                .Where(s => s is T)
                .Subscribe(n => action((T)n));
            return TrackSubscription(subscription, action);
        }

        public IDisposable Subscribe<T>(Action<T> action, IScheduler observeOnScheduler)
            where T : ISignal
        {

            var subscription = Signals
                .Where(s => s is T)
                .ObserveOn(observeOnScheduler)
                .Subscribe(n => action((T)n));
            return TrackSubscription(subscription, action);
        }

        public IDisposable Subscribe<T>(Action<T> action, IScheduler observeOnScheduler,
                                        IScheduler subscribeOnScheduler)
            where T : ISignal
        {
            // ObserveOn moves handler calls to observeOnScheduler, while SubscribeOn schedules the
            // attachment to the subject. Signals sent before that scheduled attachment happens are
            // not received.
            var subscription = Signals
                .Where(s => s is T)
                .ObserveOn(observeOnScheduler)
                .SubscribeOn(subscribeOnScheduler)
                .Subscribe(n => action((T)n));
            return TrackSubscription(subscription, action);
        }

        public IDisposable Subscribe<T>(Action<T> action, Predicate<T> filter) where T : ISignal
        {
            // The predicate runs only after the type check passes, on the sending thread and
            // before any ObserveOn hop.
            var subscription = Signals
                .Where(s => s is T && filter((T)s))
                .Subscribe(n => action((T)n));
            return TrackSubscription(subscription, action);
        }

        public IDisposable Subscribe<T>(Action<T> action, Predicate<T> filter,
                                        IScheduler observeOnScheduler) where T : ISignal
        {
            var subscription = Signals
                .Where(s => s is T && filter((T)s))
                .ObserveOn(observeOnScheduler)
                .Subscribe(n => action((T)n));
            return TrackSubscription(subscription, action);
        }

        public IDisposable Subscribe<T>(Action<T> action, Predicate<T> filter,
                                        IScheduler observeOnScheduler, IScheduler subscribeOnScheduler)
            where T : ISignal
        {
            var subscription = Signals
                .Where(s => s is T && filter((T)s))
                .ObserveOn(observeOnScheduler)
                .SubscribeOn(subscribeOnScheduler)
                .Subscribe(n => action((T)n));
            return TrackSubscription(subscription, action);
        }

        public void PrintSubscriptions()
        {
            lock (subscriptionCountLock)
            {
                // Reads the counts under the lock, highest count first, with ties ordered by key.
                foreach (var subscriber in subscriptionCounts.Values.OrderByDescending(s => s.Count).ThenBy(s => s.Subscriber))
                {
                }
            }
        }

        private void Dispose(bool disposing)
        {
            // The flag makes repeat Dispose calls do nothing once the subject has been disposed.
            if (!disposed)
            {
                if (disposing)
                {
                    signals.Dispose();
                }
                disposed = true;
            }
        }

        private string GenerateSubscriptionKey<T>(Action<T> action)
        {
            // The key is the declaring type name, a space, then the method signature text. All
            // handlers bound to the same method therefore share one count, whatever their target
            // instance.
            return $"{action.Method.DeclaringType} {action.Method}";
        }

        private IDisposable TrackSubscription<T>(IDisposable subscription, Action<T> action)
        {
            lock (subscriptionCountLock)
            {
                var key = GenerateSubscriptionKey(action);
                if (!subscriptionCounts.ContainsKey(key))
                    subscriptionCounts.Add(key, new SubscriberCount(key));
                subscriptionCounts[key].Count++;
            }

            var disposable = Disposable.Create(() =>
            {
                lock (subscriptionCountLock)
                {
                    var key = GenerateSubscriptionKey(action);
                    // A decrement leaves an entry at zero in the dictionary rather than removing
                    // it.
                    if (!subscriptionCounts.TryGetValue(key, out var counter))
                        return;
                    counter.Count--;
                }
            });

            // Disposing the composite ends the Rx subscription first and then runs the decrement.
            return new CompositeDisposable(subscription, disposable);
        }

        /// <summary>
        /// Holds a mutable counter per key, and Count is changed only inside the bus's lock.
        /// </summary>
        private class SubscriberCount
        {
            public SubscriberCount(string subscriber)
            {
                Subscriber = subscriber;
            }

            public int Count { get; set; }

            public string Subscriber { get; }
        }
    }
}
