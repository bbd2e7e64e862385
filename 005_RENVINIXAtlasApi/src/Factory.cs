using System;
using System.Collections.Concurrent;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Keys are compared without regard to case; registering a key again replaces its function.
    /// Every call makes a new instance.
    /// </summary>
    public class Factory<T> : IFactory<T>
    {
        private readonly ConcurrentDictionary<string, Func<T>> creationFuncs = new ConcurrentDictionary<string, Func<T>>(StringComparer.OrdinalIgnoreCase);

        public T GetInstance(string key)
        {
            if (!this.TryGetInstance(key, out var instance))
            {
                throw new InvalidOperationException($"Nothing is registered under '{key}'.");
            }

            return instance;
        }

        public void Register(string key, Func<T> creationFunc)
        {
            this.creationFuncs[key] = creationFunc;
        }

        public bool TryGetInstance(string key, out T instance)
        {
            if (key != null && this.creationFuncs.TryGetValue(key, out var creationFunc))
            {
                instance = creationFunc();
                return true;
            }

            instance = default;
            return false;
        }
    }
}
