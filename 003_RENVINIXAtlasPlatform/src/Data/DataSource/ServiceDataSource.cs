/*
 * Exposes one remote RTA service connection as a data source, answering filter, session-list and
 * related-session requests through an injected query service and turning failures into empty
 * results. Server replies of 401 or 403 and network errors switch the whole source off through
 * IsEnabled. Other filter (metamodel) failures set a flag instead, and later filter requests then
 * return empty without calling the service. Re-enabling the source clears that flag, so the next
 * filter request calls the service again. RefreshConnectionState probes the service, maps the
 * outcome to a connection state, raises a status message only when that state changes, and stores
 * the new state in its finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Filter;
using RENVINIX.Atlas.Api.Search;
using RENVINIX.Atlas.Api.Status;
using RENVINIX.Atlas.Platform.RTA;
using SELNEVO.Core;
using SELNEVO.RTA.API;

namespace RENVINIX.Atlas.Platform.Data.DataSource
{
    internal sealed class ServiceDataSource : DataSourceBase, IServiceDataSource
    {
        private readonly ILogger logger;
        private readonly IServiceSessionQueryService queryService;
        /// <summary>
        /// Passed unchanged as the maximum count to every session listing request.
        /// </summary>
        private readonly int sessionQueryLimit;
        /// <summary>
        /// Written by failed filter requests and read by later ones and by the IsEnabled setter;
        /// volatile so a write from one async continuation is seen by reads on other threads.
        /// </summary>
        private volatile bool disableMetamodelFeature;

        public ServiceDataSource(
            ILogger logger,
            IServiceConnection connection, 
            IServiceSessionQueryService queryService,
            int sessionQueryLimit,
            ISignalBus signalBus) : base(signalBus)
        {
            Connection = connection;
            this.logger = logger;
            this.queryService = queryService;
            this.sessionQueryLimit = sessionQueryLimit;

            FriendlyName = connection.FriendlyName;
            // Value is the string form of the connection's instance, taken once at construction.
            Value = connection.Instance.ToString();
        }

        public IServiceConnection Connection {get;}

        public override bool IsEnabled
        {
            get => base.IsEnabled;
            set
            {
                // Only the false-to-true transition clears the metamodel flag. Setting true while
                // the source is already enabled leaves the flag set, so filters stay off until the
                // source is actually disabled and enabled again.
                if (!IsEnabled && value)
                { 
                    disableMetamodelFeature = false;
                }
                base.IsEnabled = value;
            }
        }

        /// <summary>
        /// Reports the service interface type rather than this concrete class.
        /// </summary>
        public override Type Type => typeof(IServiceDataSource);

        public override async Task<IReadOnlyCollection<ISessionSummary>> GetAlternatesOf(
            ISessionSummary sessionSummary, 
            CancellationToken token = default)
        {
            // Only RTA summaries carry the Alternates and Children identity lists this source can
            // resolve, so any other summary type is rejected before any service call.
            if (sessionSummary is not RTASessionSummary rta)
            {
                throw new InvalidOperationException("Cannot load non-RTA sessions from an RTA data source");
            }

            return await GetSessionSummariesByIdentity(rta.Alternates, token);
        }

        public override async Task<IReadOnlyCollection<ISessionSummary>> GetChildrenOf(
            ISessionSummary sessionSummary, 
            CancellationToken token = default)
        {
            if (sessionSummary is not RTASessionSummary rta)
            {
                throw new InvalidOperationException("Cannot load non-RTA sessions from an RTA data source");
            }

            return await GetSessionSummariesByIdentity(rta.Children, token);
        }

        public override string GetConnectionString()
        {
            return "Transient:0";
        }

        /// <summary>
        /// The configured URI's string form is the key, so two sources on the same URI produce the
        /// same key.
        /// </summary>
        public override string GetDataSourceKey() => Connection.Config.Uri.ToString();

        public override string GetDataSourceName() => Connection.FriendlyName;

        public override async Task<IReadOnlyCollection<FilterGroup>> GetFilterGroups(CancellationToken token)
        {
            // Once the flag is set, filters stay empty without contacting the service until
            // IsEnabled goes from false to true.
            if (disableMetamodelFeature)
            {
                return Array.Empty<FilterGroup>();
            }
            try
            {
                return await queryService.GetFilterGroupsAsync(Connection, token);
            }
            catch (RTAServerException ex)
            {
                // A 401 or 403 switches off the whole source rather than only the filter feature,
                // and nothing is logged for it here.
                if (IsUnauthorizedOrForbidden(ex))
                {
                    IsEnabled = false;
                }
                else
                {
                    logger.Error(
                        $"Service connection {Connection.Config.Uri} indicated {(int)ex.StatusCode} ({ex.Message}) " +
                        $"when requesting filters (metamodel); disabling feature");
                    disableMetamodelFeature = true;
                }
            }
            catch (RTANetworkException)
            {
                // A network error disables the whole source without logging and without setting
                // the metamodel flag.
                IsEnabled = false;
            }
            catch (OperationCanceledException)
            {
                // Cancellation propagates to the caller instead of being treated as a failure that
                // disables anything.
                throw;
            }
            catch (Exception ex)
            {
                logger.Error($"Exception fetching filters (metamodel) from Service connection {Connection.Config.Uri}; disabling feature",
                    ex);
                disableMetamodelFeature = true;
            }

            // Every swallowed failure ends here with a new, empty list.
            return new List<FilterGroup>();
        }

        public override async Task<IReadOnlyCollection<ISessionSummary>> GetSessionSummariesAsync(
            Expression expression,
            CancellationToken cancellationToken,
            IProgressSessionProcessingStatusUpdate progress)
        {
            try
            {
                var summaries = await queryService.ListSessionsAsync(Connection, sessionQueryLimit, expression, cancellationToken);
                return summaries;
            }
            catch (RTAServerException ex)
            {
                // Every server error disables the source, but only codes other than 401 and 403
                // are logged, so an auth failure disables it silently.
                if (!IsUnauthorizedOrForbidden(ex))
                {
                    logger.Error(
                        $"Service connection {Connection.Config.Uri} indicated {(int)ex.StatusCode} ({ex.Message}) " +
                        $"when listing sessions");
                }

                IsEnabled = false;
            }
            catch (RTANetworkException)
            {
                IsEnabled = false;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Unlike server and network errors, any other exception is logged but leaves the
                // source enabled.
                logger.Error($"Exception fetching session summaries from Service connection {Connection.Config.Uri}", ex);
            }

            return new List<ISessionSummary>();
        }

        public override ISessionSummary GetSessionSummary(SessionKey sessionKey)
        {
            throw new NotImplementedException("Hopefully not needed");
        }
        
        public override async Task RefreshConnectionState(CancellationToken token)
        {
            // prevState holds the state from before this refresh; HandleStateErrorNotification
            // compares against it before the finally block stores the new state.
            var prevState = State;
            var newStatus = State;
            try
            {
                token.ThrowIfCancellationRequested();
                
                // A missing or relative URI marks the source Unavailable without any network call.
                // HandleStateErrorNotification then gets no exception and takes its generic
                // branch.
                if (!Uri.IsWellFormedUriString(Connection.Config.Uri?.ToString(), UriKind.Absolute))
                {
                    newStatus = DataSourceConnectionState.Unavailable;
                    HandleStateErrorNotification(prevState, newStatus);
                    return;
                }

                // A false answer is handled like a malformed URI: the state becomes Unavailable,
                // with no exception to report.
                if (await queryService.IsServiceAvailableAsync(Connection, token))
                {
                    newStatus = DataSourceConnectionState.Active;
                }
                else
                {
                    newStatus = DataSourceConnectionState.Unavailable;
                    HandleStateErrorNotification(prevState, newStatus);
                    return;
                }
            }
            catch (RTAServerException ex)
            {
                // A 401 maps to NotAuthenticated, a 403 to NotAuthorized and every other status to
                // Unavailable, and each case passes the exception on for logging.
                switch (ex.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                        newStatus = DataSourceConnectionState.NotAuthenticated;
                    HandleStateErrorNotification(prevState, newStatus, ex);
                        break;
                    case HttpStatusCode.Forbidden:
                        newStatus = DataSourceConnectionState.NotAuthorized;
                    HandleStateErrorNotification(prevState, newStatus, ex);
                        break;
                    default:
                        newStatus = DataSourceConnectionState.Unavailable;
                    HandleStateErrorNotification(prevState, newStatus, ex);
                        break;
                }
            }
            catch (RTANetworkException ex)
            {
                newStatus = DataSourceConnectionState.Unavailable;
                HandleStateErrorNotification(prevState, newStatus, ex);
            }
            catch (RTADataException ex)
            {
                newStatus = DataSourceConnectionState.Unavailable;
                HandleStateErrorNotification(prevState, newStatus, ex);
            }
            catch (OperationCanceledException)
            {
                logger.Debug("Refreshing status of the connection " + FriendlyName + " has been cancelled");
                // Cancellation is swallowed here rather than rethrown, and the source is stored as
                // Inactive without any status message.
                newStatus = DataSourceConnectionState.Inactive;
            }
            catch (Exception ex)
            {
                newStatus = DataSourceConnectionState.Unavailable;
                HandleStateErrorNotification(prevState, newStatus, ex);
            }
            finally
            {
                // Runs on every path, including the early returns, so the computed state is
                // applied after any notification has been sent.
                SetConnectionState(newStatus);
            }
        }

        /// <summary>
        /// Resolves each identity with its own query-service call; the results keep the order of
        /// the identities.
        /// </summary>
        private async Task<IReadOnlyCollection<ISessionSummary>> GetSessionSummariesByIdentity(
            IEnumerable<string> identities,
            CancellationToken token)
        {
            try
            {
                // The Where filter drops lookups whose result is null.
                // Lookups run concurrently, and one failure drops the whole batch and returns an
                // empty list.
                var children = await Task.WhenAll(
                    identities.Select(child => queryService.FindSessionByIdentityAsync(Connection, child, token)).ToList());
                return children.Where(s => s != null).ToList();
            }
            catch (OperationCanceledException)
            {
                // Cancellation propagates instead of being logged as a lookup failure.
                throw;
            }
            catch (Exception ex)
            {
                logger.Error($"Exception fetching session summaries by identity from Service connection {Connection.Config.Uri}", ex);
            }

            return new List<ISessionSummary>();
        }

        /// <summary>
        /// Sends a status message and a log entry only when newState differs from prevState, so
        /// repeated refreshes with the same outcome stay quiet. Example: two refreshes that both
        /// receive a 403 produce one warning and one message, both from the first refresh.
        /// </summary>
        private void HandleStateErrorNotification(DataSourceConnectionState prevState, DataSourceConnectionState newState, Exception ex = null)
        {
            switch (newState)
            {
                case DataSourceConnectionState.Inactive:
                    if (prevState != DataSourceConnectionState.Inactive)
                    {
                        SignalBus.SendStatusMessage("Unable to connect to  " + FriendlyName, StatusMessageState.Error);
                        logger.Debug("Error while refreshing the status of the connection " + FriendlyName, ex);
                    }
                    break;
                case DataSourceConnectionState.NotAuthenticated:
                    if (prevState != DataSourceConnectionState.NotAuthenticated)
                    {
                        logger.Warning(
                            $"Service connection {Connection.Config.Uri} is reachable but indicated {(int)HttpStatusCode.Unauthorized} " +
                            $"({ex.Message}); login likely required");
                        SignalBus.SendStatusMessage("Unable to connect to " + FriendlyName + ", login required", StatusMessageState.Error);
                    }
                    break;
                case DataSourceConnectionState.NotAuthorized:
                    if (prevState != DataSourceConnectionState.NotAuthorized)
                    {
                        logger.Warning(
                            $"Service connection {Connection.Config.Uri} is reachable but indicated {(int)HttpStatusCode.Forbidden} " +
                            $"({ex.Message}); further permissions likely required");
                        SignalBus.SendStatusMessage("Unable to connect to " + FriendlyName + ", access is forbidden", StatusMessageState.Error);
                    }
                    break;
                case DataSourceConnectionState.Unavailable:
                    if (prevState != DataSourceConnectionState.Unavailable)
                    {
                        // The exception type picks the log level. Data errors log as errors,
                        // network errors as debug and server errors as warnings, while a null or
                        // any other exception logs as debug without details.
                        switch (ex)
                        {
                        case RTADataException _:
                            SignalBus.SendStatusMessage("Unable to connect to " + FriendlyName, StatusMessageState.Error);
                            logger.Error($"Service connection {Connection.Config.Uri} might not be a usable RTA service endpoint", ex);
                            break;
                        case RTANetworkException _:
                            SignalBus.SendStatusMessage("Unable to connect to " + FriendlyName, StatusMessageState.Error);
                            logger.Debug($"Service connection {Connection.Config.Uri} network error", ex);
                            break;
                        case RTAServerException serverException:
                            logger.Warning(
                                $"Service connection {Connection.Config.Uri} is not available: {serverException.StatusCode} ({ex.Message})");
                            SignalBus.SendStatusMessage("Unable to connect to " + FriendlyName, StatusMessageState.Error);
                            break;
                        default:
                            SignalBus.SendStatusMessage("Unable to connect to " + FriendlyName, StatusMessageState.Error);
                            logger.Debug("Error while refreshing the status of the connection " + FriendlyName);
                            break;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// True for 401 and 403 only; callers treat these as access problems rather than as service
        /// faults.
        /// </summary>
        private static bool IsUnauthorizedOrForbidden(RTAServerException ex)
        {
            switch (ex.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.Forbidden:
                    return true;
            }
            return false;
        }
    }
}
