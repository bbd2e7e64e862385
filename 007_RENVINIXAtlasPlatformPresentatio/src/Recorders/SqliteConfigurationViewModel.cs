/*
 * Holds the SQLite recorder settings for a configuration view: a database file path plus two
 * flags, kept in memory only with no configuration service involved. The path starts as a unique
 * file name in the SQLRace folder, and the DataSource setter either restores such a default,
 * rejects an unusable path with a ValidationException, or stores the path with its extension
 * forced to .ssndb. The path dialog command feeds its result into that same setter, and
 * IsConfigurationValid re-checks the stored path each time it is read.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Windows.Input;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Recorders
{
    internal sealed class SqliteConfigurationViewModel: ViewModelBase, ISqliteConfigurationViewModel
    {
        #region Constants

        /// <summary>
        /// Base name handed to CreateUniqueFileName together with the SQLRace folder.
        /// </summary>
        private const string RecordersDefaultSqliteFileName = "sessions.ssndb";

        #endregion

        #region Fields

        private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
        private readonly IDialogProvider dialogProvider;
        private readonly IFileSystemProvider fileSystemProvider;
        private bool autoExportSessionsEnabled;
        private string dataSource;
        private bool deleteRecordedSessionOnClose;

        #endregion

        #region Constructors

        public SqliteConfigurationViewModel(IDialogProvider dialogProvider, IFileSystemProvider fileSystemProvider, IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider)
        {
            this.dialogProvider = dialogProvider;
            this.fileSystemProvider = fileSystemProvider;
            this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;

            // Set on the field directly, so construction raises no change notification.
            dataSource = CreateDefaultDataSource();
            ShowDataSourcePathDialogCommand = new DelegateCommand(HandleShowDataSourcePathDialogCommand);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether automatic export of sessions to a Workbook is enabled.
        /// </summary>
        public bool AutoExportSessionsEnabled
        {
            get
            {
                return autoExportSessionsEnabled;
            }

            set
            {
                autoExportSessionsEnabled = value;
                NotifyPropertyChanged(nameof(AutoExportSessionsEnabled));
            }
        }

        /// <summary>
        /// Gets or sets the data source path.
        /// </summary>
        public string DataSource
        {
            get
            {
                return dataSource;
            }

            set
            {
                // A null or empty value resets to a freshly created default rather than clearing
                // the path.
                if (string.IsNullOrEmpty(value))
                {
                    dataSource = CreateDefaultDataSource();
                }
                else
                {
                    // Validation runs on the path as given, before the extension change, so the
                    // folder check applies to the caller's folder and the file name only has to be
                    // non-empty.
                    if (!IsPathValid(value))
                    {
                        throw new ValidationException("Invalid DataSource path: " + value);
                    }

                    dataSource = value;

                    // The extension comparison ignores case, so "run.SSNDB" is kept as is, while
                    // "D:\Data\run.db" becomes "D:\Data\run.ssndb"; a path with no extension also
                    // goes through ChangeExtension.
                    if (!string.Equals(fileSystemProvider.GetExtension(dataSource), ".ssndb", StringComparison.OrdinalIgnoreCase))
                    {
                        dataSource = fileSystemProvider.ChangeExtension(dataSource, ".ssndb");
                    }
                }

                NotifyPropertyChanged(nameof(DataSource));
            }
        }

        public bool DeleteRecordedSessionOnClose
        {
            get { return deleteRecordedSessionOnClose; }
            set
            {
                deleteRecordedSessionOnClose = value;
                NotifyPropertyChanged(nameof(DeleteRecordedSessionOnClose));
            }
        }

        /// <inheritdoc />
        public bool IsConfigurationValid
        {
            // Evaluated on every read, so a path that was valid when set reports false once its
            // folder no longer exists.
            get { return IsValidPath(dataSource); }
        }

        /// <summary>
        /// Gets the command that shows the data source path dialog box.
        /// </summary>
        public ICommand ShowDataSourcePathDialogCommand { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Handles the <see cref="ShowDataSourcePathDialogCommand"/>.
        /// </summary>
        private void HandleShowDataSourcePathDialogCommand()
        {
            // Initialize the save file dialog settings
            var options = new SaveFileDialogOptions
            {
                Filter = "ssndb Files|*.ssndb|All Files|*.*",
                ValidateNames = true,
                CheckPathExists = true,
                CheckFileExists = false,
                OverwritePrompt = false,
                CreatePrompt = false,
                AddExtension = true,
                DefaultExt = "ssndb",
                InitialDirectory = fileSystemProvider.GetDirectoryName(DataSource)
            };

            // Only an exact empty string is ignored; any other result, null included, goes to the
            // DataSource setter, where null or empty resets to a new default and an invalid path
            // throws ValidationException.
            string fileName = dialogProvider.ShowSaveFileDialog(options);

            if (fileName != string.Empty)
            {
                DataSource = fileName;
            }
        }

        private string CreateDefaultDataSource()
        {
            string value = fileSystemProvider.CreateUniqueFileName(atlasEnvironmentInfoProvider.SQLRaceFolderPath, RecordersDefaultSqliteFileName);
            return value;
        }

        /// <summary>
        /// A path is accepted only if it is non-null, not an unmapped network path, has an existing
        /// parent folder and has a non-empty file name.
        /// </summary>
        private bool IsPathValid(string path)
        {
            if (path == null)
            {
                return false;
            }

            // Don't allow saving to shared network folders. They're problematic because the user may not always be
            // connected and the connection may disappear (at which point the app will crash when coming back to the
            // file path).
            if (fileSystemProvider.IsUnmappedNetworkPath(path))
            {
                return false;
            }

            string folderPath = fileSystemProvider.GetDirectoryName(path);
            string fileName = fileSystemProvider.GetFileName(path);
            return fileSystemProvider.FolderExists(folderPath) && !string.IsNullOrEmpty(fileName);
        }

        private bool IsValidPath(string value)
        {
            bool isValid = IsPathValid(value);
            return isValid;
        }

        #endregion
    }
}
