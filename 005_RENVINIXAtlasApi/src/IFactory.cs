using System;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Makes instances by key, from the creation functions registered under those keys.
    /// </summary>
    public interface IFactory<T>
    {
        T GetInstance(string key);

        void Register(string key, Func<T> creationFunc);

        bool TryGetInstance(string key, out T instance);
    }
}
