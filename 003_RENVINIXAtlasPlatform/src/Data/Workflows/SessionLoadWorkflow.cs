using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Data.Workflows;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Api.Status;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;
using RENVINIX.Atlas.Platform.Interfaces.Data.Workflows;
using RENVINIX.Atlas.Platform.Properties;
using System;

namespace RENVINIX.Atlas.Platform.Data.Workflows
{
    internal sealed class SessionLoadWorkflow : ISessionLoadWorkflow
    {
        private readonly IAtlasMetrics atlasMetrics;
        private readonly ILogger logger;
        private readonly ISessionManager sessionManager;
        private readonly ISignalBus signalBus;

        public SessionLoadWorkflow(ILogger logger, ISignalBus signalBus, IAtlasMetrics atlasMetrics, ISessionManager sessionManager)
        {
            this.logger = logger;
            this.signalBus = signalBus;
            this.atlasMetrics = atlasMetrics;
            this.sessionManager = sessionManager;
        }

        /// <summary>
        /// Loads a composite session into the platform.
        /// </summary>
        /// <param name="asyncRequest">The request to load the composite session</param>
        /// <returns>A result object detailing the load</returns>
        public ISessionLoadResult LoadSession(IAsyncSessionLoadRequest asyncRequest)
        {
            // Assigned only on the non-throwing path, so the completion code after the try/catch
            // never sees an unset result.
            ISessionLoadResult result;
            try
            {
                result = sessionManager.LoadSession(asyncRequest.Request);
                // Any state without the Loaded bit counts as a failure, even if other bits are
                // set.
                if (!result.SessionLoadState.HasBitFlag(SessionLoadState.Loaded))
                {
                    // The exception may be null here; the resolver then falls back to the generic
                    // not-loaded message.
                    var statusMessage = ResolveUserFriendlyStatusMessage(result.Exception);
                    signalBus.SendStatusMessage(statusMessage, StatusMessageState.Warning);
                    // Clears the busy indicator before the error signal, so listeners of
                    // SessionLoadError never see the session as still busy.
                    signalBus.Send(new LoadedSessionBusy(new BusyMessageDetails(false)));
                    signalBus.Send(new SessionLoadError(result, result.Exception));
                    logger.Error("Session load cancelled due to SQLRace error.");
                }
            }
            catch (Exception ex)
            {
                // The request hears about the failure before the exception is rethrown, and
                // OnCompleted below is then never called for it.
                asyncRequest.OnError(ex);
                throw;
            }

            // Also reached when the load state lacks Loaded, so a failed load still completes the
            // request rather than erroring it.
            asyncRequest.OnCompleted();
            // Attaches the original request to the result; StopMetric reads its SessionSummary to
            // rebuild the timer key.
            result.Request = asyncRequest.Request;
            return result;
        }

        /// <summary>
        /// Sends a signal to notify the rest of the platform that a session has loaded
        /// </summary>
        /// <param name="result">The result of the loaded session</param>
        /// <returns>The unchanged session result</returns>
        public ISessionLoadResult NotifySessionLoaded(ISessionLoadResult result)
        {
            // A session that was already loaded does not raise SessionLoaded again.
            if (!result.SessionLoadState.HasBitFlag(SessionLoadState.AlreadyLoaded))
                signalBus.Send(new SessionLoaded(result));

            return result;
        }

        /// <summary>
        /// Sends a signal to notify the rest of the platform that a session is about to load
        /// </summary>
        /// <param name="asyncRequest">The 'is loading' async request</param>
        /// <returns>The unchanged 'is loading' async request</returns>
        public IAsyncSessionLoadRequest NotifySessionLoading(IAsyncSessionLoadRequest asyncRequest)
        {
            // Checks the state on the request, not on a result, since this runs before the load.
            if (!asyncRequest.Request.SessionLoadState.HasBitFlag(SessionLoadState.AlreadyLoaded))
                signalBus.Send(new SessionLoading(asyncRequest.Request));

            return asyncRequest;
        }

        /// <summary>
        /// Takes a result indicating that a session has loaded and sends a corresponding status message
        /// </summary>
        /// <param name="result">The result of a session being loaded</param>
        /// <returns>The unchanged result</returns>
        public ISessionLoadResult SendSessionLoadedResultStatusMessage(ISessionLoadResult result)
        {
            // No "session loaded" status message is sent for a session that was already loaded.
            if (!result.SessionLoadState.HasBitFlag(SessionLoadState.AlreadyLoaded))
                signalBus.SendStatusMessage(PlatformResources.StatusMessageSessionLoaded, StatusMessageState.Information);

            return result;
        }

        /// <summary>
        /// Takes a composite session load request and sends a corresponding status message
        /// </summary>
        /// <param name="request">The composite session load request</param>
        /// <returns>The unchanged request</returns>
        public IAsyncSessionLoadRequest SendSessionLoadingRequestStatusMessage(IAsyncSessionLoadRequest request)
        {
            signalBus.SendStatusMessage(PlatformResources.StatusMessageSessionLoading, StatusMessageState.Process);

            return request;
        }

        /// <summary>
        /// Boots up the metric timer used to measure the time it takes to load and populate a session
        /// </summary>
        /// <param name="asyncRequest">The session load request</param>
        /// <returns>The unchanged session load request</returns>
        public IAsyncSessionLoadRequest StartMetric(IAsyncSessionLoadRequest asyncRequest)
        {
            // The key text must match the one built in StopMetric character for character, or the
            // timer is never stopped.
            atlasMetrics.GetMetricTimer(MetricDefinitions.SessionLoadWorkflowTime, $"Session Load Request Key: {asyncRequest.Request.SessionSummary}");

            return asyncRequest;
        }

        /// <summary>
        /// Stops the metric used to measure the time it takes to load and populate a session
        /// </summary>
        /// <param name="result">The result of a session being loaded</param>
        public void StopMetric(ISessionLoadResult result)
        {
            // A null result ends without touching metrics, so a timer started for it stays
            // running.
            if (result == null)
                return;

            // Rebuilds the same key as StartMetric from the SessionSummary of the result's
            // request.
            atlasMetrics.StopMetric(MetricDefinitions.SessionLoadWorkflowTime, $"Session Load Request Key: {result.Request.SessionSummary}");
        }

        /// <summary>
        /// Picks the most detailed message it can: generic when there is no source, source only
        /// when the message is empty, else source and message.
        /// </summary>
        private static string ResolveUserFriendlyStatusMessage(Exception exception)
        {
            // Uses the innermost exception, so the source and message come from the root cause
            // rather than from a wrapper.
            var baseException = exception?.GetBaseException();

            if (string.IsNullOrEmpty(baseException?.Source))
                return PlatformResources.StatusMessageSessionNotLoaded;

            return string.IsNullOrEmpty(baseException.Message)
                       ? string.Format(PlatformResources.StatusMessageSessionNotLoadedWithErrorSource, baseException.Source)
                       : string.Format(PlatformResources.StatusMessageSessionNotLoadedWithErrorMessage, baseException.Source, baseException.Message);
        }
    }
}
