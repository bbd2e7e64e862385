using System;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Queues items and runs an action over them.
    /// </summary>
    public interface IQueueProcessor<T>
    {
        void Enqueue(T item);

        void Execute(Action<T> action);
    }
}
