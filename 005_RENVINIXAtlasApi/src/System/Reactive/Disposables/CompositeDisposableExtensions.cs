namespace System.Reactive.Disposables
{
    using System.Reactive.Concurrency;
    using RENVINIX.Atlas.Api.Core.Signals;

    /// <summary>
    /// Extensions to <see cref="CompositeDisposable"/>
    /// </summary>
    public static class CompositeDisposableExtensions
    {
        /// <summary>
        /// Adds a subscription on the default thread.
        /// </summary>
        /// <typeparam name="T">The signal type.</typeparam>
        /// <param name="disposables">The composite disposable collection.</param>
        /// <param name="signalBus">The signal bus.</param>
        /// <param name="action">The subscription method.</param>
        /// <returns>The executing composite disposable.</returns>
        public static CompositeDisposable AddSubscription<T>(this CompositeDisposable disposables,
            ISignalBus signalBus, Action<T> action) where T : ISignal
        {
            // The composite owns the subscription, so disposing the composite ends it. If the
            // composite is already disposed, Add disposes the subscription at once. Returning the
            // composite lets calls be chained.
            disposables.Add(signalBus.Subscribe(action));
            return disposables;
        }

        /// <summary>
        /// Adds a subscription on the UI thread.
        /// </summary>
        /// <typeparam name="T">The signal type.</typeparam>
        /// <param name="disposables">The composite disposable collection.</param>
        /// <param name="signalBus">The signal bus.</param>
        /// <param name="action">The subscription method.</param>
        /// <returns>The executing composite disposable.</returns>
        public static CompositeDisposable AddSubscriptionOnUiThread<T>(this CompositeDisposable disposables,
            ISignalBus signalBus, Action<T> action) where T : ISignal
        {
            // The action is delivered on signalBus.UiScheduler instead of the default thread.
            disposables.Add(signalBus.Subscribe(action, signalBus.UiScheduler));
            return disposables;
        }

        /// <summary>
        /// Adds a subscription on the default thread.
        /// </summary>
        /// <typeparam name="T">The signal type.</typeparam>
        /// <param name="disposables">The composite disposable collection.</param>
        /// <param name="signalBus">The signal bus.</param>
        /// <param name="action">The subscription method.</param>
        /// <param name="filter">The subscription filter to apply.</param>
        /// <returns>The executing composite disposable.</returns>
        public static CompositeDisposable AddSubscription<T>(this CompositeDisposable disposables,
            ISignalBus signalBus, Action<T> action, Predicate<T> filter) where T : ISignal
        {
            // The filter is handed to the bus together with the action in one Subscribe call.
            disposables.Add(signalBus.Subscribe(action, filter));
            return disposables;
        }

        /// <summary>
        /// Adds a subscription on the specified scheduler.
        /// </summary>
        /// <typeparam name="T">The signal type.</typeparam>
        /// <param name="disposables">The composite disposable collection.</param>
        /// <param name="signalBus">The signal bus.</param>
        /// <param name="action">The subscription method.</param>
        /// <param name="scheduler">The thread where the method is called.</param>
        /// <returns>The executing composite disposable.</returns>
        public static CompositeDisposable AddSubscription<T>(this CompositeDisposable disposables,
            ISignalBus signalBus, Action<T> action, IScheduler scheduler) where T : ISignal
        {
            // The scheduler is passed to the bus as given and decides where the action runs.
            disposables.Add(signalBus.Subscribe(action, scheduler));
            return disposables;
        }

        /// <summary>
        /// Adds a subscription on the specified scheduler.
        /// </summary>
        /// <typeparam name="T">The signal type.</typeparam>
        /// <param name="disposables">The composite disposable collection.</param>
        /// <param name="signalBus">The signal bus.</param>
        /// <param name="action">The subscription method.</param>
        /// <param name="filter">The subscription filter to apply.</param>
        /// <param name="scheduler">The thread where the method is called.</param>
        /// <returns>The executing composite disposable.</returns>
        public static CompositeDisposable AddSubscription<T>(this CompositeDisposable disposables,
            ISignalBus signalBus, Action<T> action, Predicate<T> filter, IScheduler scheduler) where T : ISignal
        {
            // This overload passes both the filter and the scheduler in a single Subscribe call.
            disposables.Add(signalBus.Subscribe(action, filter, scheduler));
            return disposables;
        }
    }
}
