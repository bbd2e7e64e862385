// Stands in for the outside library JetBrains.Profiler.Api (MemoryProfiler, MemoryFeatures): plain
// stand-in. No profiler ever hosts this process, so no feature is ready and every call does nothing.
namespace JetBrains.Profiler.Api
{
    using System;

    [Flags]
    public enum MemoryFeatures
    {
        None = 0,
        Ready = 1,
    }

    public static class MemoryProfiler
    {
        public static MemoryFeatures GetFeatures() => MemoryFeatures.None;

        public static void CollectAllocations(bool enable)
        {
        }

        public static void ForceGc()
        {
        }

        public static void GetSnapshot()
        {
        }
    }
}
