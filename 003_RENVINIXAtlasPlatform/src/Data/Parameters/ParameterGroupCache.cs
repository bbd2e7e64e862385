/*
 * Indexes parameters by group identifier and keeps a lookup of group objects, then answers group
 * queries by collecting the parameters of a group and all its descendants. CacheParametersByGroup
 * rebuilds both dictionaries from scratch. Each parameter goes under each of its group
 * identifiers; a parameter with none goes under its application name or the unassigned group, and
 * those get synthetic groups. The supplied group trees are then registered, and their IsEmpty
 * flags are cleared where parameters exist. Reads, rebuilds and disposal all take updateLock, so a
 * query never sees a half-built cache.
 */
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.Data.Parameters;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Data.Parameters
{
    internal sealed class ParameterGroupCache<TParameter> : DisposableBase, IParameterGroupCache<TParameter>
        where TParameter : IParameterIdentity
    {
        /// <summary>
        /// Returned for every unknown group identifier, so all such callers receive this one shared
        /// instance.
        /// </summary>
        private readonly IList<TParameter> emptyList = new List<TParameter>();
        /// <summary>
        /// Parameters filed directly under a group identifier; a group's descendants are not
        /// included here but are gathered at query time.
        /// </summary>
        private readonly IDictionary<IParameterGroupCacheEntry, IList<TParameter>> parametersByEntry;
        /// <summary>
        /// Group objects by identifier, covering every group in the supplied trees plus the
        /// synthetic application and unassigned groups.
        /// </summary>
        private readonly IDictionary<IParameterGroupCacheEntry, IParameterGroup> parameterGroupsByIdentifier;
        private readonly IAtlasMetrics metrics;
        private readonly object updateLock = new object();

        public ParameterGroupCache(IAtlasMetrics metrics)
        {
            this.metrics = metrics;
            parametersByEntry = new Dictionary<IParameterGroupCacheEntry, IList<TParameter>>();
            parameterGroupsByIdentifier = new Dictionary<IParameterGroupCacheEntry, IParameterGroup>();
        }

        /// <summary>
        /// Caches parameters by their group name (color group/default group).
        /// </summary>
        /// <param name="parameters">Ordered parameters</param>
        /// <param name="parameterGroups">Parameter groups</param>
        public void CacheParametersByGroup(IEnumerable<TParameter> parameters, IEnumerable<IParameterGroup> parameterGroups)
        {
            using (metrics.GetMetricTimer(MetricDefinitions.CreateParameterGroupCache))
            {
                lock (updateLock)
                {
                    // Both maps are cleared first, so each call replaces, rather than extends,
                    // what the previous call cached.
                    parametersByEntry.Clear();
                    parameterGroupsByIdentifier.Clear();

                    foreach (var parameter in parameters)
                    {
                        var groupIdentifiers = parameter.GroupIdentifiers;
                        var numberOfGroups = groupIdentifiers.Count;
                        if (numberOfGroups == 0)
                        {
                            // Some controllers have an ApplicationName but no GroupIdentifiers.
                            if (!string.IsNullOrEmpty(parameter.ApplicationName))
                            {
                                CacheParameterByParentGroup(parameter);
                            }
                            else
                            {
                                CacheUnassignedParameter(parameter);
                            }
                        }
                        else
                        {
                            // A parameter listed under several groups lands in each group's list;
                            // duplicates are removed when a group is read.
                            for (int i = 0; i < numberOfGroups; i++)
                            {
                                CacheParameterByGroup(parameter, groupIdentifiers[i]);
                            }
                        }
                    }

                    // Groups are registered after all parameters are filed, because the non-empty
                    // check looks up parametersByEntry. A supplied group whose identifier matches
                    // a synthetic one replaces it in the lookup.
                    CacheParameterGroups(parameterGroups);
                }
            }
        }

        /// <summary>
        /// Retrieves a list of parameters by group name.
        /// </summary>
        /// <param name="groupIdentifier">Group identifier</param>
        /// <returns>List of parameters</returns>
        public IList<TParameter> GetParametersForGroup(string groupIdentifier)
        {
            using (metrics.GetMetricTimer(MetricDefinitions.GetParametersForGroup))
            {
                lock (updateLock)
                {
                    var cacheEntry = new ParameterGroupCacheEntry(groupIdentifier);
                    // Keys compare by ordinal identifier text, so lookup is case-sensitive.
                    if (!parameterGroupsByIdentifier.TryGetValue(cacheEntry, out IParameterGroup parameterGroup))
                    {
                        return emptyList;
                    }

                    // Builds a fresh list on each call, so the caller can change the result
                    // without touching the cache.
                    return GetParametersForGroup(parameterGroup);
                }
            }
        }

        protected override void OnDisposeManagedResources()
        {
            // Clearing under the lock keeps a concurrent query from reading the maps mid-clear.
            lock (updateLock)
            {
                parametersByEntry.Clear();
                parameterGroupsByIdentifier.Clear();
            }
        }

        /// <summary>
        /// Adds a parameter to the dictionary, by color group.
        /// </summary>
        /// <param name="parameter">Parameter to add</param>
        /// <param name="groupIdentifier">Name of the color group</param>
        private void CacheParameterByGroup(TParameter parameter, string groupIdentifier)
        {
            var cacheEntry = new ParameterGroupCacheEntry(groupIdentifier);

            if (!parametersByEntry.TryGetValue(cacheEntry, out IList<TParameter> parameters))
            {
                // Lists are created on a group's first parameter; 32 is only an initial capacity.
                parameters = new List<TParameter>(32);
                parametersByEntry[cacheEntry] = parameters;
            }

            parameters.Add(parameter);
        }

        /// <summary>
        /// Adds a parameter to the dictionary, by parent color group.
        /// </summary>
        /// <param name="parameter">Parameter to add</param>
        private void CacheParameterByParentGroup(TParameter parameter)
        {
            var cacheEntry = new ParameterGroupCacheEntry(parameter.ApplicationName);

            if (!parametersByEntry.TryGetValue(cacheEntry, out IList<TParameter> parameters))
            {
                parameters = new List<TParameter>(32);
                parametersByEntry[cacheEntry] = parameters;
            }
            
            // The application name serves as both identifier and description of the synthetic
            // group. This group is not in the supplied trees, so CacheParameterGroups never visits
            // it. Its IsEmpty stays as constructed unless a supplied group with the same
            // identifier replaces it.
            if (!parameterGroupsByIdentifier.TryGetValue(cacheEntry, out IParameterGroup parameterGroup))
            {
                parameterGroup = new ParameterGroup(parameter.ApplicationName, parameter.ApplicationName);
                parameterGroupsByIdentifier[cacheEntry] = parameterGroup;
            }

            parameters.Add(parameter);
        }

        /// <summary>
        /// Caches parameter groups for quick lookup.
        /// </summary>
        /// <param name="parameterGroups">Parameter groups</param>
        private void CacheParameterGroups(IEnumerable<IParameterGroup> parameterGroups)
        {
            foreach (var parameterGroup in parameterGroups)
            {
                if (parameterGroup.ParameterGroups.Any())
                {
                    // Children are processed before the parent, so each child's IsEmpty is already
                    // updated when the parent checks it. This lets a parameter deep in the tree
                    // mark every ancestor non-empty.
                    CacheParameterGroups(parameterGroup.ParameterGroups);
                }

                var cacheEntry = new ParameterGroupCacheEntry(parameterGroup.Identifier);
                parameterGroupsByIdentifier[cacheEntry] = parameterGroup;

                var hasParameters = parametersByEntry.ContainsKey(cacheEntry);
                var isGroupNotEmpty = false;
                foreach (var child in parameterGroup.ParameterGroups)
                {
                    if (!child.IsEmpty)
                    {
                        isGroupNotEmpty = true;
                        break;
                    }
                }

                // IsEmpty is only ever cleared here, never set back to true, so a group stays
                // non-empty across later rebuilds.
                if (hasParameters || isGroupNotEmpty)
                {
                    parameterGroup.IsEmpty = false;
                }
            }
        }

        /// <summary>
        /// Caches a parameter to the "Unassigned" group.
        /// </summary>
        /// <param name="parameter">Parameter to cache</param>
        private void CacheUnassignedParameter(TParameter parameter)
        {
            // Same pattern as the application-name case, keyed by the unassigned group identifier
            // from the platform resources.
            var cacheEntry = new ParameterGroupCacheEntry(PlatformResources.ParameterGroupIdentifierUnassigned);

            if (!parametersByEntry.TryGetValue(cacheEntry, out IList<TParameter> parameters))
            {
                parameters = new List<TParameter>(32);
                parametersByEntry[cacheEntry] = parameters;
            }
            
            if (!parameterGroupsByIdentifier.TryGetValue(cacheEntry, out IParameterGroup parameterGroup))
            {
                parameterGroup = new ParameterGroup(PlatformResources.ParameterGroupIdentifierUnassigned, PlatformResources.ParameterGroupIdentifierUnassigned);
                parameterGroupsByIdentifier[cacheEntry] = parameterGroup;
            }

            parameters.Add(parameter);
        }

        /// <summary>
        /// Retrieves a list of parameters by group.
        /// </summary>
        /// <param name="parameterGroup">Parameter group</param>
        /// <returns>List of parameters</returns>
        private IList<TParameter> GetParametersForGroup(IParameterGroup parameterGroup)
        {
            var parameters = new List<TParameter>(32);
            IList<TParameter> parametersForGroup;

            // Children are gathered first, recursively, then the group's own parameters.
            if (parameterGroup.ParameterGroups.Any())
            {
                foreach (var childParameterGroup in parameterGroup.ParameterGroups)
                {
                    parameters.AddRange(GetParametersForGroup(childParameterGroup));
                }
            }

            var cacheEntry = new ParameterGroupCacheEntry(parameterGroup.Identifier);
            if (parametersByEntry.TryGetValue(cacheEntry, out parametersForGroup))
            {
                parameters.AddRange(parametersForGroup);
            }

            // DistinctBy keeps the first occurrence, so a parameter found in a child wins over the
            // same identifier filed directly on the group. Example: a child holds p1 and p2, and
            // the group itself holds p2 and p3; the result is p1, p2 (from the child), p3.
            return parameters.DistinctBy(x => x.Identifier).ToList();
        }
    }
}
