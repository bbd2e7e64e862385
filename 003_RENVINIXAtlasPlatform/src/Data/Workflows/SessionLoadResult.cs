/*
 * Holds the outcome of one session load: the request it answers, the adapters and controllers
 * produced, any exception, and the load state.
 */
using System;

using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Data.Workflows;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Workflows;

namespace RENVINIX.Atlas.Platform.Data.Workflows
{
    internal sealed class SessionLoadResult : ISessionLoadResultInternal
    {
        public SessionLoadResult(ISessionLoadRequest request)
        {
            Request = request;
            // The state is copied from the request once, so later changes to the request's
            // SessionLoadState do not reach this result. A null request throws here.
            SessionLoadState = request.SessionLoadState;
        }

        public ICompositeSessionAdapter CompositeSessionAdapter { get; set; }

        public ICompositeSessionContainerAdapter CompositeSessionContainerAdapter { get; set; }

        public ICompositeSessionContainerController CompositeSessionContainerController { get; set; }

        public ICompositeSessionController CompositeSessionController { get; set; }

        public Exception Exception { get; set; }

        public ISessionLoadRequest Request { get; set; }

        public ISessionAdapter SessionAdapter { get; set; }

        public ISessionController SessionController { get; set; }

        public SessionLoadState SessionLoadState { get; set; }
    }
}
