/*
 * Keeps the indexed folder list in step with the file session watcher service. The constructor
 * subscribes to the service's three folder events and builds the list once, and each event posts a
 * full rebuild to the background dispatcher. A rebuild clears the selection, replaces the whole
 * collection with fresh row view models, then starts one check per row. The add, properties and
 * remove commands never edit the list themselves; it changes when the service raises an event or
 * the refresh button is used. Disposing removes the three handlers.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows.Input;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    /// <summary>
    /// Lists the folders the file session watcher indexes, checks each one, and adds, edits and
    /// removes them through the watcher service. The list is rebuilt whenever the service reports
    /// a folder added, removed or updated.
    /// </summary>
    internal sealed class FolderIndexingDialogViewModel : MessageDialogViewModelBase, IFolderIndexingDialogViewModel
    {
        private readonly IDialogProvider dialogProvider;
        private readonly IFileSessionWatcherService fileSessionWatcherService;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        /// <summary>
        /// The collection is replaced on each refresh rather than edited, so the setter raises one
        /// change for the whole list.
        /// </summary>
        private ObservableCollection<IIndexedFolderViewModel> indexedFolders = new ObservableCollection<IIndexedFolderViewModel>();
        private IIndexedFolderViewModel selectedFolder;

        public FolderIndexingDialogViewModel(IDialogProvider dialogProvider, IFileSessionWatcherService fileSessionWatcherService, IDispatcherSchedulerProvider schedulerProvider)
        {
            this.dialogProvider = dialogProvider;
            this.fileSessionWatcherService = fileSessionWatcherService;
            this.schedulerProvider = schedulerProvider;

            // One handler serves all three events because any change leads to a full rebuild.
            // These subscriptions are removed in OnDisposeManagedResources; while they stand, the
            // service's events hold a reference to this view model.
            this.fileSessionWatcherService.FolderAdded += this.HandleFoldersChanged;
            this.fileSessionWatcherService.FolderRemoved += this.HandleFoldersChanged;
            this.fileSessionWatcherService.FolderUpdated += this.HandleFoldersChanged;

            this.AddButtonCommand = new DelegateCommand<IWindow>(this.ExecuteAddButtonCommand);
            // The remove and properties handlers read SelectedFolder.FolderDataSource without a
            // null check and rely on this condition.
            this.PropertiesButtonCommand = new DelegateCommand<IWindow>(this.ExecutePropertiesButtonCommand, _ => this.SelectedFolder != null);
            this.RemoveButtonCommand = new DelegateCommand<IWindow>(this.ExecuteRemoveButtonCommand, _ => this.SelectedFolder != null);
            this.RefreshButtonCommand = new DelegateCommand(this.RefreshFolders);

            // The list is built and checked once here, so the dialog shows the current folders
            // before any event arrives.
            this.RefreshFolders();
        }

        public ICommand AddButtonCommand { get; }

        public ObservableCollection<IIndexedFolderViewModel> IndexedFolders
        {
            get => this.indexedFolders;
            private set => this.SetProperty(ref this.indexedFolders, value);
        }

        public ICommand PropertiesButtonCommand { get; }

        public ICommand RefreshButtonCommand { get; }

        public ICommand RemoveButtonCommand { get; }

        public IIndexedFolderViewModel SelectedFolder
        {
            get => this.selectedFolder;
            set => this.SetProperty(ref this.selectedFolder, value);
        }

        protected override void OnDisposeManagedResources()
        {
            this.fileSessionWatcherService.FolderAdded -= this.HandleFoldersChanged;
            this.fileSessionWatcherService.FolderRemoved -= this.HandleFoldersChanged;
            this.fileSessionWatcherService.FolderUpdated -= this.HandleFoldersChanged;
            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// Each folder is checked on the task pool with the watcher's own validation, and the
        /// result shown on the dispatcher.
        /// </summary>
        private void CheckFolders()
        {
            foreach (var folderViewModel in this.IndexedFolders)
            {
                var localViewModel = folderViewModel;
                // The row shows Checking as soon as the pass starts, before its validation has
                // run.
                localViewModel.SetState(ConnectionCheckState.Checking);

                // Validation runs on the task pool, not on the dispatcher. Its out message is
                // discarded, so only the boolean result chooses the state.
                Scheduler.Schedule(this.schedulerProvider.TaskPool, () =>
                {
                    var folder = localViewModel.FolderDataSource;
                    var isValid = this.fileSessionWatcherService.Validate(folder, folder.FriendlyName, folder.Path, folder.ProcessAssociates, folder.ProcessSubfolders, out _);

                    // The result is applied back on the background dispatcher, the same scheduler
                    // that rebuilds the list.
                    Scheduler.Schedule(this.schedulerProvider.BackgroundDispatcher, () =>
                        localViewModel.SetState(isValid ? ConnectionCheckState.Success : ConnectionCheckState.Fail));
                });
            }
        }

        /// <summary>
        /// Adding goes through the folder properties dialog. The new row appears only when the list
        /// is next rebuilt, for example when the service raises FolderAdded.
        /// </summary>
        private void ExecuteAddButtonCommand(IWindow window)
        {
            this.dialogProvider.ShowIndexingFolderProperties(window, null);
        }

        private void ExecutePropertiesButtonCommand(IWindow window)
        {
            this.dialogProvider.ShowIndexingFolderProperties(this.SelectedFolder.FolderDataSource, window);
        }

        private void ExecuteRemoveButtonCommand(IWindow window)
        {
            // Any answer other than Yes leaves the folder watched.
            if (this.dialogProvider.ShowYesNoMessageBox(PresentationResources.RemoveSelectedIndexedFolderText, window) != DialogResult.Yes)
            {
                return;
            }

            // A failure shows the service's message. Success does nothing here; the row goes away
            // when the list is next rebuilt.
            if (!this.fileSessionWatcherService.UnwatchFolder(this.SelectedFolder.FolderDataSource, out var message))
            {
                this.dialogProvider.ShowErrorMessageBox(message, null, window);
            }
        }

        private void HandleFoldersChanged(object sender, EventArgs e)
        {
            // The rebuild is posted instead of run inside the handler, so the collection is always
            // replaced on the background dispatcher, whatever thread raised the event.
            Scheduler.Schedule(this.schedulerProvider.BackgroundDispatcher, this.RefreshFolders);
        }

        private void RefreshFolders()
        {
            // The selection is cleared first because the old row objects are not in the new
            // collection. For example, after a folder is removed, SelectedFolder would otherwise
            // still point at its discarded row.
            this.SelectedFolder = null;
            // The cast makes Select yield IIndexedFolderViewModel, matching the collection's
            // element type.
            this.IndexedFolders = new ObservableCollection<IIndexedFolderViewModel>(
                this.fileSessionWatcherService.FolderConnections.Select(folder => (IIndexedFolderViewModel)new IndexedFolderViewModel(folder)));
            this.CheckFolders();
        }
    }
}
