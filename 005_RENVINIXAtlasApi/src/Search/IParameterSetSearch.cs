/*
 * Parameter set with a score and search strings: the name in plain and lower case, lower-case
 * description and application group, and the name length.
 */
using RENVINIX.Atlas.Api.Data.Parameters;

namespace RENVINIX.Atlas.Api.Search
{
    public interface IParameterSetSearch : IParameterSet, IFilterable, IParameterIdentity
    {
        string SearchApplicationGroup { get; }
        string SearchApplicationGroupLowerCase { get; }

        string SearchDescriptionLowerCase { get; }

        string SearchName { get; }

        int SearchNameLength { get; }

        string SearchNameLowerCase { get; }
    }
}
