/*
 * Flag set of profiling modes; NotProfiling is zero and the rest are single bits from 1 to 64, so
 * PerformanceProfiling | MemoryProfiling is 3.
 */
using System;

namespace RENVINIX.Atlas.Api.Diagnostics
{
    [Flags]
    public enum ProfilingState
    {
        NotProfiling = 0,
        PerformanceProfiling = 1,
        MemoryProfiling = 2,
        SelfProfiling = 4,
        // Names other versions use.
        JetBrainsProfilerAttached = 1 << 3,
        MemoryProfilerAttached = 1 << 4,
        Off = 1 << 5,
        PerformanceProfilerAttached = 1 << 6
    }
}
