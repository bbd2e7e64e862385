/*
 * Accumulates data request, point and sample counts. Because it is IDisposable, its owner should
 * dispose it when finished.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Diagnostics
{
    using System;

    internal interface IMetricPerSecondTimer : IDisposable
    {
        void Initialize();

        void IncrementDataRequests();

        void AddPointsPerSecond(int pointsCount);

        void AddSamplesPerSecond(int sampleCount);
    }
}
