/*
 * Writes metric samples as comma-separated rows to a file in the log folder, but only while both
 * the general metrics setting and the CSV setting are on. The constructor registers default
 * settings, reads them, opens the file and, if enabled, subscribes to configuration saves. Each
 * save re-reads the settings, closes the file and reopens it if still enabled. Rows are built on
 * the calling thread and written on a background task under a lock, then flushed. Disposal
 * unsubscribes and closes the file; counters and metrics are written, while events throw.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.FileSystem;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Diagnostics.Providers
{
    /// <summary>
    /// Implementation of <see cref="IMetricsProvider"/> to log metrics to a CSV file.
    /// </summary>
    internal sealed class CsvMetricsProvider
        : DisposableBase, IMetricsProvider
    {
        /// <summary>
        /// Timestamps are day-first with milliseconds and are formatted with the en-GB culture, so
        /// the output does not depend on the machine's culture.
        /// </summary>
        private const string DefaultDateTimeFormat = "dd/MM/yy HH:mm:ss.fff";
        private const string DefaultFileName = "ATLAS10Metrics.csv";
        private const string Seperator = ",";

        private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
        private readonly IConfigurationService configurationService;
        private readonly IFileSystemProvider fileSystemProvider;
        private readonly ILogger logger;
        private readonly IStreamWriterFactory streamWriterFactory;

        /// <summary>
        /// Set only by RefreshSettings; IsEnabled needs both this and areMetricsEnabled to be true.
        /// </summary>
        private bool areCsvMetricsEnabled;
        private bool areMetricsEnabled;
        private bool disposed;
        /// <summary>
        /// Raised by CloseFile and cleared by InitialiseLogfile; LogMetric checks it so no new
        /// writes are queued once closing starts.
        /// </summary>
        private bool fileClosing;
        private IFileStreamAdapter fileStream;
        /// <summary>
        /// Guards the writer's assignment and every write, so background writes do not interleave
        /// lines.
        /// </summary>
        private readonly object fileLock = new object();
        private string outputFilename;
        private bool overwriteTargetEnabled;
        private IStreamWriterAdapter writer;

        /// <summary>
        /// Initialize a new instance
        /// </summary>
        /// <param name="configurationService"></param>
        /// <param name="logger"></param>
        /// <param name="atlasEnvironmentInfoProvider"></param>
        /// <param name="fileSystemProvider"></param>
        /// <param name="streamWriterFactory"></param>
        public CsvMetricsProvider(
            IConfigurationService configurationService,
            ILogger logger,
            IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider,
            IFileSystemProvider fileSystemProvider,
            IStreamWriterFactory streamWriterFactory)
        {
            this.configurationService = configurationService;
            this.logger = logger;
            this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;
            this.fileSystemProvider = fileSystemProvider;
            this.streamWriterFactory = streamWriterFactory;

            // Defaults are registered before the settings are read, so the reads can find a value
            // even when nothing has been saved.
            InitialiseDefaultSettings();
            RefreshSettings();

            // The saved-settings subscription is made only here, so it is fixed for the lifetime
            // of the instance.
            if (IsEnabled)
            {
                InitialiseLogfile();

                configurationService.ConfigurationSaved += HandleConfigurationSaved;
            }
        }

        #region Overrides of DisposableBase

        protected override void Dispose(bool disposing)
        {
            // Work is done only on the managed-dispose path, and the disposed flag turns repeat
            // calls into no-ops.
            if (disposed || !disposing)
                return;

            // Setting this first makes CanLog false, so later log calls return before formatting
            // anything.
            disposed = true;
            configurationService.ConfigurationSaved -= HandleConfigurationSaved;
            CloseFile();
        }

        #endregion

        #region Implementation of IMetricsProvider

        public bool CanLog
        {
            get { return IsEnabled && !disposed; }
        }

        public bool CanLogCounters
        {
            // Reports false even though LogCounter still writes rows whenever CanLog is true.
            get { return false; }
        }

        public bool CanLogEvents
        {
            get { return false; }
        }

        public string Description
        {
            get { return "Metrics provider which logs metrics to a CSV file."; }
        }

        public Guid Identifier
        {
            // A new Guid is built on each read, but it always has the same value.
            get { return new Guid("AF25B07B-0A5E-4703-8D63-6EEB392CE535"); }
        }

        public string Name
        {
            get { return "CSV file based metrics provider"; }
        }

        public void LogCounter(IMetricCounterDefinition definition, double value)
        {
            if (!CanLog)
                return;

            // Counters keep their definition's units, while the public LogMetric always records
            // "ms".
            LogMetric(definition.Category, definition.Name, value, definition.Units);
        }

        public void LogEvent(IMetricDefinition definition, double value, params string[] additionalInformation)
        {
            throw new NotSupportedException("The CSV metrics provider does not log events.");
        }

        public void LogMetric(IMetricDefinition definition, double value, params string[] additionalInformation)
        {
            if (!CanLog)
                return;

            // Any additional information is appended to the row as extra trailing columns.
            LogMetric(definition.Category, definition.Name, value, "ms", additionalInformation);
        }

        public void LogMetrics(IMetricDefinition definition, IEnumerable<KeyValuePair<Type, double>> measurements)
        {
            if (!CanLog)
                return;

            foreach (var measurement in measurements)
            {
                // One row per measurement, with the key type's short name appended to the name;
                // for example, name "Load" and type Foo give "Load - Foo".
                LogMetric(definition.Category, definition.Name + " - " + measurement.Key.Name, measurement.Value, "ms");
            }
        }
        
        #endregion

        private void CloseFile()
        {
            // Raised first so LogMetric stops queuing new rows; tasks that are already queued
            // still run WriteToFile.
            fileClosing = true;

            // The writer is closed before the stream it wraps.
            if (this.writer != null)
            {
                this.writer.Close();
                this.writer.Dispose();
                this.writer = null;
            }

            if (this.fileStream != null)
            {
                this.fileStream.Close();

                this.fileStream.Dispose();
                this.fileStream = null;
            }
        }

        private string GetOutputPath()
        {
            var path = atlasEnvironmentInfoProvider.LogFolderPath;

            var filename = this.outputFilename;
            // A null or empty configured name falls back to the default file name, which is then
            // joined to the log folder.
            var fullFilename = string.IsNullOrEmpty(filename) ? DefaultFileName : filename;

            return fileSystemProvider.CombinePaths(path, fullFilename);
        }

        private void HandleConfigurationSaved(object sender, EventArgs eventArgs)
        {
            this.logger.Trace("Application configuration updated, so re-initialising CSV metrics.");

            // Settings are re-read so reopening uses the current overwrite flag and file name.
            RefreshSettings();
            // Close then reopen, so a changed file name moves output to the new file, and with
            // overwrite on, the reopen truncates the file.
            CloseFile();
            if (IsEnabled)
                InitialiseLogfile();
        }

        private void InitialiseDefaultSettings()
        {
            // Defaults to false, so no file is opened until this setting and the general "Enabled"
            // setting are both switched on.
            this.configurationService.RegisterDefaultValue(
                PlatformResources.SettingsCategoryDiagnostics,
                PlatformResources.SettingsSubCategoryMetrics,
                "CsvMetricsEnabled",
                false,
                false
            );
            this.configurationService.RegisterDefaultValue(
                PlatformResources.SettingsCategoryDiagnostics,
                PlatformResources.SettingsSubCategoryMetrics,
                "CsvMetricsOverwriteTargetEnabled",
                false,
                false
            );
            this.configurationService.RegisterDefaultValue(
                PlatformResources.SettingsCategoryDiagnostics,
                PlatformResources.SettingsSubCategoryMetrics,
                "CsvMetricsOutputFilename",
                DefaultFileName,
                false
            );
        }

        private void InitialiseLogfile()
        {
            string fullFilename = GetOutputPath();
            // The flag is read from the last RefreshSettings call. FileMode.Create truncates an
            // existing file, while Append keeps writing at its end.
            bool isOverwriteTargetEnabled = overwriteTargetEnabled;

            this.fileClosing = false;
            try
            {
                var fileMode = isOverwriteTargetEnabled ? FileMode.Create : FileMode.Append;
                // FileShare.ReadWrite lets other readers and writers open the file while this
                // provider holds it.
                this.fileStream = this.fileSystemProvider.OpenFile(fullFilename, fileMode, FileAccess.Write, FileShare.ReadWrite);

                lock (fileLock)
                {
                    // The writer is assigned under the same lock that WriteToFile takes.
                    this.writer = this.streamWriterFactory.Create(fileStream);
                }
            }
            catch (IOException e)
            {
                // Only IOException is caught. The writer is left null, so LogMetric drops every
                // row until a later configuration save reopens the file.
                this.logger.Error(string.Format("Failed to open/create CSV Provider File '{0}'", fullFilename), e);
                this.writer = null;
            }
        }

        private void LogMetric(string category, string name, double value, string units = "ms", params string[] additionalInformation)
        {
            if (fileClosing || this.writer == null)
                return;

            // Row columns are timestamp, category, name, value and units. The value uses the
            // invariant culture, so 1.5 is written as "1.5" and not "1,5".
            var entry = string.Join(
                Seperator,
                DateTime.UtcNow.ToString(DefaultDateTimeFormat, new CultureInfo("en-GB")),
                category,
                name,
                value.ToString(CultureInfo.InvariantCulture),
                units
            );

            if (additionalInformation != null && additionalInformation.Length > 0)
            {
                // For example, extras {"a","b"} append ",a,b" to the row.
                entry = string.Join(Seperator, entry, string.Join(Seperator, additionalInformation));
            }

            //Background thread writing to file
            Task.Factory.StartNew(() => WriteToFile(entry));
        }

        private void RefreshSettings()
        {
            // The values are written straight into the fields. IsEnabled combines the first and
            // last values read here, while the overwrite flag and file name are used when the file
            // is next opened.
            configurationService.TryGetBooleanValue(
                PlatformResources.SettingsCategoryDiagnostics,
                PlatformResources.SettingsSubCategoryMetrics,
                "CsvMetricsEnabled",
                out areCsvMetricsEnabled
            );

            configurationService.TryGetBooleanValue(
                PlatformResources.SettingsCategoryDiagnostics,
                PlatformResources.SettingsSubCategoryMetrics,
                "CsvMetricsOverwriteTargetEnabled",
                out overwriteTargetEnabled
            );

            configurationService.TryGetStringValue(
                PlatformResources.SettingsCategoryDiagnostics,
                PlatformResources.SettingsSubCategoryMetrics,
                "CsvMetricsOutputFilename",
                out outputFilename
            );

            configurationService.TryGetBooleanValue(
                PlatformResources.SettingsCategoryDiagnostics,
                PlatformResources.SettingsSubCategoryMetrics,
                "Enabled",
                out areMetricsEnabled
            );
        }

        private void WriteToFile(string info)
        {
            lock (fileLock)
            {
                // Flushing after each line keeps the file current for others who have it open
                // under the shared access.
                this.writer.WriteLine(info);
                this.writer.Flush();
            }
        }

        private bool IsEnabled
        {
            // Both the general metrics setting and the CSV-specific setting must be true.
            get { return areMetricsEnabled && areCsvMetricsEnabled; }
        }
    }
}
