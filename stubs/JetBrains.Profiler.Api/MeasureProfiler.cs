// Stands in for the outside library JetBrains.Profiler.Api (MeasureProfiler, MeasureFeatures):
// plain stand-in. No profiler ever hosts this process, so no feature is ready and every call does
// nothing.
namespace JetBrains.Profiler.Api
{
    using System;

    [Flags]
    public enum MeasureFeatures
    {
        None = 0,
        Ready = 1,
    }

    public static class MeasureProfiler
    {
        public static MeasureFeatures GetFeatures() => MeasureFeatures.None;

        public static void StartCollectingData()
        {
        }

        public static void SaveData()
        {
        }
    }
}
