using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Parameters;


namespace RENVINIX.Atlas.Platform.Interfaces.Data.Parameters
{
    /// <summary>
    /// Caches parameters against the groups they belong to so group lookups need no recomputation.
    /// Instances are disposable, so the creator disposes them.
    /// </summary>
    internal interface IParameterGroupCache<TParameter> : IDisposable where TParameter : IParameterIdentity
    {
        // Cache the parameters with pre-computed keys representing which groups each
        // parameter belongs to
        void CacheParametersByGroup(IEnumerable<TParameter> parameters, IEnumerable<IParameterGroup> parameterGroups);
        /// <summary>
        /// Looks up the parameters cached for one group identifier; this relies on
        /// CacheParametersByGroup having been called first.
        /// </summary>
        IList<TParameter> GetParametersForGroup(string groupIdentifier);
    }
}
