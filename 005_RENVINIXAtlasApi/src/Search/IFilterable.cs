/*
 * Settable long Score, the one member filter services require of their items.
 */
namespace RENVINIX.Atlas.Api.Search
{
    public interface IFilterable
    {
        long Score { get; set; }
    }
}
