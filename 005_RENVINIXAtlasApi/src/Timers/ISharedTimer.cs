/*
 * Disposable timer switched by Enabled, with an adjustable TimeSpan interval.
 */
using System;

namespace RENVINIX.Atlas.Api.Timers
{
    public interface ISharedTimer : IDisposable
    {
        bool Enabled { get; set; }

        TimeSpan Interval { get; set; }
    }
}
