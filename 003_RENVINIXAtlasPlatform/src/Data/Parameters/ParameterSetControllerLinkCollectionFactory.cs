/*
 * Each call wraps the given primary controller in a new link collection; the factory keeps no
 * state between calls.
 */
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Api.Data.Parameters;

namespace RENVINIX.Atlas.Platform.Data.Parameters
{
    [ExcludeFromCodeCoverage]
    internal sealed class ParameterSetControllerLinkCollectionFactory : IParameterSetControllerLinkCollectionFactory
    {
        public IParameterSetControllerLinkCollection Create(IParameterSetController primaryItem)
        {
            return new ParameterSetControllerLinkCollection(primaryItem);
        }
    }
}
