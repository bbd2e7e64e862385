/*
 * Presents the choice of database engine for recorded sessions, together with that engine's own
 * settings and an export folder. On construction it loads the available engines and creates one
 * configuration view per engine up front. Selecting an engine swaps in the matching view and
 * adopts the ISqlConfigurationViewModel found in that view's DataContext. DataSource,
 * DeleteRecordedSessionOnClose and AutoExportSessionsEnabled read and write that inner view model,
 * and its PropertyChanged events are re-raised here so bindings on this object refresh.
 * User-facing setters mark IsDirty, which Init clears after loading stored values.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Configuration;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Api.Recorders;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    public sealed class SqlRaceConfigurationViewModel : ViewModelBase, ISqlRaceConfigurationViewModel
    {
        /// <summary>
        /// Keyed by the configuration view name the mapping returns for each engine; filled once in
        /// RefreshDbEngines and looked up on every engine change.
        /// </summary>
        private readonly Dictionary<string, object> dbEnginesViews = new Dictionary<string, object>();
        private readonly IDbEnginesConfigurationMapping dbEnginesConfigurationMapping;
        private readonly IDbEngineService dbEngineService;
        private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
        private readonly IDialogProvider dialogProvider;
        private readonly IFileSystemProvider fileSystemProvider;
        private readonly IViewFactory viewFactory;
        /// <summary>
        /// The DataContext of the current engine view when it implements
        /// ISqlConfigurationViewModel, otherwise null; while null the pass-through setters do
        /// nothing and IsConfigurationValid is false.
        /// </summary>
        private ISqlConfigurationViewModel configurationViewModel;
        private object dbEngineConfigurationView;
        private IList<IDbEngine> dbEngines;
        private IDbEngine selectedDbEngine;
        private string exportFolder;
        private const string ExportsSubfolder = "Exports";

        public SqlRaceConfigurationViewModel(IViewFactory viewFactory, IDbEngineService dbEngineService,
            IDbEnginesConfigurationMapping dbEnginesConfigurationMapping, IDialogProvider dialogProvider,
            IFileSystemProvider fileSystemProvider, IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider)
        {
            this.viewFactory = viewFactory;
            this.dbEngineService = dbEngineService;
            this.dbEnginesConfigurationMapping = dbEnginesConfigurationMapping;
            // Starts empty so that ValidateProperties below sees a count of zero and loads the
            // engines.
            this.dbEngines = new ObservableCollection<IDbEngine>();
            this.dialogProvider = dialogProvider;
            this.fileSystemProvider = fileSystemProvider;
            this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;
            // Set before any engine is chosen, so IsExportConfigurationValid has a folder to check
            // even if Init is never called.
            this.exportFolder = CreateDefaultExportFolder();

            this.ShowExportFolderDialogCommand = new DelegateCommand(this.HandleShowExportFolderDialogCommand);

            ValidateProperties();
        }

        public string DataSource
        {
            get => this.configurationViewModel?.DataSource;
            set
            {
                // Without an inner view model there is nowhere to store the value, so it is
                // dropped and IsDirty stays unchanged.
                if (this.configurationViewModel == null) { return; }
                // Compares against the inner view model's current value, so writing the same data
                // source again does not mark the configuration dirty.
                if (this.DataSource == value) { return; }

                this.configurationViewModel.DataSource = value;
                this.IsDirty = true;
            }
        }

        public string DbEngine
        {
            // The engine is identified by its FriendlyName; null when no engine is selected.
            get => this.SelectedDbEngine?.FriendlyName;
            set
            {
                if (this.DbEngine == value) { return; }

                // A name that matches no engine in DbEngines selects null.
                SetDbEngine(value);
                this.IsDirty = true;
            }
        }

        public object DbEngineConfigurationView
        {
            get => this.dbEngineConfigurationView;
            private set
            {
                // The inner view model is only re-resolved when SetProperty reports a new view, so
                // re-selecting an engine whose view is already shown keeps the current
                // subscription.
                if (this.SetProperty(ref this.dbEngineConfigurationView, value, nameof(DbEngineConfigurationView)))
                {
                    this.HandleConfigurationViewChanged();
                }
            }
        }

        public IList<IDbEngine> DbEngines
        {
            get => this.dbEngines;
            set => this.SetProperty(ref this.dbEngines, value, nameof(DbEngines));
        }

        public bool DeleteRecordedSessionOnClose
        {
            get => this.configurationViewModel?.DeleteRecordedSessionOnClose ?? false;
            set
            {
                if (this.configurationViewModel == null) { return; }
                if (this.DeleteRecordedSessionOnClose == value) { return; }

                this.configurationViewModel.DeleteRecordedSessionOnClose = value;
                this.IsDirty = true;
            }
        }

        public string ExportFolder
        {
            get => this.exportFolder;
            set
            {
                //Ok for value to be null or empty as we'll just use the default export folder path instead.
                if (string.IsNullOrEmpty(value))
                {
                    // Resetting to the default raises a change notification but does not mark
                    // IsDirty.
                    this.exportFolder = CreateDefaultExportFolder();
                    NotifyPropertyChanged(nameof(ExportFolder));
                    return;
                }

                // An invalid path is rejected by throwing ValidationException and the previous
                // folder is kept; Init passes its stored folder through this setter, so Init can
                // throw too.
                if (!this.IsValidFolder(value))
                {
                    throw new ValidationException("Invalid Export Folder path: " + value);
                }

                this.exportFolder = value;
                NotifyPropertyChanged(nameof(ExportFolder));
                this.IsDirty = true;
            }
        }

        public bool IsConfigurationValid
        {
            // Needs both a selected engine and an inner view model that reports itself valid.
            get => this.SelectedDbEngine != null && this.configurationViewModel != null && this.configurationViewModel.IsConfigurationValid;
        }

        public bool IsExportConfigurationValid
        {
            // Independent of the inner view model: only an engine being selected and the current
            // folder passing IsValidFolder count.
            get => this.SelectedDbEngine != null && IsValidFolder(exportFolder);
        }

        public bool AutoExportSessionsEnabled
        {
            get => this.configurationViewModel?.AutoExportSessionsEnabled ?? false;
            set
            {
                if (this.configurationViewModel == null) { return; }
                if (this.AutoExportSessionsEnabled == value) { return; }

                this.configurationViewModel.AutoExportSessionsEnabled = value;
                this.IsDirty = true;
            }
        }

        public bool IsDirty { get; set; }
        public bool IsCalledFromExportData { get; set; }

        public IDbEngine SelectedDbEngine
        {
            get => this.selectedDbEngine;
            set
            {
                if (this.selectedDbEngine == value) { return; }

                // Clears the data source on the outgoing engine's view model before switching, so
                // a value chosen for one engine is not carried over to the next.
                this.DataSource = null;

                this.selectedDbEngine = value;

                // Selecting null leaves the previous configuration view and inner view model in
                // place.
                if (this.selectedDbEngine != null)
                {
                    AssignSelectedConfigurationView();
                }

                NotifyPropertyChanged(nameof(SelectedDbEngine));
                this.IsDirty = true;
            }
        }

        /// <summary>
        /// Order matters: the engine is set first so its view and inner view model exist before
        /// DataSource, AutoExportSessionsEnabled and DeleteRecordedSessionOnClose are written into
        /// it, and IsDirty is cleared last because each of those setters can set it.
        /// </summary>
        public void Init(string dbEngine, string dataSource, bool deleteRecordedSessionOnClose, bool autoExportSessionsEnabled, string exportFolder)
        {
            DbEngine = dbEngine;
            DataSource = dataSource;
            ExportFolder = exportFolder;
            AutoExportSessionsEnabled = autoExportSessionsEnabled;
            DeleteRecordedSessionOnClose = deleteRecordedSessionOnClose;
            IsDirty = false;
        }

        public void SetDbEngine(string dbEngine)
        {
            this.SelectedDbEngine = this.DbEngines.FirstOrDefault(x => x.FriendlyName == dbEngine);
        }

        public void ValidateProperties()
        {
            // Loads engines only while the list is empty, so repeated calls do not create the
            // per-engine views again.
            if (this.DbEngines.Count == 0)
            {
                RefreshDbEngines();
            }
        }

        public ICommand ShowExportFolderDialogCommand { get; private set; }

        private void AssignSelectedConfigurationView()
        {
            // Throws KeyNotFoundException if this engine's view name was not registered by
            // RefreshDbEngines.
            this.DbEngineConfigurationView = this.dbEnginesViews[this.dbEnginesConfigurationMapping.GetConfigurationViewName(this.selectedDbEngine)];
        }

        private bool IsValidFolder(string value)
        {
            // UNC Paths to a mapped network drive are not accepted as the recorder
            // might importing from a different user session (different user maps the drive to something else than this user) 
            if (this.fileSystemProvider.IsUnmappedNetworkPath(value))
            {
                return false;
            }

            // A missing folder is still accepted when its path ends with Exports and its parent
            // exists: with D:\Data present, D:\Data\Exports passes and D:\Data\Other fails; the
            // check is plain text, so D:\Data\MyExports passes as well.
            if (!this.fileSystemProvider.FolderExists(value))
            {
                if (value.EndsWith(ExportsSubfolder, StringComparison.Ordinal))
                {
                    string parentFolder = this.fileSystemProvider.GetDirectoryName(value);
                    return fileSystemProvider.FolderExists(parentFolder);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The default is SQLRaceFolderPath with the Exports subfolder appended, e.g. C:\SQLRace
        /// becomes C:\SQLRace\Exports.
        /// </summary>
        private string CreateDefaultExportFolder() => Path.Combine(atlasEnvironmentInfoProvider.SQLRaceFolderPath, ExportsSubfolder);

        private void HandleShowExportFolderDialogCommand()
        {
            // An empty result keeps the current folder; any other result goes through the
            // ExportFolder setter, which throws ValidationException for an invalid path and falls
            // back to the default for null.
            string folderName = this.dialogProvider.ShowFolderBrowserDialog(this.ExportFolder, null, null, true);
            if (folderName != string.Empty)
            {
                this.ExportFolder = folderName;
            }
        }

        private void HandleConfigurationViewChanged()
        {
            // A view that is not an IView leaves the current inner view model and subscription
            // unchanged.
            var view = DbEngineConfigurationView as IView;
            if (view == null) { return; }

            if (view.DataContext is ISqlConfigurationViewModel configurationViewModel)
            {
                // The old subscription is removed first so events from a previously shown engine
                // view stop being forwarded.
                if (this.configurationViewModel != null)
                {
                    this.configurationViewModel.PropertyChanged -= HandleSqlConfigurationViewModelPropertyChanged;
                }

                this.configurationViewModel = configurationViewModel;
                this.AutoExportSessionsEnabled = configurationViewModel.AutoExportSessionsEnabled;
                this.DataSource = configurationViewModel.DataSource;
                this.DeleteRecordedSessionOnClose = configurationViewModel.DeleteRecordedSessionOnClose;
                configurationViewModel.PropertyChanged += HandleSqlConfigurationViewModelPropertyChanged;
            }
            else
            {
                // With no inner view model the pass-through setters become no-ops and
                // IsConfigurationValid reports false.
                this.configurationViewModel = null;
            }

        }

        private void HandleSqlConfigurationViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Re-raises the inner notification with its original property name, so bindings to
            // same-named properties here, such as DataSource, update.
            NotifyPropertyChanged(e);
        }

        private void RefreshDbEngines()
        {
            // Materialised once so the engines can be iterated for view creation and then stored
            // as the DbEngines list.
            List<IDbEngine> dbEngines = this.dbEngineService.GetDbEngines().ToList();

            foreach (var dbEngine in dbEngines)
            {
                // Each engine's view is created up front; two engines mapping to the same view
                // name would make Dictionary.Add throw ArgumentException.
                var configurationView = viewFactory.CreateView<IView>(this.dbEnginesConfigurationMapping.GetConfigurationViewName(dbEngine), null);
                this.dbEnginesViews.Add(this.dbEnginesConfigurationMapping.GetConfigurationViewName(dbEngine), configurationView);
            }

            // Replaces the initial empty collection and raises the DbEngines change notification
            // through SetProperty.
            this.DbEngines = dbEngines;
        }
    }
}
