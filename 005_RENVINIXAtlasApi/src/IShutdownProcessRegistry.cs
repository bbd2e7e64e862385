using System;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Actions to run when the program shuts down, registered under a key.
    /// </summary>
    public interface IShutdownProcessRegistry
    {
        void Register(Guid key, Action action);

        void Unregister(Guid key);
    }
}
