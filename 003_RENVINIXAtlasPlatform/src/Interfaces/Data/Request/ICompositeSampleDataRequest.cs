/*
 * Sample-request counterpart of ICompositeDataRequest, with the same async contract and settable
 * container data access adapter.
 */
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
using RENVINIX.Atlas.Api.Data.Request;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Request
{
    internal interface ICompositeSampleDataRequest : IAsyncRequest, ISampleRequest
    {
        ICompositeContainerPdaAdapter ParameterDataAccess { get; set; }
    }
}
