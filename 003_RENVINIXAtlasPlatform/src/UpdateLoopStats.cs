/*
 * Aggregates loop statistics: a list of per-updateable stats guarded by a lock so other threads
 * can read a snapshot, plus one overall UpdateableStats record fed by the whole-pass figures.
 * Adding or removing an entry raises the matching event after the lock is released, on the calling
 * thread.
 */
namespace RENVINIX.Atlas.Platform
{
    using RENVINIX.Atlas.Api;
    using RENVINIX.Atlas.Api.Core.Presentation;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class UpdateLoopStats : BindableBase, IUpdateLoopStats
    {
        /// <summary>
        /// Whole-pass record with its own fresh InstanceId; it is never part of the updateables
        /// list.
        /// </summary>
        private readonly UpdateableStats overallStats = new UpdateableStats("Update Loop Total", Guid.NewGuid());
        private readonly object padLock = new object();
        private readonly List<UpdateableStats> updateablesStats = new List<UpdateableStats>();

        public UpdateLoopStats(TimeSpan targetInterval)
        {
            this.TargetInterval = targetInterval;
        }

        public event EventHandler<UpdateableStatsAddedEventArgs> UpdateableStatsAdded;

        public event EventHandler<UpdateableStatsRemovedEventArgs> UpdateableStatsRemoved;

        public IUpdateableStats OverallStats
        {
            get
            {
                return this.overallStats;
            }
        }

        public TimeSpan TargetInterval { get; }

        IReadOnlyList<IUpdateableStats> IUpdateLoopStats.UpdateablesStats
        {
            get
            {
                // Returns a copy taken under the lock, so readers can enumerate it while the loop
                // adds or removes entries.
                lock (this.padLock)
                {
                    return this.updateablesStats.ToList();
                }
            }
        }

        public void AddPendingWorkCount(long pendingWorkCount)
        {
            this.overallStats.AddPendingWorkCount(pendingWorkCount);
        }

        public void AddTime(double duration)
        {
            // The full target interval is the allotted time, so each pass longer than it counts as
            // an overall overrun.
            this.overallStats.AddTime(duration, this.TargetInterval.TotalMilliseconds);
        }

        public void AddUpdateableStats(UpdateableStats updateableStats)
        {
            lock (this.padLock)
            {
                this.updateablesStats.Add(updateableStats);
            }
            var args = new UpdateableStatsAddedEventArgs(updateableStats.InstanceId);
            // Handlers receive only the InstanceId of the added stats.
            this.UpdateableStatsAdded?.Invoke(this, args);
        }

        public void RemoveUpdateableStats(UpdateableStats updateableStats)
        {
            lock (this.padLock)
            {
                // Removes by reference; removing stats that are not in the list still raises
                // UpdateableStatsRemoved.
                this.updateablesStats.Remove(updateableStats);
            }
            var args = new UpdateableStatsRemovedEventArgs(updateableStats.InstanceId);
            this.UpdateableStatsRemoved?.Invoke(this, args);
        }
    }
}
