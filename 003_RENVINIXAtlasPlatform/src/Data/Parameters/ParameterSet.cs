/*
 * Merges parameters that share one identifier and function flag into a single searchable entry.
 * Descriptive values come from the parameter given at construction, with lowercased copies and the
 * name length precomputed for matching. Add and Remove replace Parameters with a new list under a
 * lock instead of changing it in place, so code enumerating the old list sees no change. Units
 * holds the members' common unit, or "*" once they disagree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Search;

namespace RENVINIX.Atlas.Platform.Data.Parameters
{
    internal class ParameterSet : IParameterSetSearch
    {
        private readonly object parametersLock = new object();
        public ParameterSet(IParameter parameter, string parentIdentifier)
        {
            ParentIdentifier = parentIdentifier;

            Identifier = parameter.Identifier;
            Name = parameter.Name;
            Description = parameter.Description;
            Parameters = new List<IParameter>(6) { parameter };
            IsFunction = parameter.IsFunction;
            IsSlowRow = parameter.IsSlowRow;
            IsVirtual = parameter.IsVirtual;
            ShowInBrowser = parameter.ShowInBrowser;
            GroupIdentifiers = parameter.GroupIdentifiers;
            ApplicationName = parameter.ApplicationName;
            Units = parameter.Units;

            SearchName = Name;
            // ToLower uses the current culture; a null Name, Description or ApplicationName throws
            // here.
            SearchNameLowerCase = Name.ToLower();
            SearchDescriptionLowerCase = Description.ToLower();
            SearchApplicationGroupLowerCase = ApplicationName.ToLower();
            SearchNameLength = Name.Length;
            SearchApplicationGroup = ApplicationName;
        }

        public string ApplicationName { get; }
        public string Description { get; }
        public IReadOnlyList<string> GroupIdentifiers { get; }
        public string Identifier { get; }
        public bool IsFunction { get; }
        public bool IsSlowRow { get; }
        public bool IsVirtual { get; }
        public string Name { get; }

        public IReadOnlyList<IParameter> Parameters { get; private set; }

        public string ParentIdentifier { get; }
        
        /// <summary>
        /// Settable by search code; nothing in this class reads it.
        /// </summary>
        public long Score { get; set; }
        
        /// <summary>
        /// Application group of the parameter.
        /// </summary>
        public string SearchApplicationGroup { get; }
        
        public string SearchApplicationGroupLowerCase { get; }
        
        public string SearchDescriptionLowerCase { get; }
        
        public string SearchName { get; }
        
        public int SearchNameLength { get; }
        
        public string SearchNameLowerCase { get; }
        
        public bool ShowInBrowser { get; }

        /// <summary>
        /// Recomputed on each Add; Remove leaves it unchanged.
        /// </summary>
        public string Units { get; private set; }

        public void Add(IParameter parameter)
        {
            // A mismatched parameter throws before any state changes.
            if (parameter.Identifier != Identifier || parameter.IsFunction != IsFunction)
            {
                throw new ArgumentException("Must be of matching parameter type and identifier.");
            }
            // We have to lock here, because we won't be in the primary search's lock
            lock (parametersLock)
            {
                Parameters = new List<IParameter>(Parameters) { parameter };
            }

            RefreshUnits();
        }

        public void Remove(IParameter parameter)
        {
            if (!Parameters.Contains(parameter))
            {
                return;
            }
            // We have to lock here, because we won't be in the primary search's lock
            lock (parametersLock)
            {
                // Removes every member with the same InstanceIdentifier, not only the instance
                // passed in. The Contains check before the lock only decides whether to do any
                // work.
                Parameters = Parameters.Where(p => p.InstanceIdentifier != parameter.InstanceIdentifier).ToList();
            }
        }

        private void RefreshUnits()
        {
            var units = string.Empty;
            // Parameters with no units are skipped. Example: units "", "m", "m" give "m"; units
            // "m", "s" give "*"; all-empty units give an empty string.
            foreach (var parameter in Parameters.Where(parameter => !string.IsNullOrEmpty(parameter.Units)))
            {
                if (!string.IsNullOrEmpty(units) && parameter.Units != units)
                {
                    // Deviation detected; change this to a wildcard so that we can bail.
                    units = "*";
                    // Once two units differ the answer is fixed at "*", so the loop stops.
                    break;
                }
                units = parameter.Units;
            }

            Units = units;
        }
    }
}
