/*
 * Extends the public session load result with settable adapters, so code inside the assembly can
 * attach the composite session, composite container and session adapters to an existing result.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Data.Workflows
{
    using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
    using RENVINIX.Atlas.Api.Data.Sessions;
    using RENVINIX.Atlas.Api.Data.Workflows;

    internal interface ISessionLoadResultInternal : ISessionLoadResult
    {
        ICompositeSessionAdapter CompositeSessionAdapter { get; set; }

        ICompositeSessionContainerAdapter CompositeSessionContainerAdapter { get; set; }

        ISessionAdapter SessionAdapter { get; set; }
    }
}
