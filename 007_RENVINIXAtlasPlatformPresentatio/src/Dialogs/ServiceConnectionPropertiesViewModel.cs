/*
 * Backs the dialog that creates or edits a service connection. It holds the editable name, the
 * HTTP and WebSocket addresses and an authorization sub-model, checks address text as it is set,
 * and builds a ServiceConfig from these on demand. Initialise must run before the dialog is used,
 * because it creates the per-dialog cancellation source that Test, Cancel and OK rely on and fills
 * the fields from an existing data source or with blanks. Test logs in or probes the service,
 * shows a status and keeps any access token it gets. Import and Export go through the serializer,
 * and OK checks for a duplicate address before handing name, config and token to the controller.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;

using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    internal class ServiceConnectionPropertiesViewModel : MessageDialogViewModelBase, IServiceConnectionPropertiesViewModel
    {
        private readonly ILogger logger;
        private readonly IServiceConnectionController controller;
        private readonly IServiceProbe serviceProbe;
        private readonly IServiceAuthorization serviceAuthorization;
        private readonly IDataSourceConfigSerialization<ServiceConfig> serviceSerialization;
        private readonly IDialogProvider dialogProvider;
        /// <summary>
        /// Created anew by each Initialise call. Cancel and a successful OK cancel it, and a
        /// running test's token is linked to it, so closing the dialog also stops the test.
        /// </summary>
        private CancellationTokenSource dialogCancellationTokenSource;
        /// <summary>
        /// The identity passed to the controller on OK: a fresh Guid for a new connection, or the
        /// edited connection's instance. It also excludes that connection from the
        /// duplicate-address check.
        /// </summary>
        private Guid serviceConnectionInstance;
        /// <summary>
        /// The address the dialog opened with, or null for a new connection. OK skips the duplicate
        /// check while the address still equals it.
        /// </summary>
        private Uri initUri;
        private string friendlyName;
        private Uri uri;
        private Uri webSocketUri;
        /// <summary>
        /// Token from the last successful test login. OK passes it to the controller unless its
        /// config no longer matches, and Initialise clears it.
        /// </summary>
        private ServiceAccessToken accessToken;
        private bool importInProgress = false;
        private string testStatus;
        private bool testInProgress;
        /// <summary>
        /// Non-null only while a test runs; invoking Test again cancels through it.
        /// </summary>
        private CancellationTokenSource testCancellationTokenSource;

        public ServiceConnectionPropertiesViewModel(
            ILogger logger,
            IServiceConnectionController controller,
            IServiceProbe serviceProbe,
            IServiceAuthorization serviceAuthorization,
            IDataSourceConfigSerialization<ServiceConfig> serviceSerialization,
            IDialogProvider dialogProvider)
        {
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this.controller = controller ?? throw new ArgumentNullException(nameof(controller));
            this.serviceProbe = serviceProbe ?? throw new ArgumentNullException(nameof(serviceProbe));
            this.serviceAuthorization = serviceAuthorization ?? throw new ArgumentNullException(nameof(serviceAuthorization));
            this.serviceSerialization = serviceSerialization ?? throw new ArgumentNullException(nameof(serviceSerialization));
            this.dialogProvider = dialogProvider ?? throw new ArgumentNullException(nameof(dialogProvider));

            // The authorization sub-model is created once here and reset by each Initialise call.
            Authorization = new ServiceAuthorizationViewModel(dialogProvider);

            OkCommand = new DelegateCommand<IWindow>(ExecuteOkCommand);
            CancelCommand = new DelegateCommand<IWindow>(ExecuteCancelCommand);
            // Test, Import and Export share one predicate, so none of them is enabled while an
            // import is reading a file. OK and Cancel have no predicate.
            TestCommand = new DelegateCommand<IWindow>(
                ExecuteTestCommand,
                _ => !IsImportInProgress);
            ImportCommand = new DelegateCommand<IWindow>(
                ExecuteImportCommand,
                _ => !IsImportInProgress);
            ExportCommand = new DelegateCommand<IWindow>(
                ExecuteExportCommand,
                _ => !IsImportInProgress);
        }

        public DelegateCommand<IWindow> OkCommand { get; }
        public DelegateCommand<IWindow> CancelCommand { get; }
        public DelegateCommand<IWindow> TestCommand { get; }
        public DelegateCommand<IWindow> ImportCommand { get; }
        public DelegateCommand<IWindow> ExportCommand { get; }

        public string FriendlyName
        {
            get { return friendlyName; }
            set { SetProperty(ref friendlyName, value); }
        }

        public string Uri
        {
            get { return uri?.ToString(); }
            set
            {
                Uri uri = null;

                // Blank or whitespace text clears the address to null instead of failing;
                // TryResolveServiceConfig later reports that as a missing address.
                if (!String.IsNullOrWhiteSpace(value))
                {
                    if (!System.Uri.TryCreate(value, UriKind.Absolute, out uri))
                        throw new ArgumentException(String.Format(PresentationResources.ServiceConnectionUriValidationMessage, PresentationResources.ServiceConnectionUriTitle.Replace("_", "")));

                    switch (uri.Scheme)
                    {
                        case "http":
                        case "https":
                            break;
                        default:
                            throw new ArgumentException(String.Format(PresentationResources.ServiceConnectionUriSchemeValidationMessage, PresentationResources.ServiceConnectionUriTitle.Replace("_", "")));
                    }
                }

                SetProperty(ref this.uri, uri);
            }
        }

        public string WebSocketUri
        {
            get { return webSocketUri?.ToString(); }
            set
            {
                Uri uri = null;

                if (!String.IsNullOrWhiteSpace(value))
                {
                    if (!System.Uri.TryCreate(value, UriKind.Absolute, out uri))
                        throw new ArgumentException(String.Format(PresentationResources.ServiceConnectionWebSocketUriValidationMessage, PresentationResources.ServiceConnectionWebSocketUriTitle.Replace("_", "")));

                    var webSocketUriBuilder = new UriBuilder(uri);

                    switch (webSocketUriBuilder.Scheme)
                    {
                        case "http":
                            webSocketUriBuilder.Scheme = "ws";
                            break;
                        case "https":
                            webSocketUriBuilder.Scheme = "wss";
                            break;
                        case "ws":
                        case "wss":
                            break;
                        default:
                            throw new ArgumentException(String.Format(PresentationResources.ServiceConnectionWebSocketUriSchemeValidationMessage, PresentationResources.ServiceConnectionWebSocketUriTitle.Replace("_", "")));
                    }

                    uri = webSocketUriBuilder.Uri;
                }

                SetProperty(ref webSocketUri, uri);
            }
        }

        public ServiceAuthorizationViewModel Authorization { get; }

        public string TestStatus
        {
            get { return testStatus; }
            private set { SetProperty(ref testStatus, value); }
        }

        public bool IsTestInProgress
        {
            get { return testInProgress; }
            set { SetProperty(ref testInProgress, value); }
        }

        public bool IsImportInProgress
        {
            get { return importInProgress; }
            set { SetProperty(ref importInProgress, value); }
        }

        private string FileDialogFilter
        {
            get
            {
                // With a serializer extension of 'cfg', the pattern '*.cfg' is placed into the
                // resource filter format used by both file dialogs.
                var filenameExtensionFilter = "*." + serviceSerialization.FilenameExtension;

                return String.Format(PresentationResources.ServiceConnectionFilesFilter, filenameExtensionFilter);
            }
        }

        public void Initialise(IServiceDataSource dataSource = null)
        {
            // The previous session's source is disposed and replaced, so a reopened dialog starts
            // with a token that has not been cancelled.
            dialogCancellationTokenSource?.Dispose();
            dialogCancellationTokenSource = new CancellationTokenSource();

            // A null data source means a new connection, which gets a new Guid and an empty name.
            if (dataSource == null)
            {
                serviceConnectionInstance = Guid.NewGuid();
                FriendlyName = String.Empty;
            }
            else
            {
                serviceConnectionInstance = dataSource.Connection.Instance;
                FriendlyName = dataSource.FriendlyName ?? String.Empty;
            }

            var serviceConfig = dataSource?.Connection?.Config;

            // With no config, both addresses are set to empty text, which the setters turn into
            // null.
            if (serviceConfig == null)
            {
                initUri = null;
                Uri = String.Empty;
                WebSocketUri = String.Empty;
            }
            else
            {
                initUri = serviceConfig.Uri;
                // Stored addresses go through the property setters, so they are checked the same
                // way as typed text.
                Uri = serviceConfig.Uri.ToString();
                WebSocketUri = serviceConfig.WebSocketUri?.ToString() ?? String.Empty;
            }

            Authorization.Initialize(serviceConfig?.Authorization);
            // A token from an earlier session is discarded so it cannot be saved with this
            // connection.
            accessToken = null;
        }

        /// <summary>
        /// Returns false and shows an error when the HTTP address is missing. Otherwise it lets the
        /// authorization sub-model resolve or refuse its part. The WebSocket address may stay null
        /// in the result.
        /// </summary>
        private bool TryResolveServiceConfig(IWindow window, out ServiceConfig serviceConfig)
        {
            if (uri == null)
            {
                var uriTitle = PresentationResources.ServiceConnectionUriTitle.Replace("_", "");
                var message = String.Format(PresentationResources.ServiceConnectionUriUndefinedErrorMessage, uriTitle);

                dialogProvider.ShowErrorMessageBox(message, PresentationResources.ServiceConnectionIncompleteErrorTitle, window, true);
                serviceConfig = null;

                return false;
            }

            if (!Authorization.TryResolveAuthorizationConfig(window, out var authorizationConfig))
            {
                serviceConfig = null;
                return false;
            }

            serviceConfig = new ServiceConfig(uri, webSocketUri, authorizationConfig);
            return true;
        }

        private async void ExecuteTestCommand(IWindow window)
        {
            // The command toggles: while a test runs, invoking it again only cancels that test,
            // and the finally block of the running call resets the state.
            if (IsTestInProgress)
            {
                testCancellationTokenSource.Cancel();
                return;
            }

            if (!TryResolveServiceConfig(window, out var serviceConfig))
            {
                TestStatus = PresentationResources.ServiceConnectionTestStatusIncompleteConfiguration;
                return;
            }

            // The starting text shows whether a login is being tried or only the service is being
            // reached.
            var startStatus = serviceConfig.Authorization != null
                ? PresentationResources.ServiceConnectionTestStatusTestingLoginAndService
                : PresentationResources.ServiceConnectionTestStatusTestingService;

            // Linked to the dialog token, so Cancel or OK during a test cancels it too.
            testCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(dialogCancellationTokenSource.Token);

            IsTestInProgress = true;
            TestStatus = startStatus;

            var cancellationToken = testCancellationTokenSource.Token;

            var endStatus = String.Empty;
            try
            {
                // If we have authorization, we're testing an authenticated login to connect.
                if (serviceConfig.Authorization != null)
                {
                    var (serviceAccessToken, connectionState) =
                        await serviceAuthorization.ServiceLoginAsync(serviceConfig, cancellationToken);

                    // Kept so that OK can hand the token obtained by this login to the controller.
                    accessToken = serviceAccessToken;
                    endStatus = ServiceConnectionStatePresentation.GetMessage(connectionState);
                }
                else
                {
                    // Without authorization, only the HTTP address is probed, with null as the
                    // second argument.
                    var connectionState =
                        await serviceProbe.ProbeServiceConnectionStateAsync(serviceConfig.Uri, null, cancellationToken);
                    endStatus = ServiceConnectionStatePresentation.GetMessage(connectionState);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation through the test or dialog token ends with a Cancelled status and
                // no message box.
                endStatus = PresentationResources.ServiceConnectionTestStatusCancelled;
            }
            catch (TimeoutException)
            {
                endStatus = PresentationResources.ServiceConnectionTestStatusTimeout;
            }
            catch (Exception e)
            {
                // Any other failure shows the full exception text in a message box and sets a
                // Failed status.
                endStatus = PresentationResources.ServiceConnectionTestStatusFailed;
                dialogProvider.ShowErrorMessageBox(
                    e.ToString(),
                    PresentationResources.ServiceConnectionLoginErrorTitle,
                    window, true);
            }
            finally
            {
                // The finally block runs for every outcome, so the source is disposed and nulled
                // and the progress flag cleared before the final status appears.
                testCancellationTokenSource.Dispose();
                testCancellationTokenSource = null;
                IsTestInProgress = false;
                TestStatus = endStatus;
            }
        }

        private async void ExecuteImportCommand(IWindow window)
        {
            var file = dialogProvider.ShowOpenFileDialog(FileDialogFilter);
            // A null or empty path means the user backed out, and nothing changes.
            if (String.IsNullOrEmpty(file))
                return;

            // Disables Test, Import and Export through their shared predicate until the finally
            // block clears the flag.
            IsImportInProgress = true;

            try
            {
                var (connectionFriendlyName, sc) = await serviceSerialization.ReadDataSourceConfigAsync(file);

                // An empty name in the file leaves the current name in place.
                if (connectionFriendlyName.Length > 0)
                {
                    FriendlyName = connectionFriendlyName;
                }

                // Assigned through the setters, so a file address with an unsupported scheme
                // throws ArgumentException. The general catch then reports an import error, though
                // the name may already have been replaced.
                Uri = sc.Uri.ToString();
                WebSocketUri = sc.WebSocketUri?.ToString() ?? String.Empty;

                if (sc.Authorization != null)
                {
                    Authorization.IsEnabled = true;
                    Authorization.ClientId = sc.Authorization.ClientId;
                    Authorization.AuthorizeUri = sc.Authorization.AuthorizeUri.ToString();
                    Authorization.TokenUri = sc.Authorization.TokenUri.ToString();
                    Authorization.LogoutUri = sc.Authorization.LogoutUri?.ToString() ?? String.Empty;
                    Authorization.Scope = sc.Authorization.Scope ?? String.Empty;
                }
                else
                {
                    // Without authorization in the file, the sub-model is disabled and every
                    // authorization field is cleared, so no values from earlier edits remain.
                    Authorization.IsEnabled = false;
                    Authorization.ClientId = String.Empty;
                    Authorization.AuthorizeUri = String.Empty;
                    Authorization.TokenUri = String.Empty;
                    Authorization.LogoutUri = String.Empty;
                    Authorization.Scope = String.Empty;
                }
            }
            catch (OperationCanceledException)
            {
                // Normal cancellation - do nothing.
            }
            catch (FileFormatException e)
            {
                // Format errors are logged with the file path. Both error branches show the same
                // import message to the user.
                logger.Error($"Service config format is not valid for file '{file}'", e);
                dialogProvider.ShowErrorMessageBox(
                    PresentationResources.ServiceConnectionImportErrorMessage,
                    PresentationResources.ServiceConnectionImportErrorTitle,
                    window, true);
            }
            catch (Exception e)
            {
                logger.Error("Service config import error for file '" + file + "'", e);
                dialogProvider.ShowErrorMessageBox(
                    PresentationResources.ServiceConnectionImportErrorMessage,
                    PresentationResources.ServiceConnectionImportErrorTitle,
                    window, true);
            }
            finally
            {
                IsImportInProgress = false;
            }
        }

        private async void ExecuteExportCommand(IWindow window)
        {
            // Resolving first means an incomplete config is reported before any save dialog opens.
            if (!TryResolveServiceConfig(window, out var sc))
                return;

            var file = dialogProvider.ShowSaveFileDialog(FileDialogFilter, null);
            if (String.IsNullOrEmpty(file))
                return;

            try
            {
                // Writes the current name field together with the resolved config.
                await serviceSerialization.WriteDataSourceConfigAsync(file, friendlyName, sc);
            }
            catch (OperationCanceledException)
            {
                // Normal cancellation - do nothing.
            }
            catch (Exception e)
            {
                logger.Error("Service config export error", e);
                dialogProvider.ShowErrorMessageBox(
                    PresentationResources.ServiceConnectionExportErrorMessage,
                    PresentationResources.ServiceConnectionExportErrorTitle,
                    window, true);
            }
        }

        private void ExecuteCancelCommand(IWindow window)
        {
            // Cancelling the dialog token stops any test still running before the window closes.
            dialogCancellationTokenSource.Cancel();
            CloseWithResult(window, DialogResult.Cancel);
        }

        private void ExecuteOkCommand(IWindow window)
        {
            if (!TryResolveServiceConfig(window, out var serviceConfig))
                return;

            // System.Uri's != compares values, so editing a connection without changing its
            // address skips this check. Otherwise, any other connection (matched by instance
            // identifier) with the same HTTP address blocks saving and keeps the dialog open.
            if (uri != initUri && controller.ServiceConnections.Any(
                sc => sc.Connection.Config.Uri == serviceConfig.Uri &&
                      sc.InstanceIdentifier != serviceConnectionInstance))
            {
                dialogProvider.ShowErrorMessageBox(
                    PresentationResources.ServiceConnectionDuplicateUriErrorMessage,
                    PresentationResources.ServiceConnectionDuplicateUriErrorTitle,
                    window, true);
                return;
            }

            if (String.IsNullOrEmpty(FriendlyName))
            {
                FriendlyName = uri.Authority;
            }

            // Invalidate the stored access token if the authorization config has changed.
            if (accessToken != null && !ReferenceEquals(accessToken.Config, serviceConfig.Authorization))
            {
                // The comparison is by reference, so the token is kept only when its Config is the
                // very object just resolved. An equal but separate object also drops it.
                accessToken = null;
            }

            try
            {
                controller.AddOrUpdate(serviceConnectionInstance, friendlyName, serviceConfig, accessToken);
                // The dialog token is cancelled and the window closed only after AddOrUpdate
                // succeeds. On failure the error is logged and shown, and the dialog stays open
                // with its state intact.
                dialogCancellationTokenSource.Cancel();
                CloseWithResult(window, DialogResult.OK);
            }
            catch (Exception e)
            {
                logger.Error("Service config AddOrUpdate error", e);
                dialogProvider.ShowErrorMessageBox(
                    PresentationResources.ServiceConnectionSaveErrorMessage,
                    PresentationResources.ServiceConnectionSaveErrorTitle,
                    window, true);
            }
        }
    }

}
