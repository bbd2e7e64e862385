/*
 * Runs a fixed-step update loop on its own thread and collects timing statistics for it. Callers
 * register, unregister, pause, resume or step updateables only by enqueuing work items keyed by
 * the static Guids. The loop drains the work queue at the start of each pass, and the handlers it
 * reaches there change the registration list and lookup. Each pass calls Update with the fixed
 * target period on every updateable that ShouldUpdate allows. It logs any updateable that throws
 * and marks it faulted, then records per-updateable and whole-pass time and pending work in
 * UpdateLoopStats. Disposing cancels the token that the loop checks.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Conversions;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Work;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading;

namespace RENVINIX.Atlas.Platform
{
    using RENVINIX.Atlas.Api.Core.System;

    internal class UpdateLoop : DisposableBase, IUpdateLoop
    {
        /// <summary>
        /// Fixed period passed to every Update call and consumed from the accumulator once per
        /// pass; it is also the whole-pass budget that UpdateLoopStats measures against.
        /// </summary>
        private static readonly TimeSpan TargetElapsedTime = (TimeSpan)60.Hertz();
        /// <summary>
        /// Per-process keys that pair each Enqueue call with the processor added for it in
        /// CreateWorkProcessors, so each public method and its handler must use the same Guid.
        /// </summary>
        private static readonly Guid UpdateablePausedId = Guid.NewGuid();
        private static readonly Guid UpdateableRegisteredId = Guid.NewGuid();
        private static readonly Guid UpdateableResumedId = Guid.NewGuid();
        private static readonly Guid UpdateableSteppedId = Guid.NewGuid();
        private static readonly Guid UpdateableUnregisteredId = Guid.NewGuid();
        private readonly ILogger logger;
        /// <summary>
        /// Keyed by target for the duplicate check on register and the removal on unregister; it
        /// and the list below must hold the same entries, and only the register and unregister
        /// handlers change them.
        /// </summary>
        private readonly Dictionary<IUpdateable, RegisteredUpdateable> registeredUpdateableLookup = new Dictionary<IUpdateable, RegisteredUpdateable>();
        /// <summary>
        /// Ordered list walked each pass, so updateables run in registration order; pause, resume
        /// and step find entries here by InstanceId.
        /// </summary>
        private readonly List<RegisteredUpdateable> registeredUpdateables = new List<RegisteredUpdateable>();
        private readonly IDisposable updateLoop;
        private readonly UpdateLoopStats stats = new UpdateLoopStats(UpdateLoop.TargetElapsedTime);
        private readonly CancellationTokenSource updateLoopCancellationTokenSource = new CancellationTokenSource();
        private readonly IWorkQueue workQueue;

        public UpdateLoop(
            ISchedulerProvider schedulerProvider,
            IThreadNamingHelper threadNamingHelper,
            ILogger logger,
            IWorkQueueFactory workQueueFactory)
        {
            this.logger = logger;
            this.workQueue = workQueueFactory.Create();
            // Processors are added before the loop thread is scheduled, so the first Process call
            // already has every handler in place.
            this.CreateWorkProcessors();
            // Starts the loop on a new scheduler thread named through the helper; the cancellation
            // token is the only exit condition of ExecuteUpdateLoop.
            this.updateLoop = schedulerProvider.NewThread.Schedule(threadNamingHelper.PrependThreadNamingAction("UpdateLoop", () => this.ExecuteUpdateLoop(this.updateLoopCancellationTokenSource.Token)));
        }

        public IUpdateLoopStats Stats
        {
            get
            {
                return this.stats;
            }
        }

        /// <summary>
        /// Only queued, so the effect appears at the start of the next pass; an unknown id is
        /// ignored then.
        /// </summary>
        public void Pause(Guid instanceId)
        {
            this.workQueue.Enqueue(UpdateLoop.UpdateablePausedId, instanceId);
        }

        /// <summary>
        /// Only queued; a second registration of the same object is dropped when processed, and the
        /// name is handed to the RegisteredUpdateable.
        /// </summary>
        public void Register(IUpdateable updateable, string name)
        {
            this.workQueue.Enqueue(UpdateLoop.UpdateableRegisteredId, updateable, name);
        }

        public void Resume(Guid instanceId)
        {
            this.workQueue.Enqueue(UpdateLoop.UpdateableResumedId, instanceId);
        }

        /// <summary>
        /// Takes effect only on an updateable whose stats are Paused, turning it into Stepped.
        /// </summary>
        public void Step(Guid instanceId)
        {
            this.workQueue.Enqueue(UpdateLoop.UpdateableSteppedId, instanceId);
        }

        /// <summary>
        /// Only queued; an object that was never registered is ignored when processed.
        /// </summary>
        public void Unregister(IUpdateable updateable)
        {
            this.workQueue.Enqueue(UpdateLoop.UpdateableUnregisteredId, updateable);
        }

        protected override void OnDisposeManagedResources()
        {
            // Cancelling first lets the loop leave its outer while at the next check, which comes
            // after the current sleep of at most one period.
            this.updateLoopCancellationTokenSource.Cancel();
            this.updateLoop?.Dispose();
        }

        private void CreateWorkProcessors()
        {
            this.workQueue.AddProcessor<IUpdateable, string>(UpdateLoop.UpdateableRegisteredId, this.HandleUpdateableRegistered);
            this.workQueue.AddProcessor<IUpdateable>(UpdateLoop.UpdateableUnregisteredId, this.HandleUpdateableUnregistered);
            this.workQueue.AddProcessor<Guid>(UpdateLoop.UpdateablePausedId, this.HandleUpdateablePaused);
            this.workQueue.AddProcessor<Guid>(UpdateLoop.UpdateableResumedId, this.HandleUpdateableResumed);
            this.workQueue.AddProcessor<Guid>(UpdateLoop.UpdateableSteppedId, this.HandleUpdateableStepped);
        }

        private void ExecuteUpdateLoop(CancellationToken cancellationToken)
        {
            // Accumulator timing: each outer iteration adds real elapsed time to updateTime, and
            // each inner pass consumes one fixed period.
            var stopwatch = Stopwatch.StartNew();
            var previousElapsed = stopwatch.Elapsed;
            var updateTime = TimeSpan.Zero;
            while (!cancellationToken.IsCancellationRequested)
            {
                var currentElapsed = stopwatch.Elapsed;
                var elapsed = currentElapsed - previousElapsed;
                previousElapsed = currentElapsed;
                updateTime += elapsed;
                // Runs as many fixed-size passes as whole periods have built up, so a stalled
                // thread catches up with back-to-back passes; an updateTime of 2.5 periods runs
                // two passes and carries half a period forward.
                while (updateTime >= UpdateLoop.TargetElapsedTime)
                {
                    // Taken before the work queue is drained, so the whole-pass time includes
                    // processing of queued requests.
                    var loopStartElapsed = stopwatch.Elapsed;
                    int loopPendingWorkCount = 0;

                    // prevent reentrancy by only processing the work queue inside the UpdateLoop
                    workQueue.Process();

                    // Read after the queue is drained, so registrations and removals processed in
                    // this pass are already reflected.
                    var registeredUpdateablesCount = this.registeredUpdateables.Count;
                    // Even share of the period in milliseconds, used as each updateable's overrun
                    // limit; with four updateables each gets a quarter. With none the division
                    // gives infinity, but the for loop then does not run.
                    var allocatedTimePerUpdateable = UpdateLoop.TargetElapsedTime.TotalMilliseconds / registeredUpdateablesCount;

                    for (int i = 0; i < registeredUpdateablesCount; i++)
                    {
                        var registeredUpdateable = this.registeredUpdateables[i];

                        if (registeredUpdateable.ShouldUpdate())
                        {
                            var updateStartElapsed = stopwatch.Elapsed;
                            // Read before Update, so the recorded count is the work waiting when
                            // the update began.
                            var pendingWorkCount = registeredUpdateable.PendingWorkCount;

                            try
                            {
                                // Passes the fixed period rather than the measured time, so
                                // updates see a constant step even while catching up.
                                registeredUpdateable.Target.Update(UpdateLoop.TargetElapsedTime);
                            }
                            catch (Exception exception)
                            {
                                this.logger.Error("Updateable object threw exception from its Update method", exception);
                                // The updateable is still timed below; once Faulted, later Pause
                                // and Resume no longer change its state.
                                registeredUpdateable.Stats.MarkAsFaulted();
                            }

                            UpdateStatistics(
                                registeredUpdateable,
                                updateStartElapsed,
                                stopwatch.Elapsed,
                                allocatedTimePerUpdateable,
                                pendingWorkCount,
                                ref loopPendingWorkCount);
                        }
                    }

                    UpdateStatistics(
                        this.stats,
                        loopStartElapsed,
                        stopwatch.Elapsed,
                        loopPendingWorkCount);

                    // Consumes one period; afterwards updateTime lies between zero and just under
                    // one period.
                    updateTime -= UpdateLoop.TargetElapsedTime;
                }

                // Because updateTime is below one period here, the sleep is positive and at most
                // one period, ending about when the next period is due.
                Thread.Sleep(UpdateLoop.TargetElapsedTime - updateTime);
            }
        }

        private void HandleUpdateablePaused(IProcessorContext context, Guid instanceId)
        {
            // Unknown ids are ignored, and Pause does not change a Faulted updateable.
            if (this.TryGetRegisteredUpdateable(instanceId, out var registeredUpdateable))
            {
                registeredUpdateable.Stats.Pause();
            }
        }

        private void HandleUpdateableRegistered(IProcessorContext context, IUpdateable updateable, string name)
        {
            // Re-registering the same object is a no-op, which keeps the list and the lookup in
            // step.
            if (this.registeredUpdateableLookup.ContainsKey(updateable))
            {
                return;
            }

            var registeredUpdateable = new RegisteredUpdateable(updateable, name);

            this.registeredUpdateables.Add(registeredUpdateable);
            this.registeredUpdateableLookup[updateable] = registeredUpdateable;

            // Adds the stats to the shared collection and raises UpdateableStatsAdded on the loop
            // thread.
            this.stats.AddUpdateableStats(registeredUpdateable.Stats);
        }

        private void HandleUpdateableResumed(IProcessorContext context, Guid instanceId)
        {
            // Returns a Paused or Stepped updateable to Normal, but leaves a Faulted one
            // unchanged.
            if (this.TryGetRegisteredUpdateable(instanceId, out var registeredUpdateable))
            {
                registeredUpdateable.Stats.Resume();
            }
        }

        /// <summary>
        /// Step changes only a Paused updateable, setting it to Stepped.
        /// </summary>
        private void HandleUpdateableStepped(IProcessorContext context, Guid instanceId)
        {
            if (this.TryGetRegisteredUpdateable(instanceId, out var registeredUpdateable))
            {
                registeredUpdateable.Stats.Step();
            }
        }

        private void HandleUpdateableUnregistered(IProcessorContext context, IUpdateable updateable)
        {
            // Removes the entry from stats, lookup and list together; an object that is not
            // registered is a no-op.
            if (this.registeredUpdateableLookup.TryGetValue(updateable, out var registeredUpdateable))
            {
                this.stats.RemoveUpdateableStats(registeredUpdateable.Stats);
                this.registeredUpdateableLookup.Remove(registeredUpdateable.Target);
                this.registeredUpdateables.Remove(registeredUpdateable);
            }
        }

        private bool TryGetRegisteredUpdateable(Guid instanceId, out RegisteredUpdateable registeredUpdateable)
        {
            // Linear scan that returns the first match, or null when no registered updateable has
            // the id.
            registeredUpdateable = this.registeredUpdateables.FirstOrDefault(u => u.InstanceId == instanceId);
            return registeredUpdateable != null;
        }

        /// <summary>
        /// Whole-pass record: inside UpdateLoopStats.AddTime its time is compared against the full
        /// target period.
        /// </summary>
        private static void UpdateStatistics(
            UpdateLoopStats stats,
            TimeSpan startTime,
            TimeSpan endTime,
            int pendingWorkCount)
        {
            var elapsed = endTime - startTime;
            stats.AddTime(elapsed.TotalMilliseconds);
            stats.AddPendingWorkCount(pendingWorkCount);
        }

        /// <summary>
        /// Per-updateable record: time is checked against the timeSlice share, and the count is
        /// added to the pass total passed by ref, which becomes the loop's pending work figure.
        /// </summary>
        private static void UpdateStatistics(
            RegisteredUpdateable registeredUpdateable,
            TimeSpan startTime,
            TimeSpan endTime,
            double timeSlice,
            int pendingWorkCount,
            ref int loopPendingWorkCount)
        {
            var elapsed = endTime - startTime;
            registeredUpdateable.Stats.AddTime(elapsed.TotalMilliseconds, timeSlice);
            registeredUpdateable.Stats.AddPendingWorkCount(pendingWorkCount);
            loopPendingWorkCount += pendingWorkCount;
        }
    }
}
