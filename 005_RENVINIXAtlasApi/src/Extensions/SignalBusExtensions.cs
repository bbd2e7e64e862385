/*
 * Adds helpers to ISignalBus. One ties a subscription to a CompositeDisposable, and the others
 * await a given number of matching signals with a timeout. The sender-based wait builds a filter
 * on each signal's Data and delegates to the general wait. The general wait returns false when
 * matching signals stop arriving in time.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Extensions
{
    public static class SignalBusExtensions
    {
        /// <summary>
        /// Timeout applies this limit to each gap between matching signals, counted from
        /// subscription, not to the wait as a whole.
        /// </summary>
        private const int SignalTimeoutInSeconds = 1;

        public static void Subscribe<T>(this ISignalBus signalBus, CompositeDisposable disposables,
                                        Action<T> action)
            where T : ISignal
        {
            // Disposing disposables ends this subscription along with the others it holds.
            disposables.Add(signalBus.Subscribe(action));
        }

        public static async Task<bool> WaitForSignalOfType<TSignal>(this ISignalBus signalBus, Func<TSignal, bool> filter,
                                                                    int expectedNumberOfSignals)
            where TSignal : ISignal
        {
            try
            {
                // Keeps matching signals and moves them to the dispatcher of the calling thread.
                // The wait fails if any gap exceeds one second, and otherwise completes with the
                // last of the first expectedNumberOfSignals. For example, with 3 expected, the
                // third match ends the wait.
                await
                    ((Func<Task<TSignal>>)(async () =>
                        await
                            signalBus.Signals.OfType<TSignal>()
                                     .Where(filter)
                                     .ObserveOn(DispatcherScheduler.Current)
                                     .Timeout(TimeSpan.FromSeconds(SignalTimeoutInSeconds))
                                     .Take(expectedNumberOfSignals)
                                     .LastAsync()))
                        ();
            }
            catch (TimeoutException)
            {
                // Only a timeout maps to false; any other exception reaches the caller.
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        public static async Task<bool> WaitForSignalOfType<TSignal, TSender>(this ISignalBus signalBus, TSender sender,
                                                                             int expectedNumberOfSignals = 1)
            where TSignal : SignalBase<TSender>
        {
            // Matches signals whose Data equals sender; the default of 1 waits for the first such
            // signal.
            return
                await
                    WaitForSignalOfType(signalBus, (TSignal s) => sender.Equals(s.Data), expectedNumberOfSignals);
        }
    }
}
