/*
 * Extends the public work queue with hooks that IProcessor methods receive. Long-running work is
 * bracketed by OnLongRunningWorkStarted and OnLongRunningWorkCompleted, the latter naming the
 * finishing processor. Requeue takes a processor with its work, and IsResumeProcessor checks a
 * work id.
 */
namespace RENVINIX.Atlas.Platform.Work
{
    using System;
    using RENVINIX.Atlas.Platform.Work.Processors;
    using RENVINIX.Atlas.Api.Work;
    using RENVINIX.Atlas.Api.Presentation;

    internal interface IWorkQueueInternal : IWorkQueue, IWorkQueueStatistics
    {
        bool IsLongRunningWorkInProgress { get; }

        void OnLongRunningWorkStarted();
        void OnLongRunningWorkCompleted(IProcessor processor);

        IDispatcherSchedulerProvider DispatcherSchedulerProvider { get; }

        void Requeue(IProcessor processor, IWork work);

        bool IsResumeProcessor(Guid workId);
    }
}
