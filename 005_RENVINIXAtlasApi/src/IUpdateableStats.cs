/*
 * Timing and pending-work figures for one updateable: overall and moving max and mean, current
 * pending work and overruns. It also gives the updateable's state, with controls to pause, resume,
 * step or reset it.
 */
using System;

namespace RENVINIX.Atlas.Api
{
  public interface IUpdateableStats
  {
    Guid InstanceId { get; }

    double MaxExecutionTime { get; }
    int MaxPendingWorkCount { get; }
    double MeanExecutionTime { get; }
    int MeanPendingWorkCount { get; }
    double MovingMaxExecutionTime { get; }
    int MovingMaxPendingWorkCount { get; }
    double MovingMeanExecutionTime { get; }
    int MovingMeanPendingWorkCount { get; }
    string Name { get; }
    int Overruns { get; }
    long PendingWorkCount { get; }
    UpdateableState State { get; }

    void Pause();
    void Reset();
    void Resume();
    void Step();
  }
}
