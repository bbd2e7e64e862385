/*
 * Pairs a load request with its outcome: the load-state flags, any exception, and the controllers
 * for the session, the composite session and the container.
 */
using System;
using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Api.Data.Workflows
{
    public interface ISessionLoadResult
    {
        ICompositeSessionContainerController CompositeSessionContainerController { get; set; }
        ICompositeSessionController CompositeSessionController { get; set; }

        Exception Exception { get; set; }

        ISessionLoadRequest Request { get; set; }

        ISessionController SessionController { get; set; }

        SessionLoadState SessionLoadState { get; set; }
    }
}
