using RENVINIX.Atlas.Api.Core;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Parameters
{
	/// <summary>
	/// Cache of parameter set providers keyed by scope identity. A provider may be looked up either
	/// by the identity object or by its identity string. GetCachedParameterSetProvider returns null
	/// when nothing is cached for the scope, so callers must handle a missing provider.
	/// </summary>
	public interface IParameterSetProviderCacheService
	{
		/// <summary>
		/// Add parameter set provider to the cache.
		/// </summary>
		void AddParameterSetProviderToCache(IParameterSetProvider parameterSetProvider, IScopeIdentity scopeIdentity);

		/// <summary>
		/// Get all parameter sets from all cached parameter set providers.
		/// </summary>
		/// <returns>All parameter sets.</returns>
		IEnumerable<IParameterSetController> GetAllCachedParameterSets();

		/// <summary>
		/// Gets the cached parameter set provider.
		/// </summary>
		/// <returns>Parameter set provider or null.</returns>
		IParameterSetProvider GetCachedParameterSetProvider(IScopeIdentity scopeIdentity);

		/// <summary>
		/// Gets the cached parameter set provider.
		/// </summary>
		/// <param name="identity">The identity string for the scope.</param>
		IParameterSetProvider GetCachedParameterSetProvider(string identity);

		/// <summary>
		/// Gets all parameter sets for the given scope.
		/// </summary>
		IEnumerable<IParameterSetController> GetCachedParameterSetsForScope(IScopeIdentity scopeIdentity);		

		/// <summary>
		/// Removes the cached parameter set provider.
		/// </summary>
		void RemoveCachedParameterSetProvider(IScopeIdentity scopeIdentity);
	}
}
