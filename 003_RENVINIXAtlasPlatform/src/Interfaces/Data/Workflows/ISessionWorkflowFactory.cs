/*
 * Creates the long-running workflows that accept asynchronous session load and unload requests
 * through ProcessRequest.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Data.Workflows
{
    using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;

    internal interface ISessionWorkflowFactory
    {
        ILongRunningWorkflow<IAsyncSessionLoadRequest> CreateSessionLoadWorkflow();
        ILongRunningWorkflow<IAsyncSessionUnloadRequest> CreateSessionUnloadWorkflow();
    }
}
