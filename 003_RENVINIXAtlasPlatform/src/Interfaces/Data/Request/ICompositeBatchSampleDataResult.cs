/*
 * Splits results into primary sample results and secondary data results, each a list of
 * dictionaries keyed by composite session key.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data.Request;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Request
{
    internal interface ICompositeBatchSampleDataResult
    {
        /// <summary>
        /// Uses the concrete Dictionary type, unlike the IDictionary used for the secondary
        /// results.
        /// </summary>
        IList<Dictionary<CompositeSessionKey, ISampleDataResult>> PrimaryResults { get; }
        ICompositeBatchSampleDataRequest Request { get; }
        IList<IDictionary<CompositeSessionKey, IDataResult>> SecondaryResults { get; }
    }
}
