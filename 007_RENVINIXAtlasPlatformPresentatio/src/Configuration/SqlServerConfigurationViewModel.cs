/*
 * Lets the user pick a SQL Server connection from those the connection manager reports, and
 * exposes the chosen connection's Identifier as DataSource. The list is fetched on a new thread
 * and the new collection is published through the dispatcher scheduler. It is reloaded whenever
 * the configuration service raises ConnectionsRefreshed, keeping the current choice by matching
 * its connection string. An identifier stored through DataSource is applied on set and again after
 * a reload that finds no such match. Disposing removes the ConnectionsRefreshed handler.
 */
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows.Data;
using System.Windows.Input;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    using RENVINIX.Atlas.Api.Presentation;
    using RENVINIX.Atlas.Api.Presentation.Windows;

    internal sealed class SqlServerConfigurationViewModel : ViewModelBase, ISqlServerConfigurationViewModel
    {
        private readonly IDatabaseConnectionConfigurationService connectionConfigurationService;
        private readonly Api.IConnectionManager connectionManager;
        private readonly IDialogProvider dialogProvider;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        /// <summary>
        /// Lock object passed to EnableCollectionSynchronization for the initial DataConnections
        /// collection.
        /// </summary>
        private readonly object dataConnectionListLock = new object();
        private ObservableCollection<IDatabaseConnection> dataConnections;
        private string dataSource;
        /// <summary>
        /// Connection string of the selection captured at the start of each refresh, used to find
        /// the same connection in the reloaded list.
        /// </summary>
        private string defaultConnectionString;
        private IDatabaseConnection selectedDataConnection;

        public SqlServerConfigurationViewModel(IDispatcherSchedulerProvider schedulerProvider, IDatabaseConnectionConfigurationService connectionConfigurationService,
            Api.IConnectionManager connectionManager, IDialogProvider dialogProvider)
        {
            this.schedulerProvider = schedulerProvider;
            this.connectionManager = connectionManager;
            this.dialogProvider = dialogProvider;

            this.dataConnections = new ObservableCollection<IDatabaseConnection>();

            // enable synchronization of this collection so it can be updated from non-UI threads
            BindingOperations.EnableCollectionSynchronization(this.DataConnections, this.dataConnectionListLock);

            this.ShowConnectionDialogCommand = new DelegateCommand<IWindow>(this.HandleShowConnectionDialogCommand);

            this.connectionConfigurationService = connectionConfigurationService;
            // Subscribed before the first load so later refreshes reload the list;
            // OnDisposeManagedResources removes this handler.
            this.connectionConfigurationService.ConnectionsRefreshed += this.HandleConnectionsRefreshed;
            RefreshConnectionStrings();
        }

        public event EventHandler<bool> ConfigurationChanged;

        public bool AutoExportSessionsEnabled
        {
            // Always false and the setter discards values, so auto export never reports enabled
            // for this engine.
            get => false;
            set { }
        }

        public ObservableCollection<IDatabaseConnection> DataConnections
        {
            get => this.dataConnections;
            set
            {
                this.dataConnections = value;
                this.NotifyPropertyChanged(nameof(this.DataConnections));
            }
        }

        public string DataSource
        {
            // Returns the selected connection's identifier rather than the stored string, so after
            // DataSource = "A" it reads null until a connection with Identifier "A" is in the
            // list.
            get => this.SelectedDataConnection?.Identifier;
            set
            {
                this.dataSource = value;
                // Selects from the current list at once; if the list is still empty the identifier
                // stays stored and is applied after the next refresh that finds no
                // connection-string match.
                SelectDataConnection();
            }
        }

        public bool DeleteRecordedSessionOnClose { get; set; }

        public bool IsConfigurationValid
        {
            get => this.SelectedDataConnection != null;
        }

        public IDatabaseConnection SelectedDataConnection
        {
            get => this.selectedDataConnection;
            set
            {
                this.selectedDataConnection = value;
                // Raised on every assignment, including null and an unchanged value.
                this.ConfigurationChanged?.Invoke(this, true);
                this.NotifyPropertyChanged(nameof(this.SelectedDataConnection));
            }
        }

        public ICommand ShowConnectionDialogCommand { get; }

        protected override void OnDisposeManagedResources()
        {
            // Detaching from the service stops refreshes from reaching this disposed instance;
            // base cleanup runs last.
            this.connectionConfigurationService.ConnectionsRefreshed -= this.HandleConnectionsRefreshed;
            UnsubscribeFromSqlRaceListenerEvents();
            base.OnDisposeManagedResources();
        }

        private void HandleConnectionsRefreshed(object sender, EventArgs e)
        {
            this.RefreshConnectionStrings();
        }

        private void HandleShowConnectionDialogCommand(IWindow owner)
        {
            this.dialogProvider.ShowDatabaseConnectionManagerDialog(owner);
        }

        private void RefreshConnectionStrings()
        {
            // The connection manager call runs on a new thread and only the collection swap is
            // scheduled on BackgroundDispatcher, so the caller is not blocked by the fetch.
            Scheduler.Schedule(this.schedulerProvider.NewThread, () =>
            {
                if (this.SelectedDataConnection != null)
                {
                    this.defaultConnectionString = this.SelectedDataConnection.ConnectionString;
                }
                else
                {
                    // With nothing selected (e.g. DataSource cleared), the stored identifier decides.
                    this.defaultConnectionString = null;
                }

                IReadOnlyList<IDatabaseConnection> connections = connectionManager.GetSqlServerDatabaseConnections();
                var list = new List<IDatabaseConnection>();
                var matched = false;

                foreach (var connection in connections)
                {
                    list.Add(connection);

                    // Matching ignores case and does not stop at the first hit, so if two entries
                    // equal the saved string the later one ends up selected.
                    if (connection.ConnectionString.Equals(this.defaultConnectionString, StringComparison.OrdinalIgnoreCase))
                    {
                        this.SelectedDataConnection = connection;
                        matched = true;
                    }
                }

                Scheduler.Schedule(this.schedulerProvider.BackgroundDispatcher, () =>
                {
                    this.DataConnections = new ObservableCollection<IDatabaseConnection>(list);
                    // The stored identifier is applied after the swap when no connection-string
                    // match was found above.
                    if (!matched)
                    {
                        SelectDataConnection();
                    }
                });
            });
        }

        private void SelectDataConnection()
        {
            // Ordinal equality on Identifier; the first match wins and no match selects null,
            // which raises ConfigurationChanged and makes IsConfigurationValid false.
            this.SelectedDataConnection = this.DataConnections.FirstOrDefault(x => x.Identifier == this.dataSource);
        }

        private void UnsubscribeFromSqlRaceListenerEvents()
        {
        }
    }
}
