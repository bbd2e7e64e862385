/*
 * Creates an entity filter service for any scorable item type.
 */
namespace RENVINIX.Atlas.Api.Search
{
    public interface IEntityFilterServiceFactory
    {
        IEntityFilterService<T> Create<T>()
            where T : IFilterable;
    }
}
