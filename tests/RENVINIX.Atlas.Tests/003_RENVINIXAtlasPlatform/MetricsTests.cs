/*
 * Checks metrics end to end. A second PlatformContainer reuses the first one's root, so settings
 * saved through the first are read by the record providers registered in the second. A UdpClient
 * bound to a free loopback port acts as the collector, and its port is written into the settings.
 * The first test logs one metric and expects it in a UDP datagram, in the CSV file under the
 * configured log folder and in an NLog memory target. The second starts system performance metrics
 * and waits for any data datagram.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Autofac;
using NLog.Targets;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.Diagnostics.RecordProviders;
using RENVINIX.Atlas.Platform.Interfaces.Diagnostics;

namespace RENVINIX.Atlas.Tests.Platform
{
    public class MetricsTests
    {
        [Fact]
        public void MetricGoesToCsvFileLoggerAndUdpCollector()
        {
            // Port 0 lets the operating system pick a free port, which is read back below from
            // LocalEndPoint.
            using (var collector = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            using (var platform = new PlatformContainer())
            {
                var port = ((IPEndPoint)collector.Client.LocalEndPoint).Port;
                var logFolder = Path.Combine(platform.Root, "Logs");
                Directory.CreateDirectory(logFolder);
                var settings = platform.Resolve<IConfigurationService>();
                settings.WriteValue("Diagnostics", "Logging", "Log Folder Path", logFolder, createIfMissing: true);
                // SaveChanges follows, so the second container, opened over the same root, can
                // read these settings.
                settings.RegisterDefaultValue("Diagnostics", "Metrics", "Enabled", true);
                settings.RegisterDefaultValue("Diagnostics", "Metrics", "CsvMetricsEnabled", true);
                settings.RegisterDefaultValue("Diagnostics", "Metrics", "LoggerMetricsEnabled", true);
                settings.RegisterDefaultValue("Diagnostics", "Metrics", "IPAddress", "127.0.0.1");
                settings.RegisterDefaultValue("Diagnostics", "Metrics", "Port", port);
                settings.SaveChanges();

                // Replaces NLog's global configuration with an in-memory target that keeps only
                // the message text, so the logger provider's line can be searched.
                var memory = new MemoryTarget("metrics") { Layout = "${message}" };
                var logging = new NLog.Config.LoggingConfiguration();
                logging.AddRule(NLog.LogLevel.Debug, NLog.LogLevel.Fatal, memory);
                NLog.LogManager.Configuration = logging;

                // Registers the CSV, logger and UDP record providers with property injection; the
                // settings above switch each one on.
                using (var run = new PlatformContainer(platform.Root, b => b.RegisterTypes(typeof(CsvMetricRecordProvider), typeof(LoggerMetricRecordProvider), typeof(OcsMetricRecordProvider)).As<IMetricRecordProvider>().PropertiesAutowired()))
                {
                    var metrics = run.Resolve<IAtlasMetrics>();
                    Assert.True(metrics.IsMetricsEnabled);

                    metrics.LogMetricValue(MetricDefinitions.ApplicationStartup, 42);

                    // Receive blocks, and the five-second timeout makes a missing datagram throw
                    // SocketException instead of hanging.
                    collector.Client.ReceiveTimeout = 5000;
                    IPEndPoint from = null;
                    var datagram = Encoding.UTF8.GetString(collector.Receive(ref from));
                    Assert.Contains("\"name\":\"ApplicationStartup\"", datagram);

                    var csv = Path.Combine(logFolder, "ATLAS10Metrics.csv");
                    string text = null;
                    // The CSV may not hold the line yet, so it is re-read up to 50 times at 100 ms
                    // intervals, about five seconds, until the metric name appears.
                    // FileShare.ReadWrite lets it be opened while a writer still holds it.
                    for (var i = 0; i < 50 && (text == null || !text.Contains("ApplicationStartup")); i++)
                    {
                        Thread.Sleep(100);
                        using (var reader = new StreamReader(new FileStream(csv, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                        {
                            text = reader.ReadToEnd();
                        }
                    }

                    // Expected row for value 42 of ApplicationStartup under the ATLAS_Application
                    // group, with ms as its unit.
                    Assert.Contains("ATLAS_Application,ApplicationStartup,42,ms", text);
                    Assert.Contains(memory.Logs, x => x.Contains("Metric result: (ATLAS_Application.ApplicationStartup) = 42"));
                }
            }
        }

        [Fact]
        public void SystemCountersOfThisMachineGoToTheUdpCollector()
        {
            using (var collector = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            using (var platform = new PlatformContainer())
            {
                var settings = platform.Resolve<IConfigurationService>();
                settings.RegisterDefaultValue("Diagnostics", "Metrics", "Enabled", true);
                settings.RegisterDefaultValue("Diagnostics", "Metrics", "SystemMetricsEnabled", true);
                // Counters are gathered on a 500 ms timer.
                settings.RegisterDefaultValue("Diagnostics", "Metrics", "MetricsTimerInterval", 500);
                settings.RegisterDefaultValue("Diagnostics", "Metrics", "IPAddress", "127.0.0.1");
                settings.RegisterDefaultValue("Diagnostics", "Metrics", "Port", ((IPEndPoint)collector.Client.LocalEndPoint).Port);
                settings.SaveChanges();

                // Only the UDP provider is registered, so the datagram awaited below can come only
                // through it.
                using (var run = new PlatformContainer(platform.Root, b => b.RegisterTypes(typeof(OcsMetricRecordProvider)).As<IMetricRecordProvider>().PropertiesAutowired()))
                {
                    var system = run.Resolve<ISystemPerformanceMetrics>();
                    // The runtime's own counters arrive through EventPipe about a second after start.
                    system.Start();

                    // Fifteen seconds leaves room for the delayed first counters noted above.
                    collector.Client.ReceiveTimeout = 15000;
                    IPEndPoint from = null;
                    var datagram = Encoding.UTF8.GetString(collector.Receive(ref from));
                    system.Stop();
                    // Only the record type is checked, since counter values vary from machine to
                    // machine.
                    Assert.Contains("\"record\":\"data\"", datagram);
                }
            }
        }
    }
}
