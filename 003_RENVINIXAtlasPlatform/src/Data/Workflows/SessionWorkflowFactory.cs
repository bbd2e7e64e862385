/*
 * Builds the two long-running TPL Dataflow pipelines that load and unload sessions, each a chain
 * of transform blocks whose step delegates come from the injected load or unload workflow object.
 * Each create method makes a head buffer and a row of blocks sharing one options object, then
 * links them in a fixed order with completion propagation. It attaches a step name, a shared error
 * handler and the logger to every transform block, and ends the chain in a null target. Only the
 * head buffer is returned, wrapped as a long-running workflow, so callers post requests there. The
 * two error handlers log the fault and publish failure and not-busy signals on the signal bus.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks.Dataflow;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Workflows;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Api.Status;
using RENVINIX.Atlas.Platform.Data.Signals;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;
using RENVINIX.Atlas.Platform.Interfaces.Data.Workflows;
using RENVINIX.Atlas.Platform.Properties;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Workflows
{
    /// <summary>
    /// The factory instance for session workflows.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class SessionWorkflowFactory : ISessionWorkflowFactory
    {
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;
        private readonly ISessionLoadBlockFactory sessionLoadBlockFactory;
        private readonly ISessionUnloadBlockFactory sessionUnloadBlockFactory;
        private readonly ISessionLoadWorkflow sessionLoadWorkflow;
        private readonly ISessionUnloadWorkflow sessionUnloadWorkflow;

        /// <summary>
        /// The handlers are stored as delegates made once in the constructor, so every block of
        /// every pipeline built by this factory receives the same instances.
        /// </summary>
        private readonly Action<AggregateException> sessionLoadErrorAction;
        private readonly Action<AggregateException> sessionUnloadErrorAction;
        /// <summary>
        /// Only the load step of the load pipeline is given this cancellation action.
        /// </summary>
        private readonly Action sessionLoadCancellationAction;

        public SessionWorkflowFactory(ILogger logger,
            ISignalBus signalBus,
            ISessionLoadBlockFactory sessionLoadBlockFactory,
            ISessionUnloadBlockFactory sessionUnloadBlockFactory,
            ISessionLoadWorkflow sessionLoadWorkflow,
            ISessionUnloadWorkflow sessionUnloadWorkflow)
        {
            this.logger = logger;
            this.signalBus = signalBus;
            this.sessionLoadBlockFactory = sessionLoadBlockFactory;
            this.sessionUnloadBlockFactory = sessionUnloadBlockFactory;
            this.sessionLoadWorkflow = sessionLoadWorkflow;
            this.sessionUnloadWorkflow = sessionUnloadWorkflow;
            sessionLoadErrorAction = OnLoadWorkflowError;
            sessionUnloadErrorAction = OnUnloadWorkflowError;
            // Each call sends a new SessionLoadCancelled signal through the bus held in the field.
            sessionLoadCancellationAction = () => this.signalBus.Send(new SessionLoadCancelled());
        }

        /// <summary>
        /// Creates the session load workflow.
        /// </summary>
        /// <returns>The session load workflow.</returns>
        [ExcludeFromNDependAnalysis("Complains about too many variables, not viable to fix for this method.")]
        public ILongRunningWorkflow<IAsyncSessionLoadRequest> CreateSessionLoadWorkflow()
        {
            // One options object is shared by the buffer and every step, so each step may run up
            // to ProcessorCount requests at once; on an 8-core machine a step can process 8
            // requests concurrently.
            ExecutionDataflowBlockOptions options = new ExecutionDataflowBlockOptions
            {
                MaxDegreeOfParallelism = Environment.ProcessorCount
            };
            // Head of the pipeline and the only block handed back to callers; every request enters
            // here.
            var loadRequestBuffer = sessionLoadBlockFactory.CreateBuffer<IAsyncSessionLoadRequest>(options);
            // The last step's output must be consumed, or its output buffer would keep results and
            // the block would never finish completing; the null target accepts and drops each
            // result.
            var nullSink = DataflowBlock.NullTarget<ISessionLoadResult>();
            // request steps.
            var startMetric = sessionLoadBlockFactory.CreateTransform<IAsyncSessionLoadRequest, IAsyncSessionLoadRequest>(sessionLoadWorkflow.StartMetric, options);
            // The steps before LoadSession take and return the request itself, so each can act on
            // the request and pass it along unchanged in type.
            var sendSessionLoadingRequestStatusMessage = sessionLoadBlockFactory.CreateTransform<IAsyncSessionLoadRequest, IAsyncSessionLoadRequest>(sessionLoadWorkflow.SendSessionLoadingRequestStatusMessage, options);
            var notifyLoading = sessionLoadBlockFactory.CreateTransform<IAsyncSessionLoadRequest, IAsyncSessionLoadRequest>(sessionLoadWorkflow.NotifySessionLoading, options);
            // handle request.
            var loadSession = sessionLoadBlockFactory.CreateTransform<IAsyncSessionLoadRequest, ISessionLoadResult>(sessionLoadWorkflow.LoadSession, options);
            // result steps.
            var notifyLoaded = sessionLoadBlockFactory.CreateTransform<ISessionLoadResult, ISessionLoadResult>(sessionLoadWorkflow.NotifySessionLoaded, options);
            // After LoadSession, the steps carry the ISessionLoadResult instead of the request.
            var sendSessionLoadedStatusMessage = sessionLoadBlockFactory.CreateTransform<ISessionLoadResult, ISessionLoadResult>(sessionLoadWorkflow.SendSessionLoadedResultStatusMessage, options);
            // Built with one type argument; its output is sent to the null sink.
            var stopMetric = sessionLoadBlockFactory.CreateTransform<ISessionLoadResult>(sessionLoadWorkflow.StopMetric, options);

            // With completion propagation, completing or faulting the buffer flows down through
            // every linked block to the sink.
            DataflowLinkOptions linkOptions = new DataflowLinkOptions
            {
                PropagateCompletion = true
            };

            // The links, not the declaration order, set the run order: buffer, start metric,
            // loading status, notify loading, load, loaded status, notify loaded, stop metric,
            // sink. The loaded status message is sent before NotifySessionLoaded runs.
            loadRequestBuffer.LinkTo(startMetric, linkOptions);
            startMetric.LinkTo(sendSessionLoadingRequestStatusMessage, linkOptions);
            startMetric.AddExceptionLogging("Start Metric", sessionLoadErrorAction, logger);
            sendSessionLoadingRequestStatusMessage.LinkTo(notifyLoading, linkOptions);
            sendSessionLoadingRequestStatusMessage.AddExceptionLogging("Send Session Loading Status", sessionLoadErrorAction, logger);
            notifyLoading.LinkTo(loadSession, linkOptions);
            notifyLoading.AddExceptionLogging("Notify Session Loading", sessionLoadErrorAction, logger);
            loadSession.LinkTo(sendSessionLoadedStatusMessage, linkOptions);
            // The load step is the only one with a cancellation hook as well as an exception hook;
            // that hook carries the action that sends SessionLoadCancelled.
            loadSession.AddCancellationLogging("Load Session", sessionLoadCancellationAction, logger);
            loadSession.AddExceptionLogging("Load Session", sessionLoadErrorAction, logger);
            sendSessionLoadedStatusMessage.LinkTo(notifyLoaded, linkOptions);
            sendSessionLoadedStatusMessage.AddExceptionLogging("Send Session Loaded Status Message", sessionLoadErrorAction, logger);
            notifyLoaded.LinkTo(stopMetric, linkOptions);
            notifyLoaded.AddExceptionLogging("Notify Session Loaded", sessionLoadErrorAction, logger);
            stopMetric.LinkTo(nullSink, linkOptions);
            stopMetric.AddExceptionLogging("Stop Metric", sessionLoadErrorAction, logger);

            // Only the head buffer is kept; the other blocks are reachable through their links.
            return new LongRunningDataflowWorkflow<IAsyncSessionLoadRequest>(loadRequestBuffer);
        }

        /// <summary>
        /// Creates the session unload workflow.
        /// </summary>
        /// <returns>The session unload workflow.</returns>
        [ExcludeFromNDependAnalysis("Complains about too many variables, not viable to fix for this method.")]
        public ILongRunningWorkflow<IAsyncSessionUnloadRequest> CreateSessionUnloadWorkflow()
        {
            // Its token goes into the shared options, so the buffer and all eight steps observe
            // the same token.
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            ExecutionDataflowBlockOptions options = new ExecutionDataflowBlockOptions
            {
                MaxDegreeOfParallelism = Environment.ProcessorCount,
                CancellationToken = cancellationTokenSource.Token
            };
            // Head of the unload pipeline, where callers post unload requests.
            var loadRequestBuffer = sessionLoadBlockFactory.CreateBuffer<IAsyncSessionUnloadRequest>(options);
            // Drops whatever the final step emits so that step can drain and complete.
            var nextStep = DataflowBlock.NullTarget<IAsyncSessionUnloadRequest>(); //the next step after the session is Unlodaded
            // request steps.
            var startMetric = sessionUnloadBlockFactory.CreateTransform<IAsyncSessionUnloadRequest, IAsyncSessionUnloadRequest>(sessionUnloadWorkflow.StartMetric, options);
            var sendSessionUnloadingRequestStatusMessage = sessionUnloadBlockFactory.CreateTransform<IAsyncSessionUnloadRequest, IAsyncSessionUnloadRequest>(sessionUnloadWorkflow.SendSessionUnloadingRequestStatusMessage, options);
            var notifyUnloading = sessionLoadBlockFactory.CreateTransform<IAsyncSessionUnloadRequest, IAsyncSessionUnloadRequest>(sessionUnloadWorkflow.NotifySessionUnloading, options);
            // handle request.
            var clearSessionPdaCache = sessionUnloadBlockFactory.CreateTransform<IAsyncSessionUnloadRequest, IAsyncSessionUnloadRequest>(sessionUnloadWorkflow.ClearSessionPdaCache, options);
            // Every unload step takes and returns IAsyncSessionUnloadRequest, so the same request
            // object flows from start to end.
            var unloadSession = sessionUnloadBlockFactory.CreateTransform<IAsyncSessionUnloadRequest, IAsyncSessionUnloadRequest>(sessionUnloadWorkflow.UnloadSession, options);
            // result steps.
            var notifyUnloaded = sessionUnloadBlockFactory.CreateTransform<IAsyncSessionUnloadRequest, IAsyncSessionUnloadRequest>(sessionUnloadWorkflow.NotifySessionUnloaded, options);
            var sendSessionUnloadedStatusMessage = sessionUnloadBlockFactory.CreateTransform<IAsyncSessionUnloadRequest, IAsyncSessionUnloadRequest>(sessionUnloadWorkflow.SendSessionUnloadedResultStatusMessage, options);
            var stopMetric = sessionUnloadBlockFactory.CreateTransform<IAsyncSessionUnloadRequest>(sessionUnloadWorkflow.StopMetric, options);

            DataflowLinkOptions linkOptions = new DataflowLinkOptions
            {
                PropagateCompletion = true
            };

            // Run order follows these links: start metric, unloading status, notify unloading,
            // clear the cache, unload, notify unloaded, unloaded status, stop metric, sink. The
            // cache is cleared before the session is unloaded, and NotifySessionUnloaded runs
            // before the status message is sent.
            loadRequestBuffer.LinkTo(startMetric, linkOptions);
            startMetric.LinkTo(sendSessionUnloadingRequestStatusMessage, linkOptions);
            startMetric.AddExceptionLogging("Start Metric", sessionUnloadErrorAction, logger);
            sendSessionUnloadingRequestStatusMessage.LinkTo(notifyUnloading, linkOptions);
            sendSessionUnloadingRequestStatusMessage.AddExceptionLogging("Send Session Unloading Status", sessionUnloadErrorAction, logger);
            notifyUnloading.LinkTo(clearSessionPdaCache, linkOptions);
            notifyUnloading.AddExceptionLogging("Notify Session Unloading", sessionUnloadErrorAction, logger);
            clearSessionPdaCache.LinkTo(unloadSession, linkOptions);
            clearSessionPdaCache.AddExceptionLogging("Clearing Pda Cache", sessionUnloadErrorAction, logger);
            unloadSession.LinkTo(notifyUnloaded, linkOptions);
            unloadSession.AddExceptionLogging("Unload Session", sessionUnloadErrorAction, logger);
            notifyUnloaded.LinkTo(sendSessionUnloadedStatusMessage, linkOptions);
            notifyUnloaded.AddExceptionLogging("Notify Session Unloaded", sessionUnloadErrorAction, logger);
            sendSessionUnloadedStatusMessage.LinkTo(stopMetric, linkOptions);
            sendSessionUnloadedStatusMessage.AddExceptionLogging("Send Session Unloaded Status", sessionUnloadErrorAction, logger);
            stopMetric.LinkTo(nextStep, linkOptions);
            stopMetric.AddExceptionLogging("Stop Metric", sessionUnloadErrorAction, logger);

            // The returned workflow wraps only the head buffer.
            return new LongRunningDataflowWorkflow<IAsyncSessionUnloadRequest>(loadRequestBuffer);
        }

        /// <summary>
        /// Called when the session load workflow faults.
        /// </summary>
        /// <param name="exception">The fault exception.</param>
        private void OnLoadWorkflowError(AggregateException exception)
        {
            // Prefers the first inner exception for logging and the status text; an
            // AggregateException wrapping an IOException logs the IOException and shows its
            // message. If there is no inner exception, the aggregate itself is used.
            var logException = exception.InnerException ?? exception;
            // The faulted signal carries the whole AggregateException, not the unwrapped one.
            signalBus.Send(new SessionLoadWorkflowFaulted(exception));
            logger.Error("SessionLoadRequest failed", logException);
            // The status text is the resource string, then ": ", then the exception message, sent
            // with the Failure state.
            signalBus.Send(new StatusMessage(new StatusMessageDetails(PlatformResources.StatusMessageSessionLoadingCancelled + ": " + logException.Message, StatusMessageState.Failure)));
            // Sends a busy signal with false as the last step of handling the fault.
            signalBus.Send(new LoadedSessionBusy(new BusyMessageDetails(false)));
        }

        /// <summary>
        /// Called when the session Unload workflow faults.
        /// </summary>
        /// <param name="exception">The fault exception.</param>
        private void OnUnloadWorkflowError(AggregateException exception)
        {
            // Same unwrapping as the load handler.
            var logException = exception.InnerException ?? exception;
            // The unload faulted signal receives the full aggregate.
            signalBus.Send(new SessionUnloadWorkflowFaulted(exception));
            logger.Error("SessionUnloadLoadRequest failed", logException);
            // The status text is built from the same resource string as the load handler, followed
            // by ": " and the exception message.
            signalBus.Send(new StatusMessage(new StatusMessageDetails(PlatformResources.StatusMessageSessionLoadingCancelled + ": " + logException.Message, StatusMessageState.Failure)));
            // Sends a busy signal with false, as the load handler does.
            signalBus.Send(new LoadedSessionBusy(new BusyMessageDetails(false)));

        }
    }
}
