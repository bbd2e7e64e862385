/*
 * A start and stop contract for system performance metrics that is also disposable.
 */
using System;

namespace RENVINIX.Atlas.Platform.Interfaces.Diagnostics
{
    internal interface IMetricsSystemPerformance : IDisposable
    {
        void Start();
        void Stop();
    }
}
