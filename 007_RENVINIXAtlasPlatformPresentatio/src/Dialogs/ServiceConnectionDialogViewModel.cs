/*
 * Backs the dialog that lists service connections and lets the user import, add, edit, remove, log
 * in to and log out of them. Each list entry wraps a data source taken from the connection
 * controller, and every change goes through the controller's AddOrUpdate or Remove. The
 * controller's added, removed and modified events rebuild the whole list through
 * RefreshConnections, which also clears the selection. While IsImportInProgress is set, every
 * command's can-execute check returns false. Login runs asynchronously with its own cancellation
 * source, and invoking the login command again while one is pending cancels it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
  internal class ServiceConnectionDialogViewModel : MessageDialogViewModelBase,
      IServiceConnectionDialogViewModel
  {
    private ServiceConnectionViewModel selectedConnection;

    private bool importInProgress;
    private bool loginInProgress;
    /// <summary>
    /// Serializes RefreshConnections so that controller events arriving together cannot interleave
    /// the clear and refill of Connections.
    /// </summary>
    private readonly object refreshLock = new object();

    private readonly IDialogProvider dialogProvider;
    private readonly ILogger logger;
    private readonly IServiceConnectionController serviceConnectionController;
    private readonly IServiceAuthorization serviceAuthorization;
    private readonly IDataSourceConfigSerialization<ServiceConfig> serviceSerialization;

    /// <summary>
    /// Source for the pending login. It is replaced on each new login and compared by reference
    /// when a login ends, so only the latest login clears IsLoginInProgress.
    /// </summary>
    private CancellationTokenSource loginCancellationTokenSource;

    public ServiceConnectionDialogViewModel(ILogger logger,
        IDialogProvider dialogProvider,
        IServiceConnectionController serviceConnectionController,
        IServiceAuthorization serviceAuthorization,
        IDataSourceConfigSerialization<ServiceConfig> serviceSerialization)
    {
      this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
      this.dialogProvider = dialogProvider ?? throw new ArgumentNullException(nameof(dialogProvider));
      this.serviceConnectionController = serviceConnectionController ?? throw new ArgumentNullException(nameof(serviceConnectionController));
      this.serviceAuthorization = serviceAuthorization ?? throw new ArgumentNullException(nameof(serviceAuthorization));
      this.serviceSerialization = serviceSerialization ?? throw new ArgumentNullException(nameof(serviceSerialization));
      // Each command receives the owner window as its parameter; the can-execute predicates ignore
      // it and look only at the selection, the import state and, for login and logout, the
      // connection's authorization config or token.
      ImportButtonCommand = new DelegateCommand<IWindow>(ExecuteImportButtonCommand, _ => !IsImportInProgress);
      AddButtonCommand = new DelegateCommand<IWindow>(ExecuteAddButtonCommand, _ => !IsImportInProgress);
      RemoveButtonCommand = new DelegateCommand<IWindow>(ExecuteRemoveButtonCommand, _ => SelectedConnection != null && !IsImportInProgress);
      PropertiesButtonCommand = new DelegateCommand<IWindow>(ExecutePropertiesButtonCommand, _ => SelectedConnection != null && !IsImportInProgress);
      LoginButtonCommand = new DelegateCommand<IWindow>(ExecuteLoginButtonCommand, _ => SelectedConnection?.DataSource?.Connection?.Config?.Authorization != null && !IsImportInProgress);
      // Logout stays enabled without a token when a logout endpoint is configured, so the
      // service-side session can still be ended.
      LogoutButtonCommand = new DelegateCommand<IWindow>(ExecuteLogoutButtonCommand, _ => (SelectedConnection?.DataSource?.Connection?.AccessToken != null || SelectedConnection?.DataSource?.Connection?.Config?.Authorization?.LogoutUri != null) && !IsImportInProgress);
      Connections = new DeferredNotificationObservableCollection<ServiceConnectionViewModel>();

      // Subscribing before the initial fill means a controller change raised between the two calls
      // still triggers a refresh.
      SubscribeToEvents();
      RefreshConnections();
    }

    public DelegateCommand<IWindow> ImportButtonCommand { get; }

    public DelegateCommand<IWindow> AddButtonCommand { get; }

    public DeferredNotificationObservableCollection<ServiceConnectionViewModel> Connections { get; }

    public DelegateCommand<IWindow> PropertiesButtonCommand { get; }

    public DelegateCommand<IWindow> RemoveButtonCommand { get; }

    public DelegateCommand<IWindow> LoginButtonCommand { get; }

    public DelegateCommand<IWindow> LogoutButtonCommand { get; }

    public ServiceConnectionViewModel SelectedConnection
    {
      get { return selectedConnection; }
      set { SetProperty(ref selectedConnection, value); }
    }

    public bool IsLoginInProgress
    {
      get { return loginInProgress; }
      set { SetProperty(ref loginInProgress, value); }
    }

    public bool IsImportInProgress
    {
      get { return importInProgress; }
      set { SetProperty(ref importInProgress, value); }
    }

    protected override void OnDisposeManagedResources()
    {
      // Detaching the handlers stops the controller from holding and calling into this view model
      // after disposal.
      UnsubscribeFromEvents();
      base.OnDisposeManagedResources();
    }

    private async void ExecuteImportButtonCommand(IWindow window)
    {
      var paths = dialogProvider.ShowOpenMultiFileDialog(FileDialogFilter);
      // An empty selection returns before IsImportInProgress is touched.
      if (paths.Length == 0)
      {
        return;
      }

      // Set before the first await so the commands stay disabled for the whole batch; the finally
      // block resets it even if an exception escapes.
      IsImportInProgress = true;
      try
      {
        // Imported files that match an existing connection (by Uri) update the existing config instead of
        // creating a new one.
        var existingByUri = new Dictionary<Uri, (Guid instance, string friendlyName, ServiceConfig config, ServiceAccessToken token)>();
        // Snapshot keyed by Uri. If two existing connections share a Uri, the one enumerated last
        // wins.
        foreach (var serviceDataSource in serviceConnectionController.ServiceConnections)
        {
          var conn = serviceDataSource.Connection;
          existingByUri[conn.Config.Uri] = (conn.Instance, conn.FriendlyName, conn.Config, conn.AccessToken);
        }

        var fails = new List<string>();
        foreach (var path in paths)
        {
          try
          {
            var (friendlyName, config) = await serviceSerialization.ReadDataSourceConfigAsync(path, CancellationToken.None);

            if (existingByUri.TryGetValue(config.Uri, out var existing))
            {
              // Update path: reuse the existing instance so data source references stay valid.
              var instance = existing.instance;
              // An empty name in the file keeps the current one. For example, a file named ""
              // matching an existing "Prod" connection stays "Prod".
              var name = friendlyName.Length == 0 ? existing.friendlyName : friendlyName;
              // Keep the existing access token only if the authorization config is unchanged
              ServiceAccessToken accessToken = Equals(existing.token?.Config, config.Authorization) ? existing.token : null;
              serviceConnectionController.AddOrUpdate(instance, name, config, accessToken);

              // Update snapshot so a second import in the same batch sees the new config.
              existingByUri[config.Uri] = (instance, name, config, null);

              continue;
            }

            // Add path: new Uri, generate a fresh instance.
            var newInstance = Guid.NewGuid();
            var newName = friendlyName.Length == 0 ? config.Uri.Authority : friendlyName;
            serviceConnectionController.AddOrUpdate(newInstance, newName, config, null);

            existingByUri[config.Uri] = (newInstance, newName, config, null);
          }
          catch (OperationCanceledException)
          {
            // Files imported before the cancellation stay imported. The rest of the batch is
            // skipped and failures so far are still reported.
            break;
          }
          catch (FileFormatException ex)
          {
            logger.Error($"Service config format is not valid for file '{path}'", ex);
            // Per-file failures are collected and the loop moves on to the next file.
            fails.Add(path);
          }
          catch (Exception ex)
          {
            logger.Error($"Service config import error for file '{path}'", ex);
            fails.Add(path);
          }
        }

        // Report fails
        if (fails.Count > 0)
        {
          var message = new StringBuilder(PresentationResources.ServiceConnectionBulkImportErrorMessageLeader);
          // At most ten file names are listed. For example, with 13 failures, ten names appear and
          // the trailer is formatted with 3.
          foreach (var p in fails.Take(10))
          {
            message.Append("\n- ");
            message.Append(Path.GetFileName(p));
          }
          if (fails.Count > 10)
          {
            message.Append("\n");
            message.Append(string.Format(PresentationResources.ServiceConnectionBulkImportErrorMessageTrailer, fails.Count - 10));
          }
          dialogProvider.ShowErrorMessageBox(message.ToString(), PresentationResources.ServiceConnectionImportErrorTitle, window);
        }
      }
      finally
      {
        IsImportInProgress = false;
      }
    }

    private void ExecuteAddButtonCommand(IWindow window)
    {
      dialogProvider.ShowServiceConnectionProperties(null, window);
    }

    private void ExecutePropertiesButtonCommand(IWindow window)
    {
      var dataSource = SelectedConnection?.DataSource;
      // A missing selection or data source does nothing.
      if (dataSource == null)
      {
        return;
      }
      dialogProvider.ShowServiceConnectionProperties(dataSource, window);
      // Runs after the properties dialog call returns, with no cancellation possible.
      dataSource.RefreshConnectionState(CancellationToken.None);
    }

    private void ExecuteRemoveButtonCommand(IWindow window)
    {
      // Any answer other than Yes leaves the connection in place.
      if (dialogProvider.ShowYesNoMessageBox(PresentationResources.ServiceConnectionRemovePrompt,
              null) != DialogResult.Yes)
      {
        return;
      }
      try
      {
        // Relies on the can-execute check having required a selection. Failures are only logged
        // and no message is shown.
        serviceConnectionController.Remove(SelectedConnection!.DataSource.Connection.Instance);
      }
      catch (Exception ex)
      {
        logger.Error("Error deleting service connection", ex);
      }
    }

    private async void ExecuteLoginButtonCommand(IWindow window)
    {
      // A second invocation while a login is pending acts as cancel. The flag is cleared here and
      // the pending call ends in its own finally block.
      if (IsLoginInProgress)
      {
        // Cancel pending login
        IsLoginInProgress = false;
        loginCancellationTokenSource.Cancel();
        return;
      }

      var connectionViewModel = SelectedConnection;
      if (connectionViewModel == null)
      {
        return;
      }

      var connection = connectionViewModel.DataSource.Connection;
      var config = connection.Config;
      if (config.Authorization == null)
      {
        return;
      }

      // Kept in a local so the finally block disposes this login's source even if a newer login
      // has replaced the field.
      var cancellationTokenSource = new CancellationTokenSource();
      loginCancellationTokenSource = cancellationTokenSource;

      IsLoginInProgress = true;
      try
      {
        var cancellationToken = loginCancellationTokenSource.Token;

        var tokenInfo = await serviceAuthorization.ServiceLoginAsync(config, cancellationToken);
        var token = tokenInfo.token;

        // Stores the new token under the same instance, name and config, so only the token
        // changes.
        serviceConnectionController.AddOrUpdate(connection.Instance, connection.FriendlyName, config, token);
      }
      catch (OperationCanceledException)
      {
        // ignore - user clicked cancel
      }
      catch (TimeoutException)
      {
        // ignore - user login is timed-out
      }
      catch (Exception ex)
      {
        // Any other failure shows the full exception text to the user.
        dialogProvider.ShowErrorMessageBox(ex.ToString(), PresentationResources.ServiceConnectionLoginErrorTitle, window);
      }
      finally
      {
        // Example: login A is cancelled and login B starts before A's finally runs. A then finds
        // the field pointing at B's source and leaves the flag set for B.
        if (ReferenceEquals(loginCancellationTokenSource, cancellationTokenSource))
        {
          IsLoginInProgress = false;
        }
        cancellationTokenSource.Dispose();
      }
    }

    private void ExecuteLogoutButtonCommand(IWindow window)
    {
      var connectionViewModel = SelectedConnection;
      if (connectionViewModel == null)
      {
        return;
      }

      var connection = connectionViewModel.DataSource.Connection;
      var config = connection.Config;
      // Preferentially - using the access token to log out since access token has additional information like scope used during login and redirect to allow the service to be specific in clearing tokens etc
      var accessToken = connection.AccessToken;
      var authConfig = accessToken?.Config ?? config.Authorization;

      // The logout endpoint is called only when one is configured; dropping the stored token below
      // is decided separately.
      if (authConfig?.LogoutUri != null)
      {
        serviceAuthorization.ServiceLogout(authConfig.LogoutUri, authConfig.ClientId);
      }
      // Without a stored token there is nothing to clear locally, so no controller update is made.
      if (accessToken != null)
      {
        // remove access token information from serviceConnectionController's store
        serviceConnectionController.AddOrUpdate(connection.Instance, connection.FriendlyName, config, null);
      }
    }

    /// <summary>
    /// Whatever instance changed, the entire list is rebuilt.
    /// </summary>
    private void HandleServiceControllerConnectionsChanged(object sender, Guid serviceConnectionInstance)
    {
      RefreshConnections();
    }

    private bool IsConnectionSelected(IWindow window)
    {
      return SelectedConnection != null;
    }

    private bool IsConnectionSelectedWithAuthorization(IWindow window)
    {
      return SelectedConnection?.IsAuthorizationEnabled ?? false;
    }

    private void RefreshConnections()
    {
      lock (refreshLock)
      {
        // Cleared because the old view models are discarded and a new entry is built for every
        // connection.
        SelectedConnection = null;
        var connections = new List<ServiceConnectionViewModel>();
        foreach (var serviceConnection in serviceConnectionController.ServiceConnections)
        {
          var connectionVM = new ServiceConnectionViewModel(serviceConnection);
          connections.Add(connectionVM);
        }
        // Entries are built into a temporary list first, so the collection changes only through
        // one Clear and one AddRange.
        Connections.Clear();
        Connections.AddRange(connections);
      }
    }

    private void SubscribeToEvents()
    {
      serviceConnectionController.ConnectionRemoved += HandleServiceControllerConnectionsChanged;
      serviceConnectionController.ConnectionAdded += HandleServiceControllerConnectionsChanged;
      serviceConnectionController.ConnectionModified += HandleServiceControllerConnectionsChanged;
    }

    private void UnsubscribeFromEvents()
    {
      serviceConnectionController.ConnectionRemoved -= HandleServiceControllerConnectionsChanged;
      serviceConnectionController.ConnectionAdded -= HandleServiceControllerConnectionsChanged;
      serviceConnectionController.ConnectionModified -= HandleServiceControllerConnectionsChanged;
    }

    private string FileDialogFilter
    {
      get
      {
        // For example, an extension "json" gives "*.json", which is inserted into the resource
        // filter format.
        var wildcard = $"*.{serviceSerialization.FilenameExtension}";
        var filter = string.Format(PresentationResources.ServiceConnectionFilesFilter, wildcard);
        return filter;
      }
    }
  }
}
