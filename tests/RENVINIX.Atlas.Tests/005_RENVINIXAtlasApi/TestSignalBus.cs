/*
 * Implements the signal bus over one Rx subject. Send pushes a signal synchronously to every
 * current subscriber, and each Subscribe overload filters the stream by type, and by predicate
 * where one is given. All scheduler arguments are ignored and the UI scheduler runs work at once,
 * so a test's asserts after a Send already see what every handler did.
 */
namespace RENVINIX.Atlas.Tests.Api;

using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using RENVINIX.Atlas.Api.Core.Signals;

/// <summary>
/// An in-process signal bus for tests: signals go straight to the subscribers on the sending thread.
/// </summary>
public sealed class TestSignalBus : ISignalBus
{
    /// <summary>
    /// A plain Subject keeps no history: a subscriber added after a Send does not receive the
    /// earlier signals.
    /// </summary>
    private readonly Subject<ISignal> signals = new();

    public IObservable<ISignal> Signals => this.signals;

    public IScheduler UiScheduler => ImmediateScheduler.Instance;

    public void Dispose() => this.signals.Dispose();

    public void Send<T>(T signal) where T : ISignal => this.signals.OnNext(signal);

    /// <summary>
    /// The returned task is already complete because the handlers ran inside Send.
    /// </summary>
    public Task SendAsync<T>(T signal) where T : ISignal
    {
        this.Send(signal);
        return Task.CompletedTask;
    }

    public IDisposable Subscribe<T>(Action<T> action) where T : ISignal => this.signals.OfType<T>().Subscribe(action);

    /// <summary>
    /// The scheduler overloads fall through to the unscheduled ones, so delivery stays on the
    /// sending thread.
    /// </summary>
    public IDisposable Subscribe<T>(Action<T> action, IScheduler observeOnScheduler) where T : ISignal => this.Subscribe(action);

    public IDisposable Subscribe<T>(Action<T> action, Predicate<T> filter, IScheduler observeOnScheduler) where T : ISignal => this.Subscribe(action, filter);

    public IDisposable Subscribe<T>(Action<T> action, IScheduler observeOnScheduler, IScheduler subscribeOnScheduler) where T : ISignal => this.Subscribe(action);

    /// <summary>
    /// The predicate runs before the action, so a signal it rejects never reaches the handler.
    /// </summary>
    public IDisposable Subscribe<T>(Action<T> action, Predicate<T> filter) where T : ISignal =>
        this.signals.OfType<T>().Where(s => filter(s)).Subscribe(action);

    public IDisposable Subscribe<T>(Action<T> action, Predicate<T> filter, IScheduler observeOnScheduler, IScheduler subscribeOnScheduler) where T : ISignal =>
        this.Subscribe(action, filter);
}
