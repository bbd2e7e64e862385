/*
 * Stages for loading a session from an asynchronous request. The request-side steps (StartMetric,
 * NotifySessionLoading and SendSessionLoadingRequestStatusMessage) each return the request.
 * LoadSession turns the request into a result, and the result-side steps then return that result
 * until StopMetric consumes it.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Data.Workflows
{
    using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;
    using RENVINIX.Atlas.Api.Data.Workflows;

    internal interface ISessionLoadWorkflow
    {
        IAsyncSessionLoadRequest StartMetric(IAsyncSessionLoadRequest asyncRequest);
        ISessionLoadResult LoadSession(IAsyncSessionLoadRequest request);

        ISessionLoadResult NotifySessionLoaded(ISessionLoadResult result);
        IAsyncSessionLoadRequest NotifySessionLoading(IAsyncSessionLoadRequest result);

        ISessionLoadResult SendSessionLoadedResultStatusMessage(ISessionLoadResult result);
        IAsyncSessionLoadRequest SendSessionLoadingRequestStatusMessage(IAsyncSessionLoadRequest request);
        
        void StopMetric(ISessionLoadResult result);
    }
}
