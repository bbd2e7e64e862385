/*
 * Sample counterpart of IDataRequest: a public sample request with a settable composite session
 * data access adapter.
 */
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
using RENVINIX.Atlas.Api.Data.Request;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Request
{
    internal interface ISampleDataRequest : ISampleRequest
    {
        ICompositePdaAdapter ParameterDataAccess { get; set; }
    }
}
