/*
 * Models one node of a parameter group tree. Children are held by identifier in a sorted
 * dictionary, and after every accepted addition a list copy of its values is rebuilt, so
 * ParameterGroups always reads in key order. Add ignores identifiers already present. Merge folds
 * another group's children into this one: it adds children it doesn't have and calls Merge on
 * children both share, but does nothing when this group lacks an identifier or description.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using RENVINIX.Atlas.Api.Data.Parameters;

namespace RENVINIX.Atlas.Platform.Data.Parameters
{
    [DebuggerDisplay("{Description} ({Identifier})")]
    internal sealed class ParameterGroup : IParameterGroup
    {
        /// <summary>
        /// Source of truth for the children; ParameterGroups is derived from its values and must be
        /// rebuilt whenever it changes.
        /// </summary>
        private readonly SortedDictionary<string, IParameterGroup> parameterGroupsByIdentifier;

        public ParameterGroup(string identifier, string description)
            : this(identifier, description, null)
        {
        }

        public ParameterGroup(string identifier, string description, uint? applicationGroupId)
        {
            Identifier = identifier;
            Description = description;
            parameterGroupsByIdentifier = new SortedDictionary<string, IParameterGroup>();
            ParameterGroups = new List<IParameterGroup>();
            ApplicationGroupId = applicationGroupId;

            // New object, until proven otherwise
            IsEmpty = true;
        }

        public uint? ApplicationGroupId { get; }
        public string Description { get; }
        public string Identifier { get; }

        /// <summary>
        /// Settable from outside; ParameterGroupCache clears it once the group or one of its
        /// children holds parameters.
        /// </summary>
        public bool IsEmpty { get; set; }
        public bool IsExpanded { get; set; }
        public bool IsSelected { get; set; }

        public IReadOnlyList<IParameterGroup> ParameterGroups { get; private set; }

        public IReadOnlyDictionary<string, IParameterGroup> ParameterGroupsByIdentifier => parameterGroupsByIdentifier;

        public void Add(IParameterGroup parameterGroup)
        {
            // The first child registered under an identifier wins; a later one with the same
            // identifier is dropped, not merged.
            if (ParameterGroupsByIdentifier.ContainsKey(parameterGroup.Identifier))
            {
                return;
            }

            parameterGroupsByIdentifier.Add(parameterGroup.Identifier, parameterGroup);
            // Each addition allocates a new list, so a reader holding the previous list keeps an
            // unchanged snapshot.
            ParameterGroups = ParameterGroupsByIdentifier.Values.ToList();
        }

        public void Add(IEnumerable<IParameterGroup> parameterGroups)
        {
            foreach (var parameterGroup in parameterGroups)
            {
                Add(parameterGroup);
            }
        }

        public void Merge(IParameterGroup parameterGroup)
        {
            if (parameterGroup == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(Identifier) || string.IsNullOrEmpty(Description))
            {
                return;
            }

            foreach (var item in parameterGroup.ParameterGroupsByIdentifier)
            {
                if (!ParameterGroupsByIdentifier.TryGetValue(item.Key, out var ourParameterGroup))
                {
                    Add(item.Value);
                }
                else
                {
                    ourParameterGroup.Merge(item.Value);
                }
            }
        }
    }
}
