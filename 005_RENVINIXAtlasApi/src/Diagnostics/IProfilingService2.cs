/*
 * Starts and stops memory and performance profiling, takes memory snapshots, and exposes the state
 * and snapshot path; each action returns a bool.
 */
namespace RENVINIX.Atlas.Api.Diagnostics
{
    public interface IProfilingService2
    {
        string SnapshotPath { get; }
        ProfilingState State { get; }
        bool StartMemoryProfiling();
        bool StartPerformanceProfiling();

        bool StopMemoryProfiling();
        bool StopPerformanceProfiling();

        bool TakeMemorySnapshot();
    }
}
