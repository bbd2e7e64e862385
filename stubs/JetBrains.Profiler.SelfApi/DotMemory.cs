// Stands in for the outside library JetBrains.Profiler.SelfApi (DotMemory): plain stand-in. The
// profiler tool is fetched from a package feed at run time, which this program can't reach, so
// EnsurePrerequisite fails and nothing can attach.
namespace JetBrains.Profiler.SelfApi
{
    using System;

    public static class DotMemory
    {
        public static void EnsurePrerequisite(NuGetApi nugetApi = NuGetApi.V2, string downloadTo = null)
        {
            throw new NotSupportedException("The memory profiler tool can't be fetched: no profiler is available to this program.");
        }

        public static void Attach(Config config) => throw NotAttached();

        public static void Detach() => throw NotAttached();

        public static void GetSnapshot() => throw NotAttached();

        public static void GetSnapshotOnce(Config config) => throw NotAttached();

        private static InvalidOperationException NotAttached() => new InvalidOperationException("The memory profiler is not attached.");

        /// <summary>Where the profiler would save its results.</summary>
        public sealed class Config
        {
            public string SnapshotDirectory { get; private set; }

            public Config SaveToDir(string directory)
            {
                this.SnapshotDirectory = directory;
                return this;
            }
        }
    }
}
