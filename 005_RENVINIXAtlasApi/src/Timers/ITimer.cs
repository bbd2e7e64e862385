/*
 * Disposable timer raising Elapsed with TimerEventArgs; its Interval is a long, unlike
 * ISharedTimer's TimeSpan.
 */
using System;

namespace RENVINIX.Atlas.Api.Timers
{
    public interface ITimer : IDisposable
    {
        event EventHandler<TimerEventArgs> Elapsed;

        bool Enabled { get; set; }
        long Interval { get; set; }
    }
}
