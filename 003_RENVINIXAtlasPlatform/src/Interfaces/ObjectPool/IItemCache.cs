/*
 * Hands out an item for a given maximum length. The out modifier makes the cache covariant in T.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.ObjectPool
{
    using RENVINIX.Atlas.Api;

    internal interface IItemCache<out T> 
    {
        T GetItem(int maxLength);
    }
}
