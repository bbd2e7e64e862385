/*
 * Stages for unloading a session. Unlike loading, no step produces a separate result, so every
 * step except StopMetric takes and returns the same asynchronous unload request. This lets the
 * cache clearing, unloading, notification and status message steps chain by type in any
 * arrangement. StopMetric consumes the request and returns nothing.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Data.Workflows
{
    using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;

    internal interface ISessionUnloadWorkflow
    {
        IAsyncSessionUnloadRequest StartMetric(IAsyncSessionUnloadRequest asyncRequest);

        IAsyncSessionUnloadRequest ClearSessionPdaCache(IAsyncSessionUnloadRequest asyncRequest);
        IAsyncSessionUnloadRequest UnloadSession(IAsyncSessionUnloadRequest asyncRequest);

        IAsyncSessionUnloadRequest NotifySessionUnloaded(IAsyncSessionUnloadRequest asyncRequest);
        IAsyncSessionUnloadRequest NotifySessionUnloading(IAsyncSessionUnloadRequest asyncRequest);

        IAsyncSessionUnloadRequest SendSessionUnloadedResultStatusMessage(IAsyncSessionUnloadRequest asyncRequest);
        IAsyncSessionUnloadRequest SendSessionUnloadingRequestStatusMessage(IAsyncSessionUnloadRequest asyncRequest);

        void StopMetric(IAsyncSessionUnloadRequest asyncRequest);
    }
}
