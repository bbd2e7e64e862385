/*
 * Pairs a composite sample request with the sample results for each composite session key. Both
 * references are fixed at construction.
 */
using System.Collections.Generic;

using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    internal class CompositeSampleDataResult : ICompositeSampleDataResult
    {
        public CompositeSampleDataResult(CompositeSampleDataRequest request, IDictionary<CompositeSessionKey, ISampleDataResult> results)
        {
            this.Request = request;
            this.Results = results;
        }

        public CompositeSampleDataRequest Request { get; }
        public IDictionary<CompositeSessionKey, ISampleDataResult> Results { get; }
    }
}
