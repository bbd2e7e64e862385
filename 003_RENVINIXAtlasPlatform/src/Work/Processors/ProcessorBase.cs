/*
 * Runs work items for one processor and decides, per item, whether to run it now, drop it or hand
 * it back to the queue for requeueing. Process gates an item through CanProcess, fills the shared
 * Context, then runs the item inline, on the dispatcher or on the task pool. Scheduled work goes
 * through DoWork, which reports completion to the queue. An optional updater runs on the
 * dispatcher after processing. The two in-progress flags and currentTask, with padLock guarding
 * currentTask, track the processor's long-running step.
 */
using System;
using System.Reactive.Concurrency;
using System.Threading;

using RENVINIX.Atlas.Api.Work;

namespace RENVINIX.Atlas.Platform.Work.Processors
{
    internal abstract class ProcessorBase : IProcessor
    {
        /// <summary>
        /// Indexes start at -1, so the first SetIndex after construction or a reset becomes
        /// FirstIndex.
        /// </summary>
        protected ProcessorBase(Guid workId, IProcessorOptions options, Action updater)
        {
            this.updater = updater;
            Context = new ProcessorContext(workId, options);
            ResetIndexes();
        }

        #region Public

        public int FirstIndex { get; private set; }

        /// <summary>
        /// Stays true from scheduling until OnCompleteLongRunningWork clears the flags; DoWork
        /// finishing does not clear them.
        /// </summary>
        public bool IsLongRunningWorkInProgress => isProcessorInProgress || isUpdaterInProgress;

        public int LastIndex { get; private set; }

        public IProcessorOptions Options => Context.Options;

        /// <summary>
        /// Only a scheduled step that DoWork has not yet claimed is disposed and reported here.
        /// Once DoWork has taken currentTask, its own finally block reports completion, so each
        /// scheduled step is reported once.
        /// </summary>
        public void Cancel(IWorkQueueInternal workQueue)
        {
            lock (padLock)
            {
                if (currentTask is { })
                {
                    currentTask.Dispose();
                    currentTask = null;
                    workQueue.OnLongRunningWorkCompleted(this);
                }
            }
        }

        /// <summary>
        /// Returns false only when processor completion leads straight into scheduling the updater;
        /// a cancelled completion clears both flags and never schedules the updater.
        /// </summary>
        public bool OnCompleteLongRunningWork(IWorkQueueInternal workQueue, bool cancelled)
        {
            if (cancelled)
            {
                isProcessorInProgress = false;
                isUpdaterInProgress = false;
            }
            else
            {
                if (isUpdaterInProgress)
                {
                    isUpdaterInProgress = false;
                }
                else
                {
                    if (isProcessorInProgress)
                    {
                        isProcessorInProgress = false;
                        if (CanUpdate())
                        {
                            UpdateOnDispatcher(workQueue);
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        public void Process(IWorkQueueInternal workQueue, IWork work, int workIndex, CancellationToken token)
        {
            // Read before CanProcess, so the gate and Context see the same queue-wide state.
            var isAnyLongRunningWorkInProgress = workQueue.IsLongRunningWorkInProgress;

            if (!CanProcess(workQueue, work, workIndex, isAnyLongRunningWorkInProgress, token, out var isFirst, out var isLast))
            {
                return;
            }

            Context.IsFirst = isFirst;
            Context.IsLast = isLast;
            Context.IsLongRunningWorkInProgress = isAnyLongRunningWorkInProgress;
            Context.Token = token;

            // Any type other than Dispatcher or TaskPool, including Self, runs on the calling
            // thread.
            switch (Options.ProcessorType)
            {
                case ProcessorType.Dispatcher:
                    ProcessOnDispatcher(workQueue, work);
                    break;
                case ProcessorType.TaskPool:
                    ProcessOnTaskPool(workQueue, work);
                    break;
                default:
                    ProcessOnCurrentThread(workQueue, work);
                    break;
            }
        }

        public void ResetIndexes()
        {
            FirstIndex = -1;
            LastIndex = -1;
        }

        /// <summary>
        /// Example: after ResetIndexes, calling SetIndex(3), SetIndex(5) and SetIndex(7) gives
        /// FirstIndex 3 and LastIndex 7, so with ProcessingMode.Last only the item at index 7
        /// passes CanProcess.
        /// </summary>
        public void SetIndex(int index)
        {
            if (FirstIndex < 0)
            {
                FirstIndex = index;
            }

            LastIndex = index;
        }

        #endregion

        #region Private

        private bool CanProcess(IWorkQueueInternal workQueue, IWork work, int workIndex, bool isAnyLongRunningWorkInProgress, CancellationToken token, out bool isFirst, out bool isLast)
        {
            // Both out values are set before any check, even when the item is rejected.
            isFirst = FirstIndex == workIndex;
            isLast = LastIndex == workIndex;

            var canProcess = true;

            switch (Options.ProcessingMode)
            {
                case ProcessingMode.First:
                    canProcess = isFirst;
                    break;
                case ProcessingMode.Last:
                    canProcess = isLast;
                    break;
                default:
                    break;
            }

            if (!canProcess)
            {
                return false;
            }

            // While the queue is cancelled, only the item the queue marks for resuming may run,
            // and that item bypasses the token, concurrency, throttle and filter checks.
            if (workQueue.IsCancelled)
            {
                return workQueue.IsResumeProcessor(work.Id);
            }

            if (token.IsCancellationRequested)
            {
                return false;
            }

            // This processor's own step is still running: Concurrent and Requeue hand the item
            // back, and any other mode drops it.
            if (IsLongRunningWorkInProgress)
            {
                if ((Options.ConcurrencyMode == ConcurrencyMode.Concurrent) || (Options.ConcurrencyMode == ConcurrencyMode.Requeue))
                {
                    workQueue.Requeue(this, work);
                }

                return false;
            }

            // Long-running work elsewhere in the queue blocks every mode except Concurrent, and
            // only Requeue keeps the item.
            if (isAnyLongRunningWorkInProgress && (Options.ConcurrencyMode != ConcurrencyMode.Concurrent))
            {
                if (Options.ConcurrencyMode == ConcurrencyMode.Requeue)
                {
                    workQueue.Requeue(this, work);
                }

                return false;
            }

            // A null throttler never blocks.
            if (!(Options.WorkThrottler?.CanWorkProceed ?? true))
            {
                if ((Options.ConcurrencyMode == ConcurrencyMode.Concurrent) || (Options.ConcurrencyMode == ConcurrencyMode.Requeue))
                {
                    workQueue.Requeue(this, work);
                }

                return false;
            }

            // The filter runs last, so it is consulted only for items that passed every other
            // check; results other than Continue and Skip requeue the item.
            switch (work.Filter())
            {
                case ProcessorFilterResult.Continue:
                    return true;
                case ProcessorFilterResult.Skip:
                    return false;
                default:
                    workQueue.Requeue(this, work);
                    return false;
            }
        }

        /// <summary>
        /// Example: with a mode other than First, items at indexes 3 to 7 run the updater only
        /// after the item at 7, where IsLast is true; with First the updater follows the first
        /// item.
        /// </summary>
        private bool CanUpdate() => (updater is { }) && ((Options.ProcessingMode == ProcessingMode.First) || Context.IsLast);

        private void DoWork(IWorkQueueInternal workQueue, Action work)
        {
            lock (padLock)
            {
                // A null task means Cancel already disposed and reported this step, so nothing is
                // run or reported again.
                if (currentTask is null)
                {
                    return;
                }

                currentTask = null;
            }

            try
            {
                // A cancelled token skips the work but still reports completion.
                if (!Context.Token.IsCancellationRequested)
                {
                    work();
                }
            }
            finally
            {
                workQueue.OnLongRunningWorkCompleted(this);
            }
        }

        private void ProcessOnCurrentThread(IWorkQueueInternal workQueue, IWork work)
        {
            // Self marks the step as long-running before running it inline, and leaves its
            // completion and any updater to OnCompleteLongRunningWork.
            if (Options.ProcessorType == ProcessorType.Self)
            {
                workQueue.OnLongRunningWorkStarted();
                isProcessorInProgress = true;
            }

            work.Process();

            // Other inline types start the updater at once, because processing has already
            // finished.
            if ((Options.ProcessorType != ProcessorType.Self) && CanUpdate())
            {
                workQueue.OnLongRunningWorkStarted();
                UpdateOnDispatcher(workQueue);
            }
        }

        private void ProcessOnDispatcher(IWorkQueueInternal workQueue, IWork work)
        {
            workQueue.OnLongRunningWorkStarted();
            // The flag stays set after DoWork finishes; OnCompleteLongRunningWork clears it and
            // may then schedule the updater.
            isProcessorInProgress = true;

            lock (padLock)
            {
                // currentTask is assigned under padLock, the lock that DoWork and Cancel take
                // before reading it.
                currentTask = workQueue.DispatcherSchedulerProvider.Dispatcher.Schedule(() => DoWork(workQueue, work.Process));
            }
        }

        private void ProcessOnTaskPool(IWorkQueueInternal workQueue, IWork work)
        {
            workQueue.OnLongRunningWorkStarted();
            isProcessorInProgress = true;

            lock (padLock)
            {
                currentTask = workQueue.DispatcherSchedulerProvider.TaskPool.Schedule(() => DoWork(workQueue, work.Process));
            }
        }

        /// <summary>
        /// The updater always runs on the dispatcher, whatever the ProcessorType, and this method
        /// does not itself signal a start to the queue.
        /// </summary>
        private void UpdateOnDispatcher(IWorkQueueInternal workQueue)
        {
            isUpdaterInProgress = true;

            lock (padLock)
            {
                currentTask = workQueue.DispatcherSchedulerProvider.Dispatcher.Schedule(() => DoWork(workQueue, updater));
            }
        }

        #endregion

        #region Fields

        protected readonly ProcessorContext Context;

        private readonly object padLock = new object();
        private readonly Action updater;
        private bool isProcessorInProgress;
        private bool isUpdaterInProgress;
        /// <summary>
        /// Handle of the scheduled step that DoWork has not yet claimed; null when nothing is
        /// pending.
        /// </summary>
        private IDisposable currentTask;

        #endregion
    }
}
