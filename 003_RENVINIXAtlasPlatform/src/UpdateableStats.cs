/*
 * Tracks one updateable's execution time and pending work count with MathNet.Numerics statistics.
 * Both keep a moving window of recent samples and running totals since the last Reset, and a count
 * of overruns is kept alongside them. A small state machine sits beside the figures: Pause and
 * Resume go through TrySetState, which leaves Faulted untouched, Step moves only Paused to
 * Stepped, and MarkAsFaulted sets Faulted from any state. The loop pushes one time and one pending
 * count per update through AddTime and AddPendingWorkCount.
 */
namespace RENVINIX.Atlas.Platform
{
    using RENVINIX.Atlas.Api;
    using MathNet.Numerics.Statistics;
    using System;

    internal class UpdateableStats : IUpdateableStats
    {
        /// <summary>
        /// Number of most recent samples the moving statistics keep; older samples drop out of the
        /// moving maximum and mean.
        /// </summary>
        private const int MovingStatisticsWindow = 3600;
        private MovingStatistics executionTimeMovingStatistics;
        private RunningStatistics executionTimeRunningStatistics;
        private MovingStatistics pendingWorkCountMovingStatistics;
        private RunningStatistics pendingWorkCountRunningStatistics;

        public UpdateableStats(string name, Guid instanceId)
        {
            Name = name;
            InstanceId = instanceId;
            State = UpdateableState.Normal;
            // Reset creates the four statistics objects, so the constructor must call it before
            // any property is read.
            Reset();
        }

        public Guid InstanceId { get; }

        public double MaxExecutionTime
        {
            get
            {
                // Each getter returns 0 until a sample has been pushed, instead of reading
                // statistics of an empty set.
                if (this.executionTimeRunningStatistics.Count <= 0L)
                {
                    return 0;
                }
                return this.executionTimeRunningStatistics.Maximum;
            }
        }

        public int MaxPendingWorkCount
        {
            get
            {
                if (this.pendingWorkCountRunningStatistics.Count <= 0L)
                {
                    return 0;
                }
                return (int)this.pendingWorkCountRunningStatistics.Maximum;
            }
        }

        public double MeanExecutionTime
        {
            get
            {
                if (this.executionTimeRunningStatistics.Count <= 0L)
                {
                    return 0;
                }
                return this.executionTimeRunningStatistics.Mean;
            }
        }

        public int MeanPendingWorkCount
        {
            get
            {
                if (this.pendingWorkCountRunningStatistics.Count <= 0L)
                {
                    return 0;
                }
                // Counts are stored as doubles, and the cast back to int truncates, so a mean of
                // 2.7 reads as 2.
                return (int)this.pendingWorkCountRunningStatistics.Mean;
            }
        }

        public double MovingMaxExecutionTime
        {
            get
            {
                if (this.executionTimeMovingStatistics.Count <= 0L)
                {
                    return 0;
                }
                // Moving values cover only the last window of samples, so they drop after an old
                // spike leaves the window, while the running Maximum keeps it until Reset.
                return this.executionTimeMovingStatistics.Maximum;
            }
        }

        public int MovingMaxPendingWorkCount
        {
            get
            {
                if (this.pendingWorkCountMovingStatistics.Count <= 0L)
                {
                    return 0;
                }
                return (int)this.pendingWorkCountMovingStatistics.Maximum;
            }
        }

        public double MovingMeanExecutionTime
        {
            get
            {
                if (this.executionTimeMovingStatistics.Count <= 0L)
                {
                    return 0;
                }
                return this.executionTimeMovingStatistics.Mean;
            }
        }

        public int MovingMeanPendingWorkCount
        {
            get
            {
                if (this.pendingWorkCountMovingStatistics.Count <= 0L)
                {
                    return 0;
                }
                return (int)this.pendingWorkCountMovingStatistics.Mean;
            }
        }

        public string Name { get;set; }

        public int Overruns { get; private set; }

        public long PendingWorkCount { get; private set; }

        public UpdateableState State { get; private set; }

        public void Pause()
        {
            this.TrySetState(UpdateableState.Paused);
        }

        /// <summary>
        /// Replaces all statistics objects and clears Overruns, but leaves State and
        /// PendingWorkCount as they were.
        /// </summary>
        public void Reset()
        {
            this.executionTimeMovingStatistics = new MovingStatistics(UpdateableStats.MovingStatisticsWindow);
            this.executionTimeRunningStatistics = new RunningStatistics();
            this.pendingWorkCountMovingStatistics = new MovingStatistics(UpdateableStats.MovingStatisticsWindow);
            this.pendingWorkCountRunningStatistics = new RunningStatistics();
            this.Overruns = 0;
        }

        public void Resume()
        {
            this.TrySetState(UpdateableState.Normal);
        }

        /// <summary>
        /// Only a Paused updateable can be stepped; Normal, Stepped and Faulted stay unchanged.
        /// </summary>
        public void Step()
        {
            if (this.State == UpdateableState.Paused)
            {
                this.State = UpdateableState.Stepped;
            }
        }

        public void AddPendingWorkCount(long pendingWorkCount)
        {
            this.pendingWorkCountMovingStatistics.Push((double)pendingWorkCount);
            this.pendingWorkCountRunningStatistics.Push((double)pendingWorkCount);
            // Latest sample, read directly through PendingWorkCount beside the aggregated figures.
            this.PendingWorkCount = pendingWorkCount;
        }

        public void AddTime(double duration, double allocatedTime)
        {
            this.executionTimeMovingStatistics.Push(duration);
            this.executionTimeRunningStatistics.Push(duration);
            // Strictly greater, so a duration equal to the allocation is not an overrun; 5 ms
            // against a 4 ms slice adds one.
            if (duration > allocatedTime)
            {
                this.Overruns = this.Overruns + 1;
            }
        }

        public void MarkAsFaulted()
        {
            // Unconditional, unlike TrySetState, and nothing in this class clears Faulted.
            this.State = UpdateableState.Faulted;
        }

        private void TrySetState(UpdateableState state)
        {
            // Keeps Faulted in place when Pause or Resume is called.
            if (this.State != UpdateableState.Faulted)
            {
                this.State = state;
            }
        }
    }
}
