/*
 * Scores search text against filter criteria; the bool reports a match and score carries the
 * value.
 */
namespace RENVINIX.Atlas.Api.Search
{
    public interface ISearchScoringStrategy
    {
        bool Calculate(string filterCriteria, string[] searchText, out long score);
    }
}
