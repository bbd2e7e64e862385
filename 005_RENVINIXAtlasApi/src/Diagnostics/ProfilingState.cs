using System;

namespace RENVINIX.Atlas.Api.Diagnostics
{
    /// <summary>
    /// These are flags, so PerformanceProfiling with MemoryProfiling is 1 | 2 = 3.
    /// </summary>
    [Flags]
    public enum ProfilingState
    {
        NotProfiling = 0,
        PerformanceProfiling = 1,
        MemoryProfiling = 2,
        SelfProfiling = 4,
    }
}
