using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Api.Status;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.Data.Parameters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;
using RENVINIX.Atlas.Platform.Interfaces.Data.Workflows;
using RENVINIX.Atlas.Platform.Properties;
using System;

namespace RENVINIX.Atlas.Platform.Data.Workflows
{
    internal sealed class SessionUnloadWorkflow : ISessionUnloadWorkflow
    {
        private readonly IAtlasMetrics atlasMetrics;
        private readonly IPdaServiceInternal pdaService;
        private readonly ISessionManager sessionManager;
        private readonly ISignalBus signalBus;

        public SessionUnloadWorkflow(ISignalBus signalBus, IAtlasMetrics atlasMetrics, IPdaServiceInternal pdaService, ISessionManager sessionManager)
        {
            this.signalBus = signalBus;
            this.atlasMetrics = atlasMetrics;
            this.pdaService = pdaService;
            this.sessionManager = sessionManager;
        }

        /// <summary>
        /// Takes an async request that's about to unload a session and clears any cached PDAs related to it
        /// </summary>
        /// <param name="asyncRequest">The async session unload request</param>
        /// <returns>The unchanged async session unload request</returns>
        public IAsyncSessionUnloadRequest ClearSessionPdaCache(IAsyncSessionUnloadRequest asyncRequest)
        {
            // Removes cached entries for both the composite session key and the container key,
            // then any in-error PDA for the session.
            pdaService.RemoveFromCache(asyncRequest.Request.CompositeSessionKey);
            pdaService.RemoveFromCache(asyncRequest.Request.CompositeSessionContainerKey);
            pdaService.RemoveInErrorPda(asyncRequest.Request.CompositeSessionKey);

            return asyncRequest;
        }

        /// <summary>
        /// Sends a signal to notify the rest of the platform that a session has been unloaded
        /// </summary>
        /// <param name="asyncRequest">The 'was unloaded' async request</param>
        /// <returns>The unchanged 'was unloaded' async request</returns>
        public IAsyncSessionUnloadRequest NotifySessionUnloaded(IAsyncSessionUnloadRequest asyncRequest)
        {
            signalBus.Send(new SessionUnloaded(asyncRequest.Request));
            // Completes the request only after SessionUnloaded has been sent, so anything waiting
            // on completion runs after the signal.
            asyncRequest.OnCompleted();

            return asyncRequest;
        }

        /// <summary>
        /// Sends a signal to notify the rest of the platform that a session is about to unload
        /// </summary>
        /// <param name="asyncRequest">The 'is unloading' async request</param>
        /// <returns>The unchanged 'is unloading' async request</returns>
        public IAsyncSessionUnloadRequest NotifySessionUnloading(IAsyncSessionUnloadRequest asyncRequest)
        {
            signalBus.Send(new SessionUnloading(asyncRequest.Request));

            return asyncRequest;
        }

        /// <summary>
        /// Sends a status message for when a session has been unloaded
        /// </summary>
        /// <param name="asyncRequest">The async session unload request</param>
        /// <returns>The unchanged async session unload request</returns>
        public IAsyncSessionUnloadRequest SendSessionUnloadedResultStatusMessage(IAsyncSessionUnloadRequest asyncRequest)
        {
            signalBus.SendStatusMessage(PlatformResources.StatusMessageSessionUnloaded, StatusMessageState.Information);

            return asyncRequest;
        }

        /// <summary>
        /// Takes an async session unload request and sends a corresponding status message
        /// </summary>
        /// <param name="asyncRequest">The async session unload request</param>
        /// <returns>The unchanged async session unload request</returns>
        public IAsyncSessionUnloadRequest SendSessionUnloadingRequestStatusMessage(IAsyncSessionUnloadRequest asyncRequest)
        {
            signalBus.SendStatusMessage(PlatformResources.StatusMessageSessionUnloading, StatusMessageState.Process);

            return asyncRequest;
        }

        /// <summary>
        /// Boots up the metric timer used to measure the time it takes to unload a session
        /// </summary>
        /// <param name="asyncRequest">The async session unload request</param>
        /// <returns>The unchanged async session unload request</returns>
        public IAsyncSessionUnloadRequest StartMetric(IAsyncSessionUnloadRequest asyncRequest)
        {
            // Keyed by the unique request instance identifier, so concurrent unloads time
            // separately; StopMetric must build the same text.
            atlasMetrics.GetMetricTimer(MetricDefinitions.SessionUnloadTime, $"Session Unload Request Instance: {asyncRequest.Request.InstanceIdentifier}");

            return asyncRequest;
        }

        /// <summary>
        /// Stops the metric used to measure the time it takes to unload a session
        /// </summary>
        /// <param name="asyncRequest">The async session unload request</param>
        public void StopMetric(IAsyncSessionUnloadRequest asyncRequest)
        {
            // A null request leaves its timer running.
            if (asyncRequest == null)
                return;

            atlasMetrics.StopMetric(MetricDefinitions.SessionUnloadTime, $"Session Unload Request Instance: {asyncRequest.Request.InstanceIdentifier}");
        }

        /// <summary>
        /// Takes an 'is unloading' async request and starts the unloading process
        /// </summary>
        /// <param name="asyncRequest">The 'is unloading' async request</param>
        /// <returns>The unchanged 'is unloading' async request</returns>
        public IAsyncSessionUnloadRequest UnloadSession(IAsyncSessionUnloadRequest asyncRequest)
        {
            try
            {
                // With no container there is nothing to unload, and the request passes on
                // unchanged.
                if (asyncRequest.Request.CompositeSessionContainerInstanceIdentifier == CompositeSessionContainerIdentifier.Empty)
                    return asyncRequest;

                // The most specific identifier present decides the call: session, then composite
                // session, then the container alone.
                if (asyncRequest.Request.CompositeSessionInstanceIdentifier != CompositeSessionIdentifier.Empty)
                {
                    if (asyncRequest.Request.SessionInstanceIdentifier != SessionIdentifier.Empty)
                    {
                        sessionManager.UnloadSession(
                            asyncRequest.Request.CompositeSessionContainerInstanceIdentifier,
                            asyncRequest.Request.CompositeSessionInstanceIdentifier,
                            asyncRequest.Request.SessionInstanceIdentifier,
                            asyncRequest.Request.UnloadEmptyCompositeSessionContainer);
                    }
                    else
                    {
                        sessionManager.UnloadSession(
                            asyncRequest.Request.CompositeSessionContainerInstanceIdentifier,
                            asyncRequest.Request.CompositeSessionInstanceIdentifier,
                            asyncRequest.Request.UnloadEmptyCompositeSessionContainer);
                    }
                }
                else
                { 
                    // With only a container identifier, the container is removed only when the
                    // flag asks for it; otherwise nothing is done.
                    if (asyncRequest.Request.UnloadEmptyCompositeSessionContainer)
                        sessionManager.RemoveCompositeSessionContainer(asyncRequest.Request.CompositeSessionContainerInstanceIdentifier);
                }
            }
            catch (Exception ex)
            {
                // The request hears about the failure before the exception goes to the caller.
                asyncRequest.OnError(ex);
                throw;
            }

            return asyncRequest;
        }
    }
}
