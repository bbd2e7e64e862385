/*
 * Holds a list of dictionaries, each mapping composite session keys to data results, alongside the
 * batch request it belongs to.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Platform.Data.Request;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Request
{
    internal interface ICompositeBatchDataResult
    {
        ICompositeBatchDataRequest Request { get; }
        IList<IDictionary<CompositeSessionKey, IDataResult>> Results { get; }
    }
}
