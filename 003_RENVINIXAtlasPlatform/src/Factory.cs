using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Each GetInstance call runs the creation function registered under the key; registering a key
    /// again replaces its function.
    /// </summary>
    public class Factory<T> : IFactory<T>
    {
        private readonly ConcurrentDictionary<string, Func<T>> creationFuncs = new ConcurrentDictionary<string, Func<T>>(StringComparer.Ordinal);

        public T GetInstance(string key)
        {
            if (!TryGetInstance(key, out var instance))
            {
                throw new KeyNotFoundException("Nothing is registered under the key '" + key + "'.");
            }

            return instance;
        }

        public void Register(string key, Func<T> creationFunc)
        {
            creationFuncs[key] = creationFunc;
        }

        public bool TryGetInstance(string key, out T instance)
        {
            if (key != null && creationFuncs.TryGetValue(key, out var creationFunc))
            {
                instance = creationFunc();
                return true;
            }

            instance = default;
            return false;
        }
    }
}
