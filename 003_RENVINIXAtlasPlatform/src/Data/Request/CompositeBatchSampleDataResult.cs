/*
 * Holds a composite batch sample request together with two result lists, both indexed in parallel
 * with the request's entries. Primary results map session keys to sample results, and secondary
 * results map session keys to data results.
 */
using System.Collections.Generic;

using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    internal sealed class CompositeBatchSampleDataResult : ICompositeBatchSampleDataResult
    {
        public CompositeBatchSampleDataResult(
                ICompositeBatchSampleDataRequest request,
                IList<Dictionary<CompositeSessionKey, ISampleDataResult>> primaryResults,
                IList<IDictionary<CompositeSessionKey, IDataResult>> secondaryResults)
        {
            this.Request = request;
            this.PrimaryResults = primaryResults;
            this.SecondaryResults = secondaryResults;
        }

        /// <summary>
        /// This uses the concrete Dictionary type while SecondaryResults uses IDictionary, so code
        /// building these lists must supply matching types.
        /// </summary>
        public IList<Dictionary<CompositeSessionKey, ISampleDataResult>> PrimaryResults { get; private set; }
        public ICompositeBatchSampleDataRequest Request { get; private set; }
        public IList<IDictionary<CompositeSessionKey, IDataResult>> SecondaryResults { get; private set; }
    }
}
