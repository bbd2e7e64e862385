/*
 * Collects items in a thread-safe queue and drains them on a new thread with an action supplied by
 * the caller, letting only one drain run at a time. Enqueue only stores an item, and processing
 * starts only when Execute is called. While a drain runs, further Execute calls return at once and
 * their actions are not used. The running drain picks up the new items with its own action.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive.Concurrency;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;

namespace RENVINIX.Atlas.Platform
{
    internal sealed class QueueProcessor<T> : IQueueProcessor<T>
    {
        private readonly ConcurrentQueue<T> processingQueue = new ConcurrentQueue<T>();
        private readonly ILogger logger;
        private readonly ISchedulerProvider schedulerProvider;
        private readonly object isProcessingQueueFlagLock = new object();
        /// <summary>
        /// Set under isProcessingQueueFlagLock, true from the moment Execute claims the drain until
        /// ProcessQueue finds the queue empty.
        /// </summary>
        private bool isProcessingQueue;

        public QueueProcessor(ILogger logger, ISchedulerProvider schedulerProvider)
        {
            this.logger = logger;
            this.schedulerProvider = schedulerProvider;
        }

        public void Enqueue(T item)
        {
            processingQueue.Enqueue(item);
        }

        public void Execute(Action<T> action)
        {
            lock (isProcessingQueueFlagLock)
            {
                if (isProcessingQueue)
                {
                    // A running drain checks the queue again before it ends, so no new one is
                    // started.
                    if (processingQueue.Count == 0)
                    {
                        logger.Trace("Attempted to process empty queue, aborting.");
                        return;
                    }
                    else
                    {
                        return;
                    }
                }

                isProcessingQueue = true;
            }

            logger.Trace("Processing queue...");

            schedulerProvider.NewThread.Schedule(() => ProcessQueue(action));
        }

        private void ProcessQueue(Action<T> action)
        {
            var totalItemsProcessed = 0;

            do
            {
                if (processingQueue.TryDequeue(out var item))
                {
                    action(item);
                    totalItemsProcessed++;
                }
                else
                {
                    // The emptiness check and the clearing of the flag share a lock with Execute.
                    // An item enqueued after the failed dequeue either keeps this loop going or
                    // waits for the next Execute to start a new drain.
                    lock (isProcessingQueueFlagLock)
                    {
                        if (processingQueue.IsEmpty)
                        {
                            isProcessingQueue = false;
                        }
                    }
                }
            } while (isProcessingQueue);

            logger.Trace("Processing DataSourceChanged queue completed - processed {0} items", totalItemsProcessed);
        }
    }
}
