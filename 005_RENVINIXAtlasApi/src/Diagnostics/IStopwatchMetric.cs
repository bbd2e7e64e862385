/*
 * Disposable measurement exposing the time elapsed so far, so it fits a using block.
 */
using System;

namespace RENVINIX.Atlas.Api.Diagnostics
{
    public interface IStopwatchMetric : IDisposable
    {
        TimeSpan Elapsed { get; }
    }
}
