using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Request
{
    /// <summary>
    /// This interface designates composite data requests that participate
    /// in the autofit call (synchronous, like the reindex stuff).
    /// </summary>
    internal interface IAutoFitCompositeDataRequest : ICompositeDataRequest
    {
        /// <summary>
        /// Data access adapters keyed by composite session, so autofit can query every compared
        /// session synchronously.
        /// </summary>
        IDictionary<CompositeSessionKey, ICompositePdaAdapter> CompositeSessionParameterDataAccess { get; }
    }
}
