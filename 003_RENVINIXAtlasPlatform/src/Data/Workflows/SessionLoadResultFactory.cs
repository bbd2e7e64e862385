/*
 * Creates load results either for an existing request or, given only a context, for a new bare
 * request built from it, which gets its own identifier and the None state.
 */
using System.Diagnostics.CodeAnalysis;

using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Data.Workflows;
using RENVINIX.Atlas.Platform.Interfaces.Data.Workflows;

namespace RENVINIX.Atlas.Platform.Data.Workflows
{
    [ExcludeFromCodeCoverage]
    internal sealed class SessionLoadResultFactory : ISessionLoadResultFactory
    {
        public ISessionLoadResultInternal Create(ISessionLoadRequest request)
        {
            return new SessionLoadResult(request);
        }

        public ISessionLoadResultInternal Create(ISessionLoadRequestContext context)
        {
            return new SessionLoadResult(new SessionLoadRequest(context));
        }
    }
}
