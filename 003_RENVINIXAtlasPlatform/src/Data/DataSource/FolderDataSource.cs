/*
 * Represents a folder on disk as a data source whose session summaries come from two places: a
 * SQLite session indexing cache reached through the connection manager, and session files read
 * directly from the folder by the file processor. The constructor normalizes the name, derives the
 * value and enabled state from the path, and stamps the folder type id. GetSessionSummariesAsync
 * runs both loads on a worker thread and merges their results, logging rather than throwing when
 * either load fails. Path and the two processing flags raise PropertyChanged when set, and the
 * explicit IDataSource members forward to the base class.
 */
namespace RENVINIX.Atlas.Platform.Data.DataSource
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Threading.Tasks;

    using RENVINIX.Atlas.Api;
    using RENVINIX.Atlas.Api.Data.DataSource;
    using RENVINIX.Atlas.Api.Data.Sessions;
    using RENVINIX.Atlas.Api.Diagnostics;
    using RENVINIX.Atlas.Api.Core.Diagnostics;
    using RENVINIX.Atlas.Platform.Properties;

    internal class FolderDataSource : DataSourceBase, IFolderDataSource
    {
        private readonly IConnectionManager connectionManager;
        private readonly ILogger logger;
        private readonly ISessionQueryService sessionQueryService;
        private readonly ISsn2FileProcessor ssn2FileProcessor;

        private string path;
        private bool processAssociates;
        private bool processSubfolders;

        public FolderDataSource(string name, string path, bool processAssociates, bool processSubfolders, ISessionQueryService sessionQueryService, ILogger logger, IFileSystemProvider fileSystemProvider, ISsn2FileProcessor ssn2FileProcessor, IConnectionManager connectionManager)
        {
            this.sessionQueryService = sessionQueryService;
            this.logger = logger;
            this.ssn2FileProcessor = ssn2FileProcessor;
            this.connectionManager = connectionManager;

            // Trailing backslashes are trimmed, so "C:\Data\" becomes "C:\Data"; a null or
            // whitespace name becomes an empty string.
            Name = string.IsNullOrWhiteSpace(name) ? string.Empty : name.TrimEnd('\\');
            FriendlyName = Name;
            // When no path is given, Value falls back to the trimmed name.
            Value = path ?? Name;
            // Folder existence is checked only once, here; with a null path IsEnabled is left at
            // the base class value.
            if (path != null) IsEnabled = fileSystemProvider.FolderExists(path);

            // Assigning through the properties raises PropertyChanged, but no handler can be
            // subscribed yet during construction.
            Path = path;
            ProcessAssociates = processAssociates;
            ProcessSubfolders = processSubfolders;

            DataSourceTypeId = Constants.FolderDataSourceTypeId;
        }

        public string Image => PlatformResources.ImageFolderOpen;

        public string Path
        {
            get
            {
                return path;
            }
            set
            {
                path = value;
                OnPropertyChanged("Path");
            }
        }

        public bool ProcessAssociates
        {
            get
            {
                return processAssociates;
            }
            set
            {
                processAssociates = value;
                OnPropertyChanged("ProcessAssociates");
            }
        }

        public bool ProcessSubfolders
        {
            get
            {
                return processSubfolders;
            }
            set
            {
                processSubfolders = value;
                OnPropertyChanged("ProcessSubfolders");
            }
        }

        public override Type Type
        {
            get
            {
                return typeof(IFolderDataSource);
            }
        }

        public override string GetConnectionString()
        {
            return connectionManager.GetSqliteSessionIndexingCacheConnection().ConnectionString;
        }

        /// <summary>
        /// The key is the raw path, not the trimmed Name, so it can be null or still end in a
        /// backslash.
        /// </summary>
        public string GetDataSourceKey()
        {
            return Path;
        }

        public override string GetDataSourceName()
        {
            return FriendlyName;
        }

        public Task<ReadOnlyCollection<ISessionSummary>> GetSessionSummariesAsync()
        {
            return Task.Run(() =>
            {
                var sessionSummaries = new List<ISessionSummary>();
                // With no path, an empty collection is returned without touching either source.
                if (Path == null)
                    return new ReadOnlyCollection<ISessionSummary>(sessionSummaries);

                // Declared outside the try so the error message can show it; it stays null if
                // GetConnectionString itself throws.
                string connectionString = null;
                try
                {
                    connectionString = GetConnectionString();
                    sessionSummaries.AddRange(sessionQueryService.LoadSessionSummaries(connectionString, Path, processSubfolders));
                }
                catch (Exception ex)
                {
                    logger.Error($"Error retrieving session summaries from db {connectionString}", ex);
                }

                // This load runs even if the cache query failed, and its results are appended to
                // the cache results with no deduplication.
                try
                {
                    sessionSummaries.AddRange(ssn2FileProcessor.LoadSessionSummariesFromFolder(Path, ProcessSubfolders));
                }
                catch (Exception ex)
                {
                    logger.Error($"Error retrieving session summaries from folder {Path}", ex);
                }
                return new ReadOnlyCollection<ISessionSummary>(sessionSummaries);
            });
        }

        /// <summary>
        /// Virtual so subclasses can react to or intercept property change notifications.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Subscribing through IDataSource attaches the handler to the base class event, so both
        /// access paths share one invocation list.
        /// </summary>
        event EventHandler<ValueChangedEventArgs<bool>> IDataSource.IsCheckedChanged
        {
            add
            {
                base.IsCheckedChanged += value;
            }
            remove
            {
                base.IsCheckedChanged -= value;
            }
        }

        event EventHandler<ValueChangedEventArgs<bool>> IDataSource.IsEnabledChanged
        {
            add
            {
                base.IsEnabledChanged += value;
            }
            remove
            {
                base.IsEnabledChanged -= value;
            }
        }

        /// <summary>
        /// These explicit implementations only forward to the base class members, so reads and
        /// writes through IDataSource hit the same state.
        /// </summary>
        Guid IDataSource.DataSourceTypeId
        {
            get
            {
                return this.DataSourceTypeId;
            }
        }

        string IDataSource.FriendlyName
        {
            get
            {
                return this.FriendlyName;
            }
        }

        Guid IDataSource.InstanceIdentifier
        {
            get
            {
                return this.InstanceIdentifier;
            }
        }

        bool IDataSource.IsChecked
        {
            get
            {
                return this.IsChecked;
            }
            set
            {
                // Writes go straight to the base property, so any change notification is whatever
                // the base class raises.
                this.IsChecked = value;
            }
        }

        bool IDataSource.IsEnabled
        {
            get
            {
                return this.IsEnabled;
            }
            set
            {
                this.IsEnabled = value;
            }
        }

        string IDataSource.Name
        {
            get
            {
                return this.Name;
            }
        }

        string IDataSource.Value
        {
            get
            {
                return this.Value;
            }
        }

        /// <summary>
        /// Raised only by OnPropertyChanged in this class, for Path, ProcessAssociates and
        /// ProcessSubfolders.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
