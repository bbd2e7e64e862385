/*
 * Supplies the Rx schedulers the platform uses. The library's shared schedulers are returned
 * directly, while the new-thread and task-pool schedulers are created on first request and then
 * reused.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Concurrency;
using System.Threading;
using System.Threading.Tasks;
using RENVINIX.Atlas.Api;

namespace RENVINIX.Atlas.Platform
{
    [ExcludeFromCodeCoverage]
    internal class SchedulerProvider : ISchedulerProvider
    {
        private readonly Lazy<IScheduler> newThreadScheduler;
        private readonly Lazy<IScheduler> taskPool;

        public SchedulerProvider()
        {
            // Threads are marked as background threads, so pending scheduled work does not keep
            // the process alive when it exits.
            newThreadScheduler = new Lazy<IScheduler>(() => new NewThreadScheduler(start => new Thread(start) { IsBackground = true }));
            taskPool = new Lazy<IScheduler>(() => new TaskPoolScheduler(Task.Factory));
        }

        public IScheduler CurrentThread => Scheduler.CurrentThread;
        public IScheduler Default => Scheduler.Default;
        public IScheduler Immediate => Scheduler.Immediate;
        public IScheduler NewThread => newThreadScheduler.Value;
        public IScheduler TaskPool => taskPool.Value;
    }
}
