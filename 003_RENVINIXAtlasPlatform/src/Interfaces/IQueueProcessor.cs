using System;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Collects items and drains them with one action on a background thread.
    /// </summary>
    public interface IQueueProcessor<T>
    {
        void Enqueue(T item);

        void Execute(Action<T> action);
    }
}
