/*
 * Start and Stop control collection. As an IDisposable, it also needs disposing when finished.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Diagnostics
{
    using System;

    internal interface ISystemPerformanceMetrics : IDisposable
    {
        void Start();

        void Stop();
    }
}
