using System;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Work;

namespace RENVINIX.Atlas.Platform
{
    /// <summary>
    /// Wraps an updateable target with an identity and update statistics.
    /// </summary>
    internal sealed class RegisteredUpdateable
    {
        private readonly IWorkQueueStatistics workQueueStatistics;

        public RegisteredUpdateable(IUpdateable target, string name)
        {
            Target = target;
            workQueueStatistics = target as IWorkQueueStatistics;
            Stats = new UpdateableStats(name, this.InstanceId);
        }

        public Guid InstanceId { get; } = Guid.NewGuid();

        /// <summary>
        /// A target without queue statistics always reports zero.
        /// </summary>
        public int PendingWorkCount => workQueueStatistics?.PendingWorkCount ?? 0; // assume that no queue statistics = no pending work

        public UpdateableStats Stats { get; }

        public IUpdateable Target { get; }

        /// <summary>
        /// Running targets update; a stepped target updates once and goes back to paused; any other
        /// state, paused included, skips the update.
        /// </summary>
        public bool ShouldUpdate()
        {
            var expectedState = Stats.State;

            switch (expectedState)
            {
                case UpdateableState.Running:
                    return true;
                case UpdateableState.RunOnce:
                    Stats.Pause(); // the result is ignored as the state may have changed since it was read
                    return true;
                default:
                    return false;
            }
        }
    }
}
