/*
 * Holds search hits as maps from a parameter's index in the searched list to its name length,
 * split into name hits and other hits.
 */
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.Search;

internal sealed class ParameterSearchResults
{
    public ParameterSearchResults()
    {
        this.Primary = new Dictionary<int, int>();
        this.Secondary = new Dictionary<int, int>();
    }

    public Dictionary<int, int> Primary { get; }

    public Dictionary<int, int> Secondary { get; }
}
