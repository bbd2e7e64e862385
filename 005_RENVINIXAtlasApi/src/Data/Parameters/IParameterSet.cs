/*
 * Describes a set of parameters with shared name, units, description and kind flags; it can be
 * filtered, carries the same identity members as a parameter, and adds or removes IParameter
 * members.
 */
using RENVINIX.Atlas.Api.Search;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Parameters
{
    public interface IParameterSet : IFilterable, IParameterIdentity
    {
        string Description { get; }

        bool IsFunction { get; }

        bool IsSlowRow { get; }

        bool IsVirtual { get; }

        string Name { get; }

        string ParentIdentifier { get; }

        IReadOnlyList<IParameter> Parameters { get; }

        bool ShowInBrowser { get; }

        string Units { get; }

        void Add(IParameter parameter);

        void Remove(IParameter parameter);
    }
}
