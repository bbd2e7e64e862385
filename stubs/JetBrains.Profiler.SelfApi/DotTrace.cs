// Stands in for the outside library JetBrains.Profiler.SelfApi (DotTrace): plain stand-in. The
// profiler tool is fetched from a package feed at run time, which this program can't reach, so
// EnsurePrerequisite fails and nothing can attach.
namespace JetBrains.Profiler.SelfApi
{
    using System;

    public static class DotTrace
    {
        public static void EnsurePrerequisite(NuGetApi nugetApi = NuGetApi.V2, string downloadTo = null)
        {
            throw new NotSupportedException("The performance profiler tool can't be fetched: no profiler is available to this program.");
        }

        public static void Attach(Config config) => throw NotAttached();

        public static void Detach() => throw NotAttached();

        public static void StartCollectingData() => throw NotAttached();

        public static void SaveData() => throw NotAttached();

        private static InvalidOperationException NotAttached() => new InvalidOperationException("The performance profiler is not attached.");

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
