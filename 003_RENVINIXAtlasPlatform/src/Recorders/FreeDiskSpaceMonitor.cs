/*
 * Polls free disk space for recorders and sends a low-disk-space signal when a drive falls below a
 * configured threshold. Callers register by instance id with an action and a path, and the path is
 * reduced to its drive root. A registration that leaves exactly one entry starts a polling loop on
 * the task-pool scheduler. Each pass reads the threshold and interval from configuration, takes a
 * snapshot of the registrations under a lock, groups them by root and checks each root once.
 * Removing the last registration cancels the shared token, which ends the loop.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Platform.Properties;
using System.Threading.Tasks;
using System.Reactive.Concurrency;
using System.IO;

namespace RENVINIX.Atlas.Platform.Recorders
{
    public sealed class FreeDiskSpaceMonitor : IFreeDiskSpaceMonitor
    {
        /// <summary>
        /// Threshold in megabytes and polling interval in seconds, used when configuration has no
        /// value.
        /// </summary>
        public const int RecorderConfigLowDiskSpaceThresholdDefault = 1024;
        public const int RecorderConfigLowDiskSpacePollingFrequencyDefault = 60;
        private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
        private readonly IConfigurationService configurationService;
        private readonly ILogger logger;
        private readonly ISchedulerProvider schedulerProvider;
        private readonly ISignalBus signalBus;
        /// <summary>
        /// Keyed by recorder instance id, and every access takes a lock on this dictionary, because
        /// the polling loop runs on the task pool while registration calls come from callers.
        /// </summary>
        private readonly Dictionary<Guid, Registration> registrations = new Dictionary<Guid, Registration>();
        /// <summary>
        /// Cancelled by StopMonitoring when the dictionary empties, and replaced with a fresh
        /// source whenever StartMonitoring leaves exactly one registration.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        public FreeDiskSpaceMonitor(ILogger logger, ISignalBus signalBus, ISchedulerProvider schedulerProvider, IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider, IConfigurationService configurationService)
        {
            this.logger = logger;
            this.signalBus = signalBus;
            this.schedulerProvider = schedulerProvider;
            this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;
            this.configurationService = configurationService;
        }

        internal int RegistrationCount
        {
            get
            {
                lock (registrations)
                {
                    return registrations.Count();
                }
            }
        }

        public void StartMonitoring(Action lowDiskSpaceAction, string pathToWatch, string name, Guid instanceIdentifier)
        {
            var directory = Path.GetDirectoryName(pathToWatch);

            // A null or empty path registers nothing.
            if (string.IsNullOrEmpty(pathToWatch))
            {
                return;
            }
            DirectoryInfo di = new DirectoryInfo(pathToWatch);

            // Only the drive root is stored, e.g. C:\Data\Rec becomes C:\, so recorders on one
            // drive share a single check.
            var registration = new Registration { Action = lowDiskSpaceAction, Name = name, Path = di.Root.FullName, InstanceIdentifier = instanceIdentifier };
            lock (registrations)
            {
                // Registering the same instance id again replaces its action, name and path
                // instead of adding a second entry.
                if (registrations.ContainsKey(instanceIdentifier))
                {
                    registrations[instanceIdentifier] = registration;
                }
                else
                {
                    registrations.Add(instanceIdentifier, registration);
                }

                // One entry means monitoring was idle, so a new token is made and the loop is
                // scheduled.
                if (registrations.Count == 1)
                {
                    cancellationTokenSource = new CancellationTokenSource();
                    Scheduler.Schedule(schedulerProvider.TaskPool, () => { IterateRegistrations(); });
                }
            }
        }

        public void StopMonitoring(Guid instanceIdentifier)
        {
            lock (registrations)
            {
                registrations.Remove(instanceIdentifier);
                // Cancelling wakes the loop's pending delay, and the while condition then ends it.
                if (registrations.Empty())
                {
                    cancellationTokenSource.Cancel();
                }
            }
        }

        private async void IterateRegistrations()
        {
            while (!cancellationTokenSource.IsCancellationRequested)
            {
                try
                {
                    var recorderConfigLowDiskSpaceThreshold = configurationService.TryGetInt32Value(PlatformResources.SettingsCategoryRecorders, PlatformResources.SettingsSubCategoryRecording, PlatformResources.RecorderConfigLowDiskSpaceThresholdSettingName, out var configuredLowDiskSpaceThreshold) ?
                        configuredLowDiskSpaceThreshold : RecorderConfigLowDiskSpaceThresholdDefault;

                    var recorderConfigLowDiskSpacePollingFrequency = configurationService.TryGetInt32Value(PlatformResources.SettingsCategoryRecorders, PlatformResources.SettingsSubCategoryRecording, PlatformResources.RecorderConfigLowDiskSpacePollingFrequencySettingName, out var configuredLowDiskSpacePollingFrequency) ?
                        configuredLowDiskSpacePollingFrequency : RecorderConfigLowDiskSpacePollingFrequencyDefault;

                    IEnumerable<IGrouping<string, Registration>> registrations;
                    lock (this.registrations)
                    {
                        // The grouped snapshot is built with ToList inside the lock. The checks
                        // below then run without holding it, and StopMonitoring calls from the
                        // action cannot disturb this iteration.
                        registrations = this.registrations.Values.GroupBy(x => x.Path).ToList();
                    }

                    foreach (var path in registrations)
                    {
                        // Names of all recorders on this root are joined for the signal, e.g.
                        // "Rec1, Rec2".
                        var registeredRecorders = string.Join(", ", path.Select(x => x.Name));

                        // This action is not run here but travels inside the signal data. When
                        // invoked, it runs each registration's action and then unregisters that
                        // recorder, which stops further checks for it.
                        Action lowDiskSpaceAction = () =>
                        {
                            foreach (var registration in path)
                            {
                                registration.Action.Invoke();
                                StopMonitoring(registration.InstanceIdentifier);
                            }
                        };

                        try
                        {
                            TestFreeSpaceForGroup(lowDiskSpaceAction, path.Key, recorderConfigLowDiskSpaceThreshold, registeredRecorders);
                        }
                        catch (Exception e)
                        {
                            logger.Error("Free space tracking failed.", e);
                        }
                    }

                    // The interval is in seconds, so the default 60 becomes a 60000 ms wait.
                    // Cancellation throws OperationCanceledException, which is caught below.
                    await Task.Delay(recorderConfigLowDiskSpacePollingFrequency * 1000, cancellationTokenSource.Token);
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception e)
                {
                    // Any other failure in a pass is logged, and the loop then waits the default
                    // 60 seconds before the next pass instead of retrying at once.
                    logger.Error("Free space tracking failed.", e);
                    try
                    {
                        await Task.Delay(RecorderConfigLowDiskSpacePollingFrequencyDefault * 1000, cancellationTokenSource.Token);
                    }
                    catch (OperationCanceledException)
                    {
                    }
                }
            }
        }

        private void TestFreeSpaceForGroup(Action lowDiskSpaceAction, string pathToWatch, int thresholdInMb, string recorderName)
        {
            ulong totalBytes = 0;
            ulong totalFreeBytesAdmin = 0;
            ulong freeBytesAdmin = 0;

            atlasEnvironmentInfoProvider.GetDiskFreeSpace(pathToWatch, out totalBytes, out totalFreeBytesAdmin, out freeBytesAdmin);

            // The multiplication runs in long arithmetic, e.g. the default 1024 MB gives
            // 1,073,741,824 bytes, which is compared with freeBytesAdmin.
            if (freeBytesAdmin < (ulong)(thresholdInMb * 1024L * 1024))
            {
                var lowDiskSpaceData = new RecorderLowDiskSpaceData(thresholdInMb, lowDiskSpaceAction, recorderName);
                signalBus.Send(new RecorderLowDiskSpace(lowDiskSpaceData));
            }
        }

        /// <summary>
        /// Holds one recorder's callback, id, display name and drive root.
        /// </summary>
        private class Registration
        {
            internal Action Action { get; set; }
            internal Guid InstanceIdentifier { get; set; }
            internal string Name { get; set; }
            internal string Path { get; set; }
        }
    }
}
