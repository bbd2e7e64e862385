using System;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Makes instances from creation functions registered under a key.
    /// </summary>
    public interface IFactory<T>
    {
        T GetInstance(string key);

        void Register(string key, Func<T> creationFunc);

        bool TryGetInstance(string key, out T instance);
    }
}
