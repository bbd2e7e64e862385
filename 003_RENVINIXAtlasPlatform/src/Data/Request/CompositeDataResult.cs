/*
 * Pairs a composite data request with the data results for it, keyed by composite session. Both
 * are set once and exposed read-only.
 */
using System.Collections.Generic;

using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    internal class CompositeDataResult : ICompositeDataResult
    {
        public CompositeDataResult(CompositeDataRequest request, IDictionary<CompositeSessionKey, IDataResult> results)
        {
            this.Request = request;
            this.Results = results;
        }

        public CompositeDataRequest Request { get; }
        public IDictionary<CompositeSessionKey, IDataResult> Results { get; }
    }
}
