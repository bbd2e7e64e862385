/*
 * Checks that the free disk space monitor raises a RecorderLowDiskSpace signal for a drive under
 * its threshold, and that the signal's action stops the recorder. The container adds a real signal
 * bus, scheduler provider and monitor to the shared registrations. The test writes the threshold
 * into configuration, subscribes on the default Rx scheduler, starts monitoring the temporary root
 * and waits up to ten seconds for the report.
 */
using System;
using System.Threading;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Autofac;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Platform;
using RENVINIX.Atlas.Platform.Recorders;
using RENVINIX.Atlas.Platform.Signals;

namespace RENVINIX.Atlas.Tests.Platform
{
    public class FreeDiskSpaceMonitorTests
    {
        [Fact]
        public void DriveBelowTheThresholdIsReportedAndItsRecorderStopped()
        {
            using (var platform = new PlatformContainer(b =>
            {
                b.RegisterSingleInstance<SignalBus, ISignalBus>();
                b.RegisterSingleInstance<SchedulerProvider, ISchedulerProvider>();
                b.RegisterSingleInstance<FreeDiskSpaceMonitor, IFreeDiskSpaceMonitor>();
            }))
            {
                // A threshold larger than any drive, so the temporary folder's drive is low.
                platform.Resolve<IConfigurationService>().WriteValue("Recorders", "Recording", "Recorder Low Disk Space Threshold (MB)", 1_000_000_000, createIfMissing: true);
                // Set by the subscriber on a scheduler thread while the test thread blocks on it.
                var reported = new ManualResetEventSlim();
                RecorderLowDiskSpaceData data = null;
                platform.Resolve<ISignalBus>().Subscribe<RecorderLowDiskSpace>(signal =>
                {
                    data = signal.Data;
                    reported.Set();
                }, System.Reactive.Concurrency.Scheduler.Default);
                var stopped = false;
                var monitor = (FreeDiskSpaceMonitor)platform.Resolve<IFreeDiskSpaceMonitor>();

                // The callback only sets a flag, so the test can tell that the signal's action
                // invoked it.
                monitor.StartMonitoring(() => stopped = true, platform.Root, "Car 1 recorder", Guid.NewGuid());

                Assert.True(reported.Wait(TimeSpan.FromSeconds(10)));
                Assert.Equal("Car 1 recorder", data.RecorderName);
                // The action carried by the signal is what calls the stop callback passed to
                // StartMonitoring.
                data.LowDiskSpaceAction();
                Assert.True(stopped);
                // Once the action has run, the monitor holds no registrations.
                Assert.Equal(0, monitor.RegistrationCount);
            }
        }
    }
}
