/*
 * Runs JetBrains dotMemory and dotTrace for on-demand memory and performance profiling, tracking
 * the active session in a flags State. Each start first ends any running session. If the process
 * already runs under a ready profiler, the in-process profiler API is used. Otherwise the tool is
 * fetched and attached through the self-profiling API, and State gains JetBrainsProfilerAttached
 * so the matching stop knows which API to call. Snapshots from the self-attached path are saved
 * under SnapshotPath, which the constructor creates.
 */
namespace RENVINIX.Atlas.Platform.Diagnostics
{
    using System;
    using System.IO;
    using System.Reflection;

    using RENVINIX.Atlas.Api.Diagnostics;

    using JetProfiler = JetBrains.Profiler;

    internal sealed class ProfilingService2 : IProfilingService2
    {
        private const string ProfilingSnapshotFolderName = "ExampleVendorProfilingSnapshots";

        public ProfilingService2()
        {
            this.InitialisePaths();
        }

        public string SnapshotPath { get; private set; }

        public ProfilingState State { get; private set; }

        public bool StartMemoryProfiling()
        {
            // Ends any performance or memory session first, so only one is active. State is then
            // overwritten, not combined.
            this.StopProfiling();
            this.State = ProfilingState.MemoryProfilerAttached;

            JetProfiler.Api.MemoryFeatures features = JetProfiler.Api.MemoryProfiler.GetFeatures();

            if (!features.HasFlag(JetProfiler.Api.MemoryFeatures.Ready))
            {
                // Not Ready means no profiler is attached to the process. The tool is fetched into
                // Profilers/dotMemory beside the entry assembly and attached from inside the
                // process.
                JetProfiler.SelfApi.DotMemory.EnsurePrerequisite(nugetApi: JetProfiler.SelfApi.NuGetApi.V2, downloadTo: Path.Combine($"{new FileInfo(Assembly.GetEntryAssembly().Location).Directory}", "Profilers", "dotMemory"));

                JetProfiler.SelfApi.DotMemory.Config config = new JetProfiler.SelfApi.DotMemory.Config();
                config.SaveToDir(this.SnapshotPath);
                JetProfiler.SelfApi.DotMemory.Attach(config);

                // State becomes MemoryProfilerAttached plus JetBrainsProfilerAttached, and
                // StopMemoryProfiling reads this to detach through the self API.
                this.State |= ProfilingState.JetBrainsProfilerAttached;
                JetProfiler.SelfApi.DotMemory.GetSnapshot();
            }
            else
            {
                // With an attached profiler, allocation collection is switched on and a garbage
                // collection forced before the first snapshot.
                JetProfiler.Api.MemoryProfiler.CollectAllocations(true);
                JetProfiler.Api.MemoryProfiler.ForceGc();
                JetProfiler.Api.MemoryProfiler.GetSnapshot();
            }

            // Always true; nothing here catches errors from the profiler calls.
            return true;
        }

        public bool StartPerformanceProfiling()
        {
            this.StopProfiling();
            this.State = ProfilingState.PerformanceProfilerAttached;

            JetProfiler.Api.MeasureFeatures features = JetProfiler.Api.MeasureProfiler.GetFeatures();

            if (!features.HasFlag(JetProfiler.Api.MeasureFeatures.Ready))
            {
                JetProfiler.SelfApi.DotTrace.EnsurePrerequisite(nugetApi: JetProfiler.SelfApi.NuGetApi.V2, downloadTo: Path.Combine($"{new FileInfo(Assembly.GetEntryAssembly().Location).Directory}", "Profilers", "dotTrace"));

                JetProfiler.SelfApi.DotTrace.Config config = new JetProfiler.SelfApi.DotTrace.Config();
                config.SaveToDir(this.SnapshotPath);
                JetProfiler.SelfApi.DotTrace.Attach(config);

                this.State |= ProfilingState.JetBrainsProfilerAttached;
                JetProfiler.SelfApi.DotTrace.StartCollectingData();
            }
            else
            {
                JetProfiler.Api.MeasureProfiler.StartCollectingData();
            }

            return true;
        }

        public bool StopMemoryProfiling()
        {
            // Returns false and does nothing when State records no memory session, for example
            // during performance profiling.
            if (!this.State.HasFlag(ProfilingState.MemoryProfilerAttached))
            {
                return false;
            }

            if (this.State.HasFlag(ProfilingState.JetBrainsProfilerAttached))
            {
                JetProfiler.SelfApi.DotMemory.GetSnapshot();
                JetProfiler.SelfApi.DotMemory.Detach();
            }
            else
            {
                JetProfiler.Api.MemoryProfiler.GetSnapshot();
                JetProfiler.Api.MemoryProfiler.CollectAllocations(false);
            }

            // Reset to Off in both branches, which also drops the JetBrainsProfilerAttached flag.
            this.State = ProfilingState.Off;

            return true;
        }

        public bool StopPerformanceProfiling()
        {
            // Mirrors StopMemoryProfiling for dotTrace: it saves the collected data and detaches
            // only if this service attached the tool.
            if (!this.State.HasFlag(ProfilingState.PerformanceProfilerAttached))
            {
                return false;
            }

            if (this.State.HasFlag(ProfilingState.JetBrainsProfilerAttached))
            {
                JetProfiler.SelfApi.DotTrace.SaveData();
                JetProfiler.SelfApi.DotTrace.Detach();
            }
            else
            {
                JetProfiler.Api.MeasureProfiler.SaveData();
            }

            this.State = ProfilingState.Off;

            return true;
        }

        public bool TakeMemorySnapshot()
        {
            // A running performance session is ended, so the code below sees either Off or a
            // memory session.
            if (this.State != ProfilingState.Off && !this.State.HasFlag(ProfilingState.MemoryProfilerAttached))
            {
                this.StopProfiling();
            }

            if (this.State == ProfilingState.Off)
            {
                JetProfiler.Api.MemoryFeatures features = JetProfiler.Api.MemoryProfiler.GetFeatures();

                if (!features.HasFlag(JetProfiler.Api.MemoryFeatures.Ready))
                {
                    // Unlike the start methods, no download folder is given here. GetSnapshotOnce
                    // is used for a single snapshot, and State stays Off afterwards.
                    JetProfiler.SelfApi.DotMemory.EnsurePrerequisite(nugetApi: JetProfiler.SelfApi.NuGetApi.V2);

                    JetProfiler.SelfApi.DotMemory.Config config = new JetProfiler.SelfApi.DotMemory.Config();
                    config.SaveToDir(this.SnapshotPath);
                    JetProfiler.SelfApi.DotMemory.GetSnapshotOnce(config);
                }
                else
                {
                    JetProfiler.Api.MemoryProfiler.GetSnapshot();
                }

                return true;
            }

            // Inside a memory session, the snapshot goes through whichever API started that
            // session.
            if (this.State.HasFlag(ProfilingState.JetBrainsProfilerAttached))
            {
                JetProfiler.SelfApi.DotMemory.GetSnapshot();
            }
            else
            {
                JetProfiler.Api.MemoryProfiler.GetSnapshot();
            }

            return true;
        }

        private void StopProfiling()
        {
            // Performance is checked first. Only one kind can be recorded, because each start sets
            // State afresh.
            if (this.State.HasFlag(ProfilingState.PerformanceProfilerAttached))
            {
                this.StopPerformanceProfiling();
            }
            else if (this.State.HasFlag(ProfilingState.MemoryProfilerAttached))
            {
                this.StopMemoryProfiling();
            }
        }

        private void InitialisePaths()
        {
            // Per-user local application data folder plus a fixed folder name. It is created up
            // front, so SaveToDir is always given an existing folder.
            this.SnapshotPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ProfilingSnapshotFolderName);

            if (!Directory.Exists(this.SnapshotPath))
            {
                Directory.CreateDirectory(this.SnapshotPath);
            }
        }
    }
}
