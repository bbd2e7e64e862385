/*
 * Describes a tree of parameter groups: each group lists its child groups in order and by
 * identifier, and takes new children one at a time, in bulk, or through Merge.
 */
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Parameters
{
    public interface IParameterGroup
    {
        uint? ApplicationGroupId { get; }

        string Description { get; }

        string Identifier { get; }

        bool IsEmpty { get; set; }

        bool IsExpanded { get; set; }

        bool IsSelected { get; set; }

        IReadOnlyList<IParameterGroup> ParameterGroups { get; }

        public IReadOnlyDictionary<string, IParameterGroup> ParameterGroupsByIdentifier { get; }

        void Add(IParameterGroup parameterGroup);

        void Add(IEnumerable<IParameterGroup> parameterGroups);

        void Merge(IParameterGroup parameterGroup);
    }
}
