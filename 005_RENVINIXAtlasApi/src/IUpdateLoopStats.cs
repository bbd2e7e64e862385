/*
 * Stats for an update loop: overall figures, a target interval, figures for each updateable, and
 * events as updateables are added or removed.
 */
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api
{
  public interface IUpdateLoopStats
  {
    event EventHandler<UpdateableStatsAddedEventArgs> UpdateableStatsAdded;
    event EventHandler<UpdateableStatsRemovedEventArgs> UpdateableStatsRemoved;

    IUpdateableStats OverallStats { get; }
    TimeSpan TargetInterval { get; }
    IReadOnlyList<IUpdateableStats> UpdateablesStats { get; }
  }
}
