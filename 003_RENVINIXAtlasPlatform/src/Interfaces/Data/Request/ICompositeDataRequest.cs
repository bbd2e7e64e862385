/*
 * Combines the async completion contract with the public request and adds a settable
 * container-level data access adapter.
 */
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
using RENVINIX.Atlas.Api.Data.Request;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Request
{
    internal interface ICompositeDataRequest : IAsyncRequest, IRequest
    {
        ICompositeContainerPdaAdapter ParameterDataAccess { get; set; }
    }
}
