/*
 * Hands out managed array data sized by maxSize, optionally cleared, and can itself be emptied
 * with Clear.
 */
namespace RENVINIX.Atlas.Api.ObjectPool
{
    public interface IManagedArrayDataCache<out T>
    {
        void Clear();

        IManagedArrayData<T> GetManagedArrayData(int maxSize, bool clearArray = false);
    }
}
