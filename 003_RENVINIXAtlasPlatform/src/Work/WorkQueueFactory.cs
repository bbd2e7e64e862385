/*
 * Creates a new WorkQueue on every Create call. Each queue shares the single dispatcher scheduler
 * provider given to the factory, which processors use to schedule dispatcher and task-pool work.
 */
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Work;

namespace RENVINIX.Atlas.Platform.Work
{
    internal sealed class WorkQueueFactory : IWorkQueueFactory
    {
        public WorkQueueFactory(IDispatcherSchedulerProvider dispatcherSchedulerProvider) => this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;

        public IWorkQueue Create() => new WorkQueue(dispatcherSchedulerProvider);

        #region Fields

        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;

        #endregion
    }
}
