/*
 * Builds an internal session load result either from a load request context or directly from a
 * load request.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Data.Workflows
{
    using RENVINIX.Atlas.Api.Data.Sessions;
    using RENVINIX.Atlas.Api.Data.Workflows;

    internal interface ISessionLoadResultFactory
    {
        ISessionLoadResultInternal Create(ISessionLoadRequestContext context);
        ISessionLoadResultInternal Create(ISessionLoadRequest request);
    }
}
