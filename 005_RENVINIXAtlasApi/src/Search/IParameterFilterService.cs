/*
 * Searches parameter sets by text; maximumResults is -1 when omitted.
 */
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Search
{
    public interface IParameterFilterService
    {
        IReadOnlyList<IParameterSetSearch> Search(string searchText,
                                                 IReadOnlyList<IParameterSetSearch> parameters,
                                                 int maximumResults = -1);
    }
}
