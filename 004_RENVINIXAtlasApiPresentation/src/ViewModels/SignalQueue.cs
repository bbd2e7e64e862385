using System.Collections.Concurrent;
using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Presentation.ViewModels
{
    /// <summary>
    /// A thread-safe first-in first-out queue of signals, drained in batches into a caller's array.
    /// </summary>
    public sealed class SignalQueue
    {
        private readonly ConcurrentQueue<ISignal> queue = new ConcurrentQueue<ISignal>();

        public void Enqueue(ISignal signal)
        {
            queue.Enqueue(signal);
        }

        /// <summary>
        /// Moves up to <paramref name="count"/> signals, oldest first, into the start of
        /// <paramref name="signals"/> and returns how many were moved.
        /// </summary>
        public int Dequeue(ISignal[] signals, int count)
        {
            var dequeued = 0;
            while (dequeued < count && queue.TryDequeue(out var signal))
            {
                signals[dequeued++] = signal;
            }

            return dequeued;
        }
    }
}
