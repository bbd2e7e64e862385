/*
 * Pairs a composite batch request with its results. Each list entry maps composite session keys to
 * the data result for that session.
 */
using System.Collections.Generic;

using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    internal sealed class CompositeBatchDataResult : ICompositeBatchDataResult
    {
        public CompositeBatchDataResult(
                ICompositeBatchDataRequest request,
                IList<IDictionary<CompositeSessionKey, IDataResult>> results)
        {
            Request = request;
            Results = results;
        }

        public ICompositeBatchDataRequest Request { get; }

        public IList<IDictionary<CompositeSessionKey, IDataResult>> Results { get; }
    }
}
