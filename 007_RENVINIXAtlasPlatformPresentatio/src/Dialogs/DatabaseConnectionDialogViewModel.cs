/*
 * A view model for the database connection dialog that lists the connections held by a
 * configuration service and checks whether each is usable. Refreshing is two-step:
 * RefreshConnections sets IsBusy under a lock and calls Load, then the service's
 * ConnectionsRefreshed event runs HandleConnectionsRefreshed on the background dispatcher, which
 * rebuilds the list, starts status checks and clears IsBusy. Status checks run on the task pool
 * and post their results back to the dispatcher. Add, Properties and Remove go through the dialog
 * provider and the service, and disposal drops the event subscription.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Input;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Extensions;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    internal class DatabaseConnectionDialogViewModel : MessageDialogViewModelBase, IDatabaseConnectionDialogViewModel
    {
        /// <summary>
        /// Its ConnectionsRefreshed event drives every rebuild of DatabaseConnections.
        /// </summary>
        private readonly IDatabaseConnectionConfigurationService connectionConfigurationService;

        private readonly IDialogProvider dialogProvider;

        private readonly IFileSystemProvider fileSystemProvider;

        // Used to protect the refresh process between re-entrant calls.
        private readonly object refreshLock = new object();

        /// <summary>
        /// Provides the task pool for blocking probes and the background dispatcher for UI-facing
        /// updates.
        /// </summary>
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        private readonly ISessionService sessionService;

        /// <summary>
        /// Replaced with a new collection on each refresh rather than edited in place; the setter
        /// raises change notification so bindings pick up the new instance.
        /// </summary>
        private ObservableCollection<IDatabaseConnectionViewModel> databaseConnections;

        public DatabaseConnectionDialogViewModel(ISessionService sessionService,
            IDialogProvider dialogProvider,
            IDispatcherSchedulerProvider schedulerProvider,
            IDatabaseConnectionConfigurationService connectionConfigurationService,
            IFileSystemProvider fileSystemProvider)
        {
            this.sessionService = sessionService;
            this.dialogProvider = dialogProvider;
            this.schedulerProvider = schedulerProvider;
            this.fileSystemProvider = fileSystemProvider;

            this.connectionConfigurationService = connectionConfigurationService;
            // Subscribed before the constructor's RefreshConnections call, so the refresh started
            // there reaches HandleConnectionsRefreshed.
            this.connectionConfigurationService.ConnectionsRefreshed += HandleConnectionsRefreshed;

            this.AddButtonCommand = new DelegateCommand<IWindow>(this.ExecuteAddButtonCommand);
            // Remove and Properties use IsConnectionSelected, so they are disabled without a
            // selected non-SQLite connection.
            this.RemoveButtonCommand = new DelegateCommand<IWindow>(this.ExecuteRemoveButtonCommand, this.IsConnectionSelected);
            this.PropertiesButtonCommand = new DelegateCommand<IWindow>(this.ExecutePropertiesButtonCommand, this.IsConnectionSelected);
            this.RefreshButtonCommand = new DelegateCommand(this.ExecuteRefreshButtonCommand);

            this.RefreshConnections();
        }

        public ICommand AddButtonCommand { get; private set; }

        public ObservableCollection<IDatabaseConnectionViewModel> DatabaseConnections
        {
            get { return this.databaseConnections; }
            private set
            {
                this.databaseConnections = value;
                this.NotifyPropertyChanged("DatabaseConnections");
            }
        }

        public ICommand PropertiesButtonCommand { get; private set; }

        public ICommand RefreshButtonCommand { get; private set; }

        public ICommand RemoveButtonCommand { get; private set; }

        public IDatabaseConnectionViewModel SelectedConnection { get; set; }

        protected override void OnDisposeManagedResources()
        {
            this.connectionConfigurationService.ConnectionsRefreshed -= HandleConnectionsRefreshed;
            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// Marks each connection Checking first, then schedules one probe per connection on the
        /// task pool so slow probes don't block the caller.
        /// </summary>
        private void CheckConnectionStatus()
        {
            foreach (IDatabaseConnectionViewModel viewModel in this.DatabaseConnections)
            {
                // Each scheduled closure captures its own view model through this local.
                IDatabaseConnectionViewModel localViewModel = viewModel;

                localViewModel.SetState(ConnectionCheckState.Checking);

                Scheduler.Schedule(this.schedulerProvider.TaskPool, () =>
                {
                    // SQLite entries are marked Success right away, with no database or folder
                    // probe.
                    if (localViewModel.DatabaseConnection.IsSqlite)
                    {
                        // We can assume that we are able to write to the rootPath, because if the database file exists, we cannot get this far.  Make sure not to create it.

                        localViewModel.SetState(ConnectionCheckState.Success);

                        return;
                    }
                    
                    // Both probes run on the pool thread because they may block on the network or
                    // the file system.
                    bool successDb = this.sessionService.CanConnectToDatabase(localViewModel.DatabaseConnection.ConnectionString());
                    bool successRootPath = this.fileSystemProvider.CanWriteToFolder(localViewModel.RootPath);

                    // Example: database reachable but root path not writable gives
                    // SuccessReadOnly; root path writable but database unreachable gives Fail,
                    // since the database result decides first.
                    Scheduler.Schedule(this.schedulerProvider.BackgroundDispatcher, () =>
                    {
                        // Update the ui in the background dispatcher.
                        if (successDb & successRootPath)
                            localViewModel.SetState(ConnectionCheckState.Success);
                        else if (successDb)
                            localViewModel.SetState(ConnectionCheckState.SuccessReadOnly);
                        else
                            localViewModel.SetState(ConnectionCheckState.Fail);
                    });
                });
            }
        }

        private void ExecuteAddButtonCommand(IWindow window)
        {
            // Passes null where Properties passes the selected connection.
            this.dialogProvider.ShowDatabaseConnectionProperties(null, window);
        }

        private void ExecutePropertiesButtonCommand(IWindow window)
        {
            // Depends on the CanExecute guard to ensure SelectedConnection is set.
            this.dialogProvider.ShowDatabaseConnectionProperties(this.SelectedConnection.DatabaseConnection, window);
        }

        private void ExecuteRefreshButtonCommand()
        {
            this.RefreshConnections();
        }

        private void ExecuteRemoveButtonCommand(IWindow window)
        {
            // Any answer other than Yes leaves the configuration untouched.
            if (this.dialogProvider.ShowYesNoMessageBox(PresentationResources.RemoveSelectedDatabaseConnectionText, window) != DialogResult.Yes)
                return;

            // Save runs only when RemoveConnection reports success, so a failed removal writes
            // nothing.
            if (this.connectionConfigurationService.RemoveConnection(this.SelectedConnection.DatabaseConnection))
            {
                this.connectionConfigurationService.Save();
            }
        }

        /// <summary>
        /// Clears the selection, wraps each configured connection in a new
        /// DatabaseConnectionViewModel, publishes the new collection, starts the checks and finally
        /// clears IsBusy, which lets RefreshConnections run again.
        /// </summary>
        private void HandleConnectionsRefreshed(object sender, EventArgs e)
        {
            Scheduler.Schedule(this.schedulerProvider.BackgroundDispatcher, () =>
            {
                this.IsBusy = true;

                this.SelectedConnection = null;

                var databaseConnectionsViewModels = new System.Collections.Generic.List<IDatabaseConnectionViewModel>();

                databaseConnectionsViewModels.AddRange(this.connectionConfigurationService.DatabaseConnections.Select((IDatabaseConnection connection) =>
                {
                    return new DatabaseConnectionViewModel(connection);
                }));

                this.DatabaseConnections = new ObservableCollection<IDatabaseConnectionViewModel>(databaseConnectionsViewModels);

                this.CheckConnectionStatus();

                this.IsBusy = false;
            });
        }

        private bool IsConnectionSelected(IWindow window)
        {
            // SQLite connections can't be edited or removed from this dialog.
            return this.SelectedConnection != null && !this.SelectedConnection.DatabaseConnection.IsSqlite;
        }

        /// <summary>
        /// The lock makes the IsBusy test-and-set atomic, so a refresh requested while another is
        /// pending returns at once; IsBusy stays true until HandleConnectionsRefreshed clears it.
        /// </summary>
        private void RefreshConnections()
        {
            lock (refreshLock)
            {
                if (this.IsBusy)
                    return;

                this.IsBusy = true;
            }

            // Dropping the selection first keeps Remove and Properties disabled while the list is
            // reloaded.
            this.SelectedConnection = null;

            this.connectionConfigurationService.Load();
        }
    }
}
