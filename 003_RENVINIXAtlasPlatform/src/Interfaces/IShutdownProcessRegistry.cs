using System;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Actions to run once when the application shuts down, keyed by a caller-chosen Guid.
    /// </summary>
    public interface IShutdownProcessRegistry
    {
        void Register(Guid key, Action action);

        void Shutdown();

        void Unregister(Guid key);
    }
}
