/*
 * Writes metric values as comma-separated lines to a file, one line per value: UTC time, category,
 * name, value, units and any extra fields. The constructor registers default settings, reads them,
 * and only when both the general metrics switch and the CSV switch are on opens the file and
 * subscribes to configuration saves. Each save re-reads the settings, closes the file and reopens
 * it if still enabled, so folder, file name and overwrite changes take effect. The public logging
 * methods build the line on the calling thread and hand the write to a background task. Writes
 * share one writer guarded by fileLock.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.FileSystem;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Diagnostics.RecordProviders
{
    internal sealed class CsvMetricRecordProvider : DisposableBase, IMetricRecordProvider
    {
        private const string DefaultDateTimeFormat = @"dd/MM/yy HH:mm:ss.fff";
        private const string DefaultFileName = @"ATLAS10Metrics.csv";
        private const string Seperator = ",";
        private readonly IConfigurationService configurationService;
        private readonly IFileSystemProvider fileSystemProvider;
        /// <summary>
        /// Guards creation of the writer and every write-and-flush, so lines from background tasks
        /// never interleave on the shared writer.
        /// </summary>
        private readonly object fileLock = new object();
        private readonly ILogger logger;
        private readonly IStreamWriterFactory streamWriterFactory;
        private bool areCsvMetricsEnabled;
        private bool areMetricsEnabled;
        /// <summary>
        /// Set by CloseFile before the writer is released and cleared just before a file is opened;
        /// while it is set, LogMetric drops entries instead of queuing writes.
        /// </summary>
        private bool fileClosing;
        private IFileStreamAdapter? fileStream;
        private string? outputFilename;
        private bool overwriteTargetEnabled;
        private IStreamWriterAdapter? writer;

        public CsvMetricRecordProvider(IConfigurationService configurationService, ILogger logger,
                                       IFileSystemProvider fileSystemProvider, IStreamWriterFactory streamWriterFactory)
        {
            this.configurationService = configurationService;
            this.logger = logger;
            this.fileSystemProvider = fileSystemProvider;
            this.streamWriterFactory = streamWriterFactory;

            // Defaults are registered before RefreshSettings runs, so the reads that follow find a
            // value for every CSV setting.
            InitialiseDefaultSettings();

            RefreshSettings();

            if (IsEnabled)
            {
                InitialiseLogfile();

                // On each configuration save the settings are re-read and the file is closed and
                // reopened with them.
                this.configurationService.ConfigurationSaved += HandleConfigurationSaved;
            }
        }

        /// <summary>
        /// Both settings switches must be on and the provider must not be disposed; every public
        /// logging method checks this first.
        /// </summary>
        public bool CanLog => IsEnabled && !IsDisposed;

        public bool CanLogCounters => false;

        public bool CanLogEvents => false;

        public string Description => @"Metrics provider which logs metrics to a CSV file.";

        public Guid Identifier => new Guid(@"AF25B07B-0A5E-4703-8D63-6EEB392CE535");

        private bool IsEnabled => areMetricsEnabled && areCsvMetricsEnabled;

        public string Name => @"CSV file based metrics provider";

        public void LogCounter(IMetricCounterDefinition definition, double value)
        {
            if (!CanLog)
                return;

            LogMetric(definition.Category, definition.Name, value, definition.Units);
        }

        /// <summary>
        /// Matches CanLogEvents being false: this provider rejects event logging outright rather
        /// than ignoring it.
        /// </summary>
        public void LogEvent(IMetricDefinition definition, double value, params string[] additionalInformation)
        {
            throw new NotSupportedException();
        }

        public void LogMetric(IMetricDefinition definition, double value, params string[] additionalInformation)
        {
            if (!CanLog)
                return;

            // The units column is always "ms" here, whatever the definition declares, whereas
            // LogCounter uses the definition's own units.
            LogMetric(definition.Category, definition.Name, value, @"ms", additionalInformation);
        }
        
        public void LogMetrics(IMetricDefinition definition, IEnumerable<KeyValuePair<Type, double>> measurements)
        {
            if(!CanLog) return;
            
            foreach (var measurement in measurements)
            {
                // Each measurement becomes its own line named after the definition and the key
                // type, e.g. "Render - Int32", with no additional fields.
                LogMetric(definition.Category, definition.Name + " - " + measurement.Key.Name, measurement.Value,
                          @"ms");
            }
        }
        
        protected override void OnDisposeManagedResources()
        {
            // Removing a handler that was never added has no effect, so this is fine for a
            // provider created while disabled.
            configurationService.ConfigurationSaved -= HandleConfigurationSaved;

            CloseFile();
        }

        private void CloseFile()
        {
            // Raised first so LogMetric stops queuing new lines while the writer and stream are
            // being torn down.
            fileClosing = true;

            if (writer != null)
            {
                // The writer is closed before the stream it writes into, so any buffered text is
                // pushed into the stream before the stream itself is closed.
                writer.Close();
                writer.Dispose();
                writer = null;
            }

            if (fileStream != null)
            {
                fileStream.Close();
                fileStream.Dispose();
                fileStream = null;
            }
        }

        private string GetOutputPath()
        {
            // The folder comes from the logging settings, not the metrics settings; only the file
            // name is a CSV metrics setting.
            configurationService.TryGetStringValue(PlatformResources.ConfigurationDiagnostics,
                                                   PlatformResources.ConfigurationLogging,
                                                   PlatformResources.ConfigurationLogFolderPath,
                                                   out string path);

            var localOutputFilename = outputFilename;
            // A null or empty configured name falls back to the default, e.g. "" gives
            // ATLAS10Metrics.csv in the log folder.
            var localFilename = string.IsNullOrEmpty(localOutputFilename) ? DefaultFileName : localOutputFilename;

            return fileSystemProvider.CombinePaths(path, localFilename);
        }

        private void HandleConfigurationSaved(object sender, EventArgs eventArgs)
        {
            logger.Trace(@"Application configuration updated, so re-initialising CSV metrics.");

            // Settings are refreshed before closing so that the reopen below uses the new path,
            // name and overwrite choice; the file is closed even when CSV metrics were just
            // switched off, which stops further writes.
            RefreshSettings();
            CloseFile();

            if (IsEnabled)
                InitialiseLogfile();
        }

        private void InitialiseDefaultSettings()
        {
            configurationService.RegisterDefaultValue(PlatformResources.SettingsCategoryDiagnostics,
                                                      PlatformResources.SettingsSubCategoryMetrics,
                                                      @"CsvMetricsEnabled", false, false);
            configurationService.RegisterDefaultValue(PlatformResources.SettingsCategoryDiagnostics,
                                                      PlatformResources.SettingsSubCategoryMetrics,
                                                      @"CsvMetricsOverwriteTargetEnabled", false, false);
            configurationService.RegisterDefaultValue(PlatformResources.SettingsCategoryDiagnostics,
                                                      PlatformResources.SettingsSubCategoryMetrics,
                                                      @"CsvMetricsOutputFilename", DefaultFileName, false);
        }

        private void InitialiseLogfile()
        {
            var path = GetOutputPath();

            var overwrite = overwriteTargetEnabled;

            fileClosing = false;
            
            try
            {
                // With overwrite on, FileMode.Create truncates an existing file, so every
                // configuration save that reopens the file also clears it.
                var mode = overwrite ? FileMode.Create : FileMode.OpenOrCreate | FileMode.Append;
                
                // FileShare.ReadWrite lets other processes open the file for reading or writing
                // while this provider holds it.
                fileStream = fileSystemProvider.OpenFile(path, mode, FileAccess.Write, FileShare.ReadWrite);
                lock (fileLock)
                {
                    writer = streamWriterFactory.Create(fileStream);
                }
            }
            catch (IOException exception)
            {
                logger.Error($"Failed to open/create CSV Provider File '{path}'", exception);

                // Leaving writer null makes LogMetric drop every entry until a later configuration
                // save reopens the file successfully.
                writer = null;
            }
        }

        private void LogMetric(string category, string name, double value, string units = @"ms",
                        params string[] additionalInformation)
        {
            // Entries are discarded while closing, or when no file could be opened.
            if (fileClosing || writer == null)
            {
                return;
            }
            
            // The en-GB culture and fixed format keep timestamps day-first, e.g. "05/03/24
            // 14:07:09.123". The value itself is formatted using the invariant culture, so its
            // decimal separator never splits it across two columns.
            var entry = string.Join(Seperator, DateTime.UtcNow.ToString(DefaultDateTimeFormat, new CultureInfo(@"en-GB")),
                                          category, name, value.ToString(CultureInfo.InvariantCulture), units);

            // Extra fields are appended as further columns, e.g. extras "a","b" give "05/03/24
            // 14:07:09.123,Cat,Load,12.5,ms,a,b".
            if (additionalInformation is {Length: > 0})
            {
                entry = string.Join(Seperator, entry, string.Join(Seperator, additionalInformation));
            }

            // The write runs on a background task so the caller never waits on file I/O; separate
            // tasks can run in any order, so lines from rapid calls may land in the file out of
            // call order.
            Task.Factory.StartNew(() => { WriteToFile(entry); });
        }

        private void RefreshSettings()
        {
            configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryDiagnostics,
                                                    PlatformResources.SettingsSubCategoryMetrics,
                                                    @"CsvMetricsEnabled", out areCsvMetricsEnabled);
            configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryDiagnostics,
                                                    PlatformResources.SettingsSubCategoryMetrics,
                                                    @"CsvMetricsOverwriteTargetEnabled", out overwriteTargetEnabled);
            configurationService.TryGetStringValue(PlatformResources.SettingsCategoryDiagnostics,
                                                   PlatformResources.SettingsSubCategoryMetrics,
                                                   @"CsvMetricsOutputFilename", out outputFilename);
            configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryDiagnostics,
                                                    PlatformResources.SettingsSubCategoryMetrics,
                                                    @"Enabled", out areMetricsEnabled);
        }

        private void WriteToFile(string info)
        {
            lock (fileLock)
            {
                // Flushing after each line makes every entry reach the file at once instead of
                // waiting in the writer's buffer.
                writer!.WriteLine(info);

                writer.Flush();
            }
        }
    }
}
