/*
 * Creates a link collection around a given primary parameter set controller.
 */
namespace RENVINIX.Atlas.Api.Data.Parameters
{
    public interface IParameterSetControllerLinkCollectionFactory
    {
        IParameterSetControllerLinkCollection Create(IParameterSetController primaryItem);
    }
}
